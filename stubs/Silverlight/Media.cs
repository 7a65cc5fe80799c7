// Stand-in for the Silverlight runtime: the System.Windows.Media types that the plug-in calls. Brushes
// and transforms only keep their values; nothing is painted.
using System.Collections.Generic;

namespace System.Windows.Media
{
    /// <summary>
    /// Color has no ToString override here, so it prints its type name. Silverlight's Color prints
    /// the #AARRGGBB form.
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
        public static Color Green { get { return Color.FromArgb(255, 0, 128, 0); } }
        public static Color Red { get { return Color.FromArgb(255, 255, 0, 0); } }
        public static Color Yellow { get { return Color.FromArgb(255, 255, 255, 0); } }
        public static Color White { get { return Color.FromArgb(255, 255, 255, 255); } }
    }

    /// <summary>Kept only: no text is drawn.</summary>
    public sealed class FontFamily
    {
        /// <summary>
        /// The name is dropped. Silverlight's FontFamily keeps it in Source, which this stub lacks.
        /// </summary>
        public FontFamily(string familyName)
        {
        }
    }

    public enum Stretch { None, Fill, Uniform, UniformToFill }

    public class ImageSource : DependencyObject
    {
    }

    public class Brush : DependencyObject
    {
    }

    public sealed class SolidColorBrush : Brush
    {
        public SolidColorBrush(Color color)
        {
            Color = color;
        }
        public Color Color { get; set; }
    }

    public sealed class ImageBrush : Brush
    {
        public ImageSource ImageSource { get; set; }
        public Stretch Stretch { get; set; }
    }

    public sealed class GradientStop : DependencyObject
    {
        public Color Color { get; set; }
        public double Offset { get; set; }
    }

    public sealed class GradientStopCollection : List<GradientStop>
    {
    }

    public class GradientBrush : Brush
    {
        public GradientStopCollection GradientStops { get; } = new GradientStopCollection();
    }

    public sealed class LinearGradientBrush : GradientBrush
    {
        public Point StartPoint { get; set; }
        public Point EndPoint { get; set; }
    }

    public sealed class RadialGradientBrush : GradientBrush
    {
        public RadialGradientBrush()
        {
        }

        public RadialGradientBrush(Color startColor, Color endColor)
        {
            GradientStops.Add(new GradientStop { Color = startColor, Offset = 0 });
            GradientStops.Add(new GradientStop { Color = endColor, Offset = 1 });
        }
        public Point Center { get; set; }
        public double RadiusX { get; set; }
    }

    public class Transform : DependencyObject
    {
    }

    public sealed class TransformCollection : List<Transform>
    {
    }

    public sealed class TransformGroup : Transform
    {
        public TransformCollection Children { get; } = new TransformCollection();
    }

    public sealed class ScaleTransform : Transform
    {
        public double CenterX { get; set; }
        public double CenterY { get; set; }
        public double ScaleX { get; set; } = 1.0;
        public double ScaleY { get; set; } = 1.0;
    }

    public sealed class RotateTransform : Transform
    {
        public double CenterX { get; set; }
        public double CenterY { get; set; }
        public double Angle { get; set; }
    }
}
