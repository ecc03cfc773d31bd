// Stand-in for Silverlight's System.Windows.Media and its Imaging, Effects and Animation namespaces.
// Nothing is drawn here: brushes, transforms and shaders hold their values.
using System;
using System.Collections.Generic;

namespace System.Windows.Media
{
    /// <summary>
    /// CompositionTarget hands Rendering handlers to the dispatcher of whichever Deployment is
    /// current when they attach. BitmapImage and PixelShader read their resource through
    /// ComponentResources as soon as they get a URI. ShaderEffect fills Registers through the
    /// callback that PixelShaderConstantCallback builds, which UpdateShaderValue runs with the
    /// current value.
    /// </summary>
    public struct Color
    {
        public byte A { get; set; }
        public byte R { get; set; }
        public byte G { get; set; }
        public byte B { get; set; }

        public static Color FromArgb(byte a, byte r, byte g, byte b)
        {
            return new Color { A = a, R = r, G = g, B = b };
        }
    }

    public static class Colors
    {
        public static Color Black { get { return Color.FromArgb(255, 0, 0, 0); } }
        public static Color Blue { get { return Color.FromArgb(255, 0, 0, 255); } }
        public static Color Transparent { get { return Color.FromArgb(0, 255, 255, 255); } }
    }

    public abstract class Brush : DependencyObject
    {
    }

    public class SolidColorBrush : Brush
    {
        public SolidColorBrush(Color color)
        {
            this.Color = color;
        }

        public Color Color { get; set; }
    }

    public abstract class ImageSource : DependencyObject
    {
    }

    public abstract class Transform : DependencyObject
    {
    }

    public class TranslateTransform : Transform
    {
        public double X { get; set; }
        public double Y { get; set; }
    }

    public class ScaleTransform : Transform
    {
        public ScaleTransform()
        {
            this.ScaleX = this.ScaleY = 1;
        }

        public double ScaleX { get; set; }
        public double ScaleY { get; set; }
        public double CenterX { get; set; }
        public double CenterY { get; set; }
    }

    public class CompositeTransform : Transform
    {
        public CompositeTransform()
        {
            this.ScaleX = this.ScaleY = 1;
        }

        public double ScaleX { get; set; }
        public double ScaleY { get; set; }
        public double CenterX { get; set; }
        public double CenterY { get; set; }
        public double TranslateX { get; set; }
        public double TranslateY { get; set; }
        public double Rotation { get; set; }
    }

    /// <summary>
    /// Rendering is raised by the dispatcher once a frame, at the host's MaxFrameRate.
    /// </summary>
    public static class CompositionTarget
    {
        public static event EventHandler Rendering
        {
            add { Deployment.Current.Dispatcher.Rendering += value; }
            remove { Deployment.Current.Dispatcher.Rendering -= value; }
        }
    }
}

namespace System.Windows.Media.Imaging
{
    public abstract class BitmapSource : ImageSource
    {
        public int PixelWidth { get; protected set; }
        public int PixelHeight { get; protected set; }
    }

    /// <summary>
    /// Loads its resource and reads the picture's size from the PNG header.
    /// </summary>
    public class BitmapImage : BitmapSource
    {
        public BitmapImage(Uri uriSource)
        {
            var data = Markup.ComponentResources.Load(uriSource);
            // The size is read at once, from the width and height fields of a PNG header alone.
            // Bytes of any other format at these offsets are taken as the size, and a file under
            // 24 bytes stays 0 by 0. Silverlight decodes PNG and JPEG and reports a size only
            // after the image has opened.
            if (data.Length >= 24)
            {
                this.PixelWidth = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
                this.PixelHeight = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
            }
        }
    }

    /// <summary>
    /// Pixels are premultiplied ARGB. Render draws nothing here: no renderer runs.
    /// </summary>
    public class WriteableBitmap : BitmapSource
    {
        public WriteableBitmap(int pixelWidth, int pixelHeight)
        {
            this.PixelWidth = pixelWidth;
            this.PixelHeight = pixelHeight;
            this.Pixels = new int[pixelWidth * pixelHeight];
        }

        public int[] Pixels { get; private set; }

        public void Render(UIElement element, Transform transform)
        {
        }

        public void Invalidate()
        {
        }
    }

    /// <summary>
    /// Stand-in for WriteableBitmapEx, of which OilSpill calls Clear alone.
    /// </summary>
    public static class WriteableBitmapExtensions
    {
        public static void Clear(this WriteableBitmap bmp, Color color)
        {
            var a = color.A + 1;
            var pixel = color.A << 24 | (color.R * a) >> 8 << 16 | (color.G * a) >> 8 << 8 | (color.B * a) >> 8;
            Array.Fill(bmp.Pixels, pixel);
        }
    }
}

namespace System.Windows.Media.Effects
{
    public abstract class Effect : DependencyObject
    {
    }

    /// <summary>
    /// Loads its bytecode from its resource; the shader is not run here.
    /// </summary>
    public class PixelShader : DependencyObject
    {
        private Uri _uriSource;

        public Uri UriSource
        {
            get { return this._uriSource; }
            set
            {
                this.Bytecode = Markup.ComponentResources.Load(value);
                this._uriSource = value;
            }
        }

        internal byte[] Bytecode { get; private set; }
    }

    /// <summary>
    /// Keeps each constant sent to it in its register.
    /// </summary>
    public class ShaderEffect : Effect
    {
        internal readonly Dictionary<int, object> Registers = new Dictionary<int, object>();

        protected PixelShader PixelShader { get; set; }

        protected static DependencyProperty RegisterPixelShaderSamplerProperty(string dependencyPropertyName, Type ownerType, int samplerRegisterIndex)
        {
            return DependencyProperty.Register(dependencyPropertyName, typeof(Brush), ownerType, new PropertyMetadata(null));
        }

        protected static PropertyChangedCallback PixelShaderConstantCallback(int floatRegisterIndex)
        {
            return (d, e) => ((ShaderEffect)d).Registers[floatRegisterIndex] = e.NewValue;
        }

        protected void UpdateShaderValue(DependencyProperty dp)
        {
            var value = this.GetValue(dp);
            if (dp.Metadata.PropertyChangedCallback != null)
                dp.Metadata.PropertyChangedCallback(this, new DependencyPropertyChangedEventArgs(value));
        }
    }
}

namespace System.Windows.Media.Animation
{
    internal class NamespaceMarker
    {
    }
}

namespace System.Windows.Ink
{
    internal class NamespaceMarker
    {
    }
}
