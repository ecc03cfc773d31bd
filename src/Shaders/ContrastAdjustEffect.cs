/*
 * Wraps the ContrastAdjust.ps pixel shader. It samples the element through Input on sampler
 * register 0 and passes Brightness and Contrast to constant registers 0 and 1 whenever they
 * change. Both default to 0, and the constructor assigns the shader before pushing all three
 * values, so the registers hold the defaults from the start.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace OilSpill.Shaders {
	public class ContrastAdjustEffect : ShaderEffect {
		#region Private Members

		//     The dependency property for the Input shader sampler.
		public static readonly DependencyProperty InputProperty =
				RegisterPixelShaderSamplerProperty("Input", typeof(ContrastAdjustEffect), 0);
		/// <summary>
		/// Brightness and Contrast are plain doubles with no range check here; OilLeak sets
		/// Contrast to 1 and Brightness to -0.1.
		/// </summary>
		public static readonly DependencyProperty BrightnessProperty =
				DependencyProperty.Register("Brightness", typeof(double), typeof(ContrastAdjustEffect),
						new PropertyMetadata((double)0, PixelShaderConstantCallback(0)));
		public static readonly DependencyProperty ContrastProperty =
				DependencyProperty.Register("Contrast", typeof(double), typeof(ContrastAdjustEffect),
						new PropertyMetadata((double)0, PixelShaderConstantCallback(1)));
		#endregion

		#region Public Members

		//     Gets or sets the Brush type input.
		public Brush Input {
			get {
				return (Brush)GetValue(InputProperty);
			}
			set {
				SetValue(InputProperty, value);
			}
		}

		public double Brightness {
			get {
				return (double)GetValue(BrightnessProperty);
			}
			set {
				SetValue(BrightnessProperty, value);
			}
		}

		public double Contrast {
			get {
				return (double)GetValue(ContrastProperty);
			}
			set {
				SetValue(ContrastProperty, value);
			}
		}
		#endregion

		#region Constructors

		//     Instantiates a new instance of the ContrastAdjustEffect class.
		public ContrastAdjustEffect() {
			PixelShader pixelShader = new PixelShader();

			pixelShader.UriSource = new Uri("/OilSpill;component/Shaders/ContrastAdjust.ps", UriKind.Relative);

			this.PixelShader = pixelShader;

			this.UpdateShaderValue(InputProperty);
			this.UpdateShaderValue(BrightnessProperty);
			this.UpdateShaderValue(ContrastProperty);
		}

		#endregion
	}
}
