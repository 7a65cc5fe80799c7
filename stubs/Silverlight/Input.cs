// Stand-in for the Silverlight runtime: the System.Windows.Input types that the plug-in calls, and
// the routing of the left mouse button that the host delivers at a point of the root.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace System.Windows.Input
{
    public delegate void MouseEventHandler(object sender, MouseEventArgs e);
    public delegate void MouseButtonEventHandler(object sender, MouseButtonEventArgs e);

    public class MouseEventArgs : RoutedEventArgs
    {
        internal Point position;

        /// <summary>The point relative to the element's place; null gives the root's.</summary>
        public Point GetPosition(UIElement relativeTo)
        {
            if (relativeTo == null)
                return position;
            Point origin = Places.Origin(relativeTo);
            return new Point(position.X - origin.X, position.Y - origin.Y);
        }
    }

    public sealed class MouseButtonEventArgs : MouseEventArgs
    {
        public bool Handled { get; set; }
    }

    public sealed class Cursor
    {
    }

    public static class Cursors
    {
        public static Cursor Hand { get; } = new Cursor();
        public static Cursor Arrow { get; } = new Cursor();
    }

    internal enum MouseAction { Down, Move, Up, Enter, Leave }

    internal static class MouseDevice
    {
        internal static UIElement Captured;
        private static List<UIElement> over = new List<UIElement>();

        internal static void Reset()
        {
            Captured = null;
            over = new List<UIElement>();
        }

        /// <summary>
        /// Raises MouseLeave and MouseEnter as the pointer crosses elements, then raises the event on
        /// the topmost element under the point (or on the capturing element, when that point lies
        /// outside it) and bubbles it to the parents until Handled.
        /// </summary>
        internal static void Send(MouseAction action, Point point)
        {
            UIElement root = Application.Current == null ? null : Application.Current.RootVisual;
            if (root == null)
                return;
            try
            {
                UIElement hit = HitTest(root, point);
                List<UIElement> path = Ancestors(hit).ToList();
                foreach (UIElement left in over.Where(e => !path.Contains(e)).ToList())
                    left.RaiseMouse(MouseAction.Leave, new MouseEventArgs { OriginalSource = left, position = point });
                foreach (UIElement entered in Enumerable.Reverse(path).Where(e => !over.Contains(e)).ToList())
                    entered.RaiseMouse(MouseAction.Enter, new MouseEventArgs { OriginalSource = entered, position = point });
                over = path;

                UIElement target = hit;
                if (Captured != null && !Ancestors(hit).Contains(Captured))
                    target = Captured;
                if (target == null)
                    return;
                MouseEventArgs args = action == MouseAction.Move ? new MouseEventArgs() : new MouseButtonEventArgs();
                args.OriginalSource = target;
                args.position = point;
                for (UIElement element = target; element != null; element = element.parent as UIElement)
                {
                    element.RaiseMouse(action, args);
                    MouseButtonEventArgs buttonArgs = args as MouseButtonEventArgs;
                    if (buttonArgs != null && buttonArgs.Handled)
                        break;
                }
            }
            catch (Exception ex)
            {
                Application.ReportUnhandled(ex);
            }
        }

        private static IEnumerable<UIElement> Ancestors(UIElement element)
        {
            for (; element != null; element = element.parent as UIElement)
                yield return element;
        }

        internal static IEnumerable<UIElement> Children(UIElement element)
        {
            Panel panel = element as Panel;
            if (panel != null)
                return panel.Children;
            UserControl control = element as UserControl;
            if (control != null && control.Content != null)
                return new[] { control.Content };
            return Enumerable.Empty<UIElement>();
        }

        /// <summary>
        /// The topmost visible element under the point: higher ZIndex first, then the later child.
        /// Children outside their parent's bounds still count (nothing clips); render transforms are
        /// left out.
        /// </summary>
        private static UIElement HitTest(UIElement element, Point point)
        {
            if (element.Visibility != Visibility.Visible)
                return null;
            List<UIElement> children = Children(element).ToList();
            IEnumerable<UIElement> topFirst = Enumerable.Range(0, children.Count)
                .OrderByDescending(i => (int)children[i].GetValue(Canvas.ZIndexProperty))
                .ThenByDescending(i => i)
                .Select(i => children[i]);
            foreach (UIElement child in topFirst)
            {
                UIElement hit = HitTest(child, point);
                if (hit != null)
                    return hit;
            }
            return TakesMouse(element) && Contains(element, point) ? element : null;
        }

        private static bool TakesMouse(UIElement element)
        {
            if (element is Panel)
                return ((Panel)element).Background != null;
            if (element is Image)
                return ((Image)element).Source != null;
            // In Silverlight, a shape that has a Stroke but no Fill is still hit on its outline.
            // In this stub only Fill makes a shape take the mouse.
            if (element is Shape)
                return ((Shape)element).Fill != null;
            return element is TextBlock;
        }

        private static bool Contains(UIElement element, Point point)
        {
            FrameworkElement fe = (FrameworkElement)element;
            Point origin = Places.Origin(element);
            // The test uses the element's rectangle, so an Ellipse is hit in the corners of its
            // box too, unlike Silverlight, which hit-tests the shape's geometry.
            return point.X >= origin.X && point.X < origin.X + Places.SizeOf(fe.Width)
                && point.Y >= origin.Y && point.Y < origin.Y + Places.SizeOf(fe.Height);
        }
    }
}
