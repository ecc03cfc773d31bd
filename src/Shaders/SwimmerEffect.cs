/*
 * Wraps the Swimmer.ps pixel shader used on the greeting images in OilLeak. Each image is sampled
 * through Input on register 0, and SampleI, Pos and Whiteout go to constant registers 0, 1 and 2.
 * The constructor assigns the shader and then pushes every value, so the zero defaults are in the
 * registers before any property is set. Each greeting has its own instance, and OilLeak changes
 * Pos and Whiteout on every Tick.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace OilSpill.Shaders
{
    public class SwimmerEffect : ShaderEffect
    {
        #region Private Members

        //     The dependency property for the Input shader sampler.
        public static readonly DependencyProperty InputProperty =
            RegisterPixelShaderSamplerProperty("Input", typeof(SwimmerEffect), 0);
        /// <summary>
        /// OilLeak sets SampleI in [2, 2.5) and also reads it back as the speed factor for moving
        /// the image.
        /// </summary>
        public static readonly DependencyProperty SampleIProperty =
            DependencyProperty.Register("SampleI", typeof(double), typeof(SwimmerEffect),
                                    new PropertyMetadata((double)0, PixelShaderConstantCallback(0)));
        /// <summary>
        /// Pos starts in [0, 124) and grows by 0.1 per unit of delta.
        /// </summary>
        public static readonly DependencyProperty PosProperty =
            DependencyProperty.Register("Pos", typeof(double), typeof(SwimmerEffect),
                                    new PropertyMetadata((double)0, PixelShaderConstantCallback(1)));
        /// <summary>
        /// OilLeak keeps Whiteout between 0 and 1, raising it as the image moves left past _width -
        /// 360.
        /// </summary>
        public static readonly DependencyProperty WhiteoutProperty =
            DependencyProperty.Register("Whiteout", typeof(double), typeof(SwimmerEffect),
                                    new PropertyMetadata((double)0, PixelShaderConstantCallback(2)));
        #endregion

        #region Public Members

        //     Gets or sets the Brush type input.
        public Brush Input
        {
            get
            {
                return (Brush)GetValue(InputProperty);
            }
            set
            {
                SetValue(InputProperty, value);
            }
        }

        public double SampleI
        {
            get
            {
                return (double)GetValue(SampleIProperty);
            }
            set
            {
                SetValue(SampleIProperty, value);
            }
        }

        public double Pos
        {
            get
            {
                return (double)GetValue(PosProperty);
            }
            set
            {
                SetValue(PosProperty, value);
            }
        }

        public double Whiteout
        {
            get
            {
                return (double)GetValue(WhiteoutProperty);
            }
            set
            {
                SetValue(WhiteoutProperty, value);
            }
        }
        #endregion

        #region Constructors

        //     Instantiates a new instance of the SwimmerEffect class.
        public SwimmerEffect()
        {
            PixelShader pixelShader = new PixelShader();

            pixelShader.UriSource = new Uri("/OilSpill;component/Shaders/Swimmer.ps", UriKind.Relative);

            this.PixelShader = pixelShader;

            // Each call sends a property's current value to its register, so they must come after
            // PixelShader is set.
            this.UpdateShaderValue(InputProperty);
            this.UpdateShaderValue(SampleIProperty);
            this.UpdateShaderValue(PosProperty);
            this.UpdateShaderValue(WhiteoutProperty);
        }

        #endregion
    }
}
