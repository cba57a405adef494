using System.Windows;
using System.Windows.Media.Effects;

namespace App {
	internal sealed class BrushShaderEffect : ShaderEffect {
		public static readonly DependencyProperty InputProperty;
		/// <summary>
		/// The sampler is registered under register 0, and the shader is loaded and frozen once so
		/// that every instance shares it.
		/// </summary>
		static BrushShaderEffect() {
			InputProperty = RegisterPixelShaderSamplerProperty(StringResources.inz(-2001877285), typeof(BrushShaderEffect), 0);

			shader = new PixelShader();
			shader.UriSource = ResourceUriHelper.BuildResourceUri(StringResources.inz(-2001877265));
			shader.Freeze();
		}
		private static PixelShader shader;

		public BrushShaderEffect() {
			PixelShader = shader;

			// Pushes the current input to the shader at creation time, before any brush is set.
			UpdateShaderValue(InputProperty);
		}

		public System.Windows.Media.Brush GetInputBrush() {
			return (System.Windows.Media.Brush)GetValue(InputProperty);
		}

		public void SetInputBrush(System.Windows.Media.Brush brush) {
			SetValue(InputProperty, brush);
		}
	}
}
