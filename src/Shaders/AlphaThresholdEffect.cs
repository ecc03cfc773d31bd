/*
 * Wraps the compiled AlphaThreshold.ps pixel shader and exposes its inputs as dependency
 * properties. The drawn element is sampled through Input on sampler register 0, while
 * ComparisonType, Threshold and Replace feed constant registers 1, 3 and 4. Any change to one of
 * those properties is pushed to its register by PixelShaderConstantCallback.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace OilSpill.Shaders {
	public class AlphaThresholdEffect : ShaderEffect {
		#region Private Members

		//     The dependency property for the Input shader sampler.
		public static readonly DependencyProperty InputProperty =
				RegisterPixelShaderSamplerProperty("Input", typeof(AlphaThresholdEffect), 0);
		/// <summary>
		/// Typed double because shader constants are floating point; callers cast a
		/// ThresholdComparison value, so GreaterOrEqual arrives as 2.
		/// </summary>
		public static readonly DependencyProperty ComparisonTypeProperty =
				DependencyProperty.Register("ComparisonType", typeof(double), typeof(AlphaThresholdEffect),
						new PropertyMetadata((double)0, PixelShaderConstantCallback(1)));
		/// <summary>
		/// Threshold and Replace both default to opaque black.
		/// </summary>
		public static readonly DependencyProperty ThresholdProperty =
				DependencyProperty.Register("Threshold", typeof(Color), typeof(AlphaThresholdEffect),
						new PropertyMetadata(Color.FromArgb(255, 0, 0, 0), PixelShaderConstantCallback(3)));
		public static readonly DependencyProperty ReplaceProperty =
				DependencyProperty.Register("Replace", typeof(Color), typeof(AlphaThresholdEffect),
						new PropertyMetadata(Color.FromArgb(255, 0, 0, 0), PixelShaderConstantCallback(4)));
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

		public double ComparisonType {
			get {
				return (double)GetValue(ComparisonTypeProperty);
			}
			set {
				SetValue(ComparisonTypeProperty, value);
			}
		}

		public Color Threshold {
			get {
				return (Color)GetValue(ThresholdProperty);
			}
			set {
				SetValue(ThresholdProperty, value);
			}
		}

		public Color Replace {
			get {
				return (Color)GetValue(ReplaceProperty);
			}
			set {
				SetValue(ReplaceProperty, value);
			}
		}
		#endregion

		#region Constructors

		//     Instantiates a new instance of the AlphaThresholdEffect class.
		public AlphaThresholdEffect() {
			// PixelShader is assigned before the UpdateShaderValue calls, which send each current
			// value, defaults included, to its register.
			PixelShader pixelShader = new PixelShader();

			pixelShader.UriSource = new Uri("/OilSpill;component/Shaders/AlphaThreshold.ps", UriKind.Relative);

			this.PixelShader = pixelShader;

			this.UpdateShaderValue(InputProperty);
			this.UpdateShaderValue(ComparisonTypeProperty);
			this.UpdateShaderValue(ThresholdProperty);
			this.UpdateShaderValue(ReplaceProperty);
		}

		#endregion
	}
	/// <summary>
	/// Members take the values 0 to 5 in order, which is what reaches the shader after the cast to
	/// double.
	/// </summary>
	public enum ThresholdComparison {
		Greater = 0,
		Less,
		GreaterOrEqual,
		LessOrEqual,
		Equal,
		NotEqual,
	}
}
