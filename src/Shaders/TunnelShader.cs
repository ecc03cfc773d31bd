/*
 * Wraps the compiled pixel shader in the assembly resource Shaders/Tunnel.ps as a ShaderEffect.
 * The input brush is bound to sampler register 0. Imgsize, Center, Offset and Brightness feed
 * shader constant registers 0, 1, 2 and 3, so setting any of them passes the value to the shader.
 * TestWaterTunnel applies this effect with Center at (0.5,0.5) and Imgsize at (1,1).
 */
using System;
using System.Windows;
using System.Windows.Media.Effects;

namespace OilSpill.Shaders
{
    public class TunnelShader : ShaderEffect
    {
        public static DependencyProperty InputProperty =
            ShaderEffect.RegisterPixelShaderSamplerProperty("Input", typeof(TunnelShader), 0);
        
        
        /// <summary>
        /// Imgsize uses constant register 0 and defaults to (0,0).
        /// </summary>
        public static DependencyProperty ImgsizeProperty = DependencyProperty.Register("Imgsize",
            typeof(Point), typeof(TunnelShader),
            new PropertyMetadata(new Point(), ShaderEffect.PixelShaderConstantCallback(0)));
        
        /// <summary>
        /// Registers are set by the callback argument, not by declaration order: Brightness is
        /// declared second but uses register 3, with a default of 0.
        /// </summary>
        public static DependencyProperty BrightnessProperty = DependencyProperty.Register("Brightness", typeof(double), typeof(TunnelShader),
            new PropertyMetadata(0.0, ShaderEffect.PixelShaderConstantCallback(3)));


        /// <summary>
        /// Center uses register 1 and Offset register 2; both default to (0,0).
        /// </summary>
        public static DependencyProperty CenterProperty = DependencyProperty.Register("Center",
            typeof(Point), typeof(TunnelShader),
            new PropertyMetadata(new Point(), ShaderEffect.PixelShaderConstantCallback(1)));
        
        public static DependencyProperty OffsetProperty = DependencyProperty.Register("Offset",
            typeof(Point), typeof(TunnelShader),
            new PropertyMetadata(new Point(), ShaderEffect.PixelShaderConstantCallback(2)));

        public TunnelShader()
        {
            Uri pixelShaderUri = new Uri("/OilSpill;component/Shaders/Tunnel.ps", UriKind.Relative);
            PixelShader = new PixelShader() { UriSource = pixelShaderUri };

            // Each UpdateShaderValue call pushes the current default into the shader, since the
            // callbacks run only on later changes.
            UpdateShaderValue(InputProperty);
            UpdateShaderValue(ImgsizeProperty);
            UpdateShaderValue(CenterProperty);
            UpdateShaderValue(OffsetProperty);
            UpdateShaderValue(BrightnessProperty);
        }
        /// <summary>
        /// The virtual wrappers read and write the dependency properties, so values set through
        /// them reach the shader registers above.
        /// </summary>
        public virtual System.Windows.Media.Brush Input
        {
            get
            {
                return ((System.Windows.Media.Brush)(GetValue(InputProperty)));
            }
            set
            {
                SetValue(InputProperty, value);
            }
        }
        public virtual System.Windows.Point Imgsize
        {
            get
            {
                return ((System.Windows.Point)(this.GetValue(ImgsizeProperty)));
            }
            set
            {
                this.SetValue(ImgsizeProperty, value);
            }
        }
        
        public virtual System.Windows.Point Center
        {
            get
            {
                return ((System.Windows.Point)(GetValue(CenterProperty)));
            }
            set
            {
                SetValue(CenterProperty, value);
            }
        }
        
        /// <summary>
        /// Offset is never set by the code shown here, so it keeps its default of (0,0).
        /// </summary>
        public virtual System.Windows.Point Offset
        {
            get
            {
                return ((System.Windows.Point)(GetValue(OffsetProperty)));
            }
            set
            {
                SetValue(OffsetProperty, value);
            }
        }
        /// <summary>
        /// Brightness reaches the shader through register 3.
        /// </summary>
        public virtual double Brightness
        {
            get
            {
                return ((double)(GetValue(BrightnessProperty)));
            }
            set
            {
                SetValue(BrightnessProperty, value);
            }
        }
    }
}
