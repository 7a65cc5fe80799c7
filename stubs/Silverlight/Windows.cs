// Stand-in for the Silverlight runtime: the System.Windows types that the plug-in calls. It keeps the
// element tree and its values and places elements by the plain rules below; it does not draw.
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

namespace System.Windows
{
    public struct Point
    {
        public Point(double x, double y)
        {
            X = x;
            Y = y;
        }
        public double X { get; set; }
        public double Y { get; set; }
    }

    public struct Size
    {
        public Size(double width, double height)
        {
            Width = width;
            Height = height;
        }
        public double Width { get; set; }
        public double Height { get; set; }
    }

    public struct Rect
    {
        public Rect(double x, double y, double width, double height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }

        public bool Contains(Point point)
        {
            return point.X >= X && point.X <= X + Width && point.Y >= Y && point.Y <= Y + Height;
        }
    }

    public struct Thickness
    {
        public Thickness(double left, double top, double right, double bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }
        public double Left { get; set; }
        public double Top { get; set; }
        public double Right { get; set; }
        public double Bottom { get; set; }
    }

    /// <summary>A time span, or Automatic (the default) when none was given.</summary>
    public struct Duration
    {
        public Duration(TimeSpan timeSpan)
        {
            TimeSpan = timeSpan;
            HasTimeSpan = true;
        }
        public bool HasTimeSpan { get; }
        public TimeSpan TimeSpan { get; }
        public static implicit operator Duration(TimeSpan timeSpan)
        {
            return new Duration(timeSpan);
        }
    }

    public sealed class PropertyPath
    {
        public PropertyPath(string path)
        {
            Path = path;
        }
        public string Path { get; }
    }

    public enum GridUnitType { Star }

    /// <summary>Kept only: nothing lays out rows here.</summary>
    public struct GridLength
    {
        public GridLength(double value, GridUnitType type)
        {
        }
    }

    public enum Visibility { Visible, Collapsed }
    public enum TextAlignment { Left, Center }
    public enum TextWrapping { NoWrap, Wrap }
    public enum VerticalAlignment { Stretch, Center }

    /// <summary>Kept only: no text is drawn.</summary>
    public struct FontWeight
    {
    }

    public static class FontWeights
    {
        /// <summary>
        /// Bold and ExtraBold both give the same empty value, so they compare equal here. In
        /// Silverlight they are distinct weights, 700 and 800.
        /// </summary>
        public static FontWeight Bold { get { return new FontWeight(); } }
        public static FontWeight ExtraBold { get { return new FontWeight(); } }
    }

    public sealed class DependencyProperty
    {
        internal DependencyProperty(object defaultValue)
        {
            DefaultValue = defaultValue;
        }
        internal object DefaultValue { get; }
    }

    public class DependencyObject
    {
        private readonly Dictionary<DependencyProperty, object> values = new Dictionary<DependencyProperty, object>();

        public Dispatcher Dispatcher { get { return Dispatcher.Main; } }

        public object GetValue(DependencyProperty dp)
        {
            object value;
            return values.TryGetValue(dp, out value) ? value : dp.DefaultValue;
        }

        public void SetValue(DependencyProperty dp, object value)
        {
            values[dp] = value;
        }
    }

    public class RoutedEventArgs : EventArgs
    {
        public object OriginalSource { get; internal set; }
    }

    public class UIElement : DependencyObject
    {
        /// <summary>The panel or control that holds this element; set and cleared by them.</summary>
        internal DependencyObject parent;

        public double Opacity { get; set; } = 1.0;
        public Visibility Visibility { get; set; }
        public Transform RenderTransform { get; set; }

        public event MouseButtonEventHandler MouseLeftButtonDown;
        public event MouseButtonEventHandler MouseLeftButtonUp;
        public event MouseEventHandler MouseMove;
        public event MouseEventHandler MouseEnter;
        public event MouseEventHandler MouseLeave;

        /// <summary>Fails, as in the runtime, while another element holds the capture.</summary>
        public bool CaptureMouse()
        {
            // Silverlight also refuses capture unless the left mouse button is down. This stub
            // takes no account of the button and grants capture whenever no other element holds
            // it.
            if (MouseDevice.Captured != null && MouseDevice.Captured != this)
                return false;
            MouseDevice.Captured = this;
            return true;
        }

        public void ReleaseMouseCapture()
        {
            if (MouseDevice.Captured == this)
                MouseDevice.Captured = null;
        }

        internal void RaiseMouse(MouseAction action, MouseEventArgs e)
        {
            switch (action)
            {
                case MouseAction.Down: MouseLeftButtonDown?.Invoke(this, (MouseButtonEventArgs)e); break;
                case MouseAction.Up: MouseLeftButtonUp?.Invoke(this, (MouseButtonEventArgs)e); break;
                case MouseAction.Move: MouseMove?.Invoke(this, e); break;
                case MouseAction.Enter: MouseEnter?.Invoke(this, e); break;
                case MouseAction.Leave: MouseLeave?.Invoke(this, e); break;
            }
        }
    }

    public class FrameworkElement : UIElement
    {
        public double Width { get; set; } = double.NaN;
        public double Height { get; set; } = double.NaN;
        /// <summary>There is no layout pass, so these stay 0.</summary>
        public double ActualWidth { get { return 0; } }
        public double ActualHeight { get { return 0; } }
        public Thickness Margin { get; set; }
        public DependencyObject Parent { get { return parent; } }
        public Cursor Cursor { get; set; }
        public VerticalAlignment VerticalAlignment { get; set; }
    }

    /// <summary>
    /// Where elements sit: in a Canvas at Canvas.Left/Top plus Margin, in a StackPanel after its
    /// earlier siblings, in a Grid at its Margin (centred when narrower or lower than the Grid),
    /// elsewhere at its Margin. Render transforms are left out.
    /// </summary>
    internal static class Places
    {
        internal static double SizeOf(double value)
        {
            return double.IsNaN(value) ? 0 : value;
        }

        internal static Point Origin(UIElement element)
        {
            UIElement parent = element.parent as UIElement;
            if (parent == null)
                return new Point(0, 0);
            Point origin = Origin(parent);
            Point offset = OffsetIn(parent, (FrameworkElement)element);
            return new Point(origin.X + offset.X, origin.Y + offset.Y);
        }

        private static Point OffsetIn(UIElement parent, FrameworkElement element)
        {
            Thickness m = element.Margin;
            if (parent is Canvas)
            {
                return new Point((double)element.GetValue(Canvas.LeftProperty) + m.Left, (double)element.GetValue(Canvas.TopProperty) + m.Top);
            }
            StackPanel stack = parent as StackPanel;
            if (stack != null)
            {
                // Only a sibling's left (or top) margin is counted, and an unset Width or Height
                // counts as 0. A Silverlight StackPanel advances by each child's measured size
                // plus both margins. Example: horizontal siblings 100 wide with a margin of 5 on
                // every side put the third child at 2*(100+5)+5 = 215 here, against 2*110+5 = 225
                // in Silverlight.
                double before = 0;
                for (int i = 0, n = stack.Children.IndexOf(element); i < n; i++)
                {
                    FrameworkElement sibling = (FrameworkElement)stack.Children[i];
                    before += stack.Orientation == Orientation.Horizontal
                        ? SizeOf(sibling.Width) + sibling.Margin.Left
                        : SizeOf(sibling.Height) + sibling.Margin.Top;
                }
                return stack.Orientation == Orientation.Horizontal ? new Point(before + m.Left, m.Top) : new Point(m.Left, before + m.Top);
            }
            Grid grid = parent as Grid;
            if (grid != null)
            {
                return new Point(m.Left + Centre(grid.Width - m.Left - m.Right, element.Width),
                                 m.Top + Centre(grid.Height - m.Top - m.Bottom, element.Height));
            }
            return new Point(m.Left, m.Top);
        }

        private static double Centre(double room, double size)
        {
            return (!double.IsNaN(room) && !double.IsNaN(size) && size < room) ? (room - size) / 2 : 0;
        }
    }

    public delegate void StartupEventHandler(object sender, StartupEventArgs e);

    public sealed class StartupEventArgs : EventArgs
    {
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception ex, bool handled)
        {
            ExceptionObject = ex;
            Handled = handled;
        }
        public Exception ExceptionObject { get; set; }
        public bool Handled { get; set; }
    }

    public class Application
    {
        public Application()
        {
            Current = this;
        }

        public static Application Current { get; private set; }
        public UIElement RootVisual { get; set; }

        public event StartupEventHandler Startup;
#pragma warning disable CS0067 // the stand-in host never unloads its page, so Exit is never raised
        public event EventHandler Exit;
#pragma warning restore CS0067
        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        /// <summary>
        /// Stands in for the method the XAML build generates from App.xaml; App.xaml declares no
        /// resources, so there is nothing to load.
        /// </summary>
        protected void InitializeComponent()
        {
        }

        internal void RaiseStartup()
        {
            Startup?.Invoke(this, new StartupEventArgs());
        }

        /// <summary>
        /// An exception that escapes a mouse handler, a timer tick or dispatcher work goes to
        /// UnhandledException; one that the application leaves unhandled ends the plug-in.
        /// </summary>
        internal static void ReportUnhandled(Exception ex)
        {
            ApplicationUnhandledExceptionEventArgs args = new ApplicationUnhandledExceptionEventArgs(ex, false);
            Application app = Current;
            if (app != null && app.UnhandledException != null)
                app.UnhandledException(app, args);
            if (!args.Handled)
                ExceptionDispatchInfo.Capture(ex).Throw();
        }
    }

    public class Deployment : DependencyObject
    {
        public static Deployment Current { get; } = new Deployment();
    }
}
