// Stand-in for the Silverlight runtime: the System.Windows.Shapes types that the plug-in calls.
using System.Windows.Media;

namespace System.Windows.Shapes
{
    public class Shape : FrameworkElement
    {
        public Brush Fill { get; set; }
    }

    public sealed class Ellipse : Shape
    {
    }

    public sealed class Rectangle : Shape
    {
    }
}
