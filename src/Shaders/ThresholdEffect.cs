/*
 * Wraps the threshold.ps pixel shader with the same register layout as AlphaThresholdEffect plus
 * one more constant. Input is sampler register 0, while SampleI, ComparisonType, Threshold and
 * Replace are constant registers 0, 1, 3 and 4. Every property change reaches its register through
 * PixelShaderConstantCallback, and the constructor pushes all five values once the shader is
 * assigned.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

namespace OilSpill.Shaders {
	public class ThresholdEffect : ShaderEffect {
		#region Private Members

		//     The dependency property for the Input shader sampler.
		public static readonly DependencyProperty InputProperty =
				RegisterPixelShaderSamplerProperty("Input", typeof(ThresholdEffect), 0);
		/// <summary>
		/// SampleI defaults to 0 and, like ComparisonType, reaches the shader as a floating-point
		/// constant.
		/// </summary>
		public static readonly DependencyProperty SampleIProperty =
			DependencyProperty.Register("SampleI", typeof(double), typeof(ThresholdEffect),
									new PropertyMetadata((double)0, PixelShaderConstantCallback(0)));
		/// <summary>
		/// Takes a ThresholdComparison value cast to double, from 0 for Greater through 5 for
		/// NotEqual.
		/// </summary>
		public static readonly DependencyProperty ComparisonTypeProperty =
				DependencyProperty.Register("ComparisonType", typeof(double), typeof(ThresholdEffect),
						new PropertyMetadata((double)0, PixelShaderConstantCallback(1)));
		/// <summary>
		/// Threshold and Replace both default to opaque black.
		/// </summary>
		public static readonly DependencyProperty ThresholdProperty =
				DependencyProperty.Register("Threshold", typeof(Color), typeof(ThresholdEffect),
						new PropertyMetadata(Color.FromArgb(255,0,0,0), PixelShaderConstantCallback(3)));
		public static readonly DependencyProperty ReplaceProperty =
				DependencyProperty.Register("Replace", typeof(Color), typeof(ThresholdEffect),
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

		public double SampleI {
			get {
				return (double)GetValue(SampleIProperty);
			}
			set {
				SetValue(SampleIProperty, value);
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

		//     Instantiates a new instance of the ThresholdEffect class.
		public ThresholdEffect() {
			// The shader must be assigned before the UpdateShaderValue calls, since they write
			// into its registers.
			PixelShader pixelShader = new PixelShader();

			pixelShader.UriSource = new Uri("/OilSpill;component/Shaders/threshold.ps", UriKind.Relative);

			this.PixelShader = pixelShader;

			this.UpdateShaderValue(InputProperty);
			this.UpdateShaderValue(SampleIProperty);
			this.UpdateShaderValue(ComparisonTypeProperty);
			this.UpdateShaderValue(ThresholdProperty);
			this.UpdateShaderValue(ReplaceProperty);
		}

		#endregion
	}
}
