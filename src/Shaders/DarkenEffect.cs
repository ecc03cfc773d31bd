/*
 * Wraps the compiled pixel shader in the assembly resource Shaders/Darken.ps as a ShaderEffect.
 * The input brush is bound to sampler register 0. Center, Radius and CornerAlpha feed shader
 * constant registers 0, 1 and 2 through PixelShaderConstantCallback, so setting a property passes
 * the new value to the shader. These register numbers must match the ones the .ps file reads.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace OilSpill.Shaders
{
    public class DarkenEffect : ShaderEffect
    {
        public static readonly DependencyProperty InputProperty =
            ShaderEffect.RegisterPixelShaderSamplerProperty("Input", typeof(DarkenEffect), 0);

        /// <summary>
        /// Center defaults to (0,0); GearEffect sets it to (0.5,0.5).
        /// </summary>
        public static readonly DependencyProperty CenterProperty = DependencyProperty.Register(
            "Center",
            typeof(System.Windows.Point),
            typeof(DarkenEffect),
            new PropertyMetadata(new Point(0, 0),
            PixelShaderConstantCallback(0)));

        public static readonly DependencyProperty RadiusProperty = DependencyProperty.Register(
            "Radius",
            typeof(double),
            typeof(DarkenEffect),
            new PropertyMetadata(0.0, PixelShaderConstantCallback(1)));

        /// <summary>
        /// CornerAlpha defaults to 0; GearEffect sets it to 0.5.
        /// </summary>
        public static readonly DependencyProperty CornerAlphaProperty = DependencyProperty.Register(
            "CornerAlpha",
            typeof(double),
            typeof(DarkenEffect),
            new PropertyMetadata(0.0, 
            PixelShaderConstantCallback(2)));

        public DarkenEffect()
        {
            PixelShader pixelShader = new PixelShader();

            pixelShader.UriSource = new Uri("/OilSpill;component/Shaders/Darken.ps", UriKind.Relative);
            this.PixelShader = pixelShader;

            // The callbacks fire only when a value changes, so these calls push every default into
            // the shader once at construction.
            UpdateShaderValue(InputProperty);
            UpdateShaderValue(CenterProperty);
            UpdateShaderValue(RadiusProperty);
            UpdateShaderValue(CornerAlphaProperty);
        }

        public Brush Input
        {
            get { return ((Brush)(this.GetValue(InputProperty))); }
            set { this.SetValue(InputProperty, value); }
        }

        public Point Center
        {
            get { return ((Point)(this.GetValue(CenterProperty))); }
            set { this.SetValue(CenterProperty, value); }
        }

        public double Radius
        {
            get { return ((double)(this.GetValue(RadiusProperty))); }
            set { this.SetValue(RadiusProperty, value); }
        }

        public double CornerAlpha
        {
            get { return ((double)(this.GetValue(CornerAlphaProperty))); }
            set { this.SetValue(CornerAlphaProperty, value); }
        }
    }
}
