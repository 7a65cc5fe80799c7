// Stand-in for the Silverlight runtime: the System.Windows.Controls types that the plug-in calls.
using System.Collections;
using System.Collections.Generic;
using System.Windows.Media;

namespace System.Windows.Controls
{
    /// <summary>
    /// The children of a panel. Adding sets the child's Parent and refuses an element that already
    /// has one, as the runtime does; removing clears it.
    /// </summary>
    public sealed class UIElementCollection : IEnumerable<UIElement>
    {
        private readonly UIElement owner;
        private readonly List<UIElement> items = new List<UIElement>();

        internal UIElementCollection(UIElement owner)
        {
            this.owner = owner;
        }

        public int Count { get { return items.Count; } }
        public UIElement this[int index] { get { return items[index]; } }

        public void Add(UIElement element)
        {
            Insert(items.Count, element);
        }

        public void Insert(int index, UIElement element)
        {
            Adopt(owner, element);
            items.Insert(index, element);
        }

        public bool Remove(UIElement element)
        {
            if (!items.Remove(element))
                return false;
            element.parent = null;
            return true;
        }

        public void RemoveAt(int index)
        {
            UIElement element = items[index];
            items.RemoveAt(index);
            element.parent = null;
        }

        public int IndexOf(UIElement element)
        {
            return items.IndexOf(element);
        }

        public IEnumerator<UIElement> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return items.GetEnumerator();
        }

        internal static void Adopt(UIElement owner, UIElement element)
        {
            if (element.parent != null)
                throw new InvalidOperationException("Element is already the child of another element.");
            element.parent = owner;
        }
    }

    public class Panel : FrameworkElement
    {
        public Panel()
        {
            Children = new UIElementCollection(this);
        }
        public UIElementCollection Children { get; }
        /// <summary>A panel takes the mouse only where its Background is not null.</summary>
        public Brush Background { get; set; }
    }

    public class Canvas : Panel
    {
        public static readonly DependencyProperty LeftProperty = new DependencyProperty(0.0);
        public static readonly DependencyProperty TopProperty = new DependencyProperty(0.0);
        public static readonly DependencyProperty ZIndexProperty = new DependencyProperty(0);

        /// <summary>
        /// Only ZIndex has a static setter in this stub, while Silverlight's Canvas also has
        /// SetLeft, SetTop and the matching getters.
        /// </summary>
        public static void SetZIndex(UIElement element, int value)
        {
            element.SetValue(ZIndexProperty, value);
        }
    }

    public class Grid : Panel
    {
    }

    public enum Orientation { Vertical, Horizontal }

    public class StackPanel : Panel
    {
        public Orientation Orientation { get; set; }
    }

    public sealed class RowDefinition
    {
        public GridLength Height { get; set; }
    }

    public sealed class Image : FrameworkElement
    {
        public ImageSource Source { get; set; }
        public Stretch Stretch { get; set; }
    }

    public sealed class TextBlock : FrameworkElement
    {
        public string Text { get; set; }
        /// <summary>
        /// FontSize is a plain property that starts at 0 in this stub, while Silverlight's
        /// TextBlock starts at 11.
        /// </summary>
        public double FontSize { get; set; }
        public FontFamily FontFamily { get; set; }
        public FontWeight FontWeight { get; set; }
        public Brush Foreground { get; set; }
        public TextAlignment TextAlignment { get; set; }
        public TextWrapping TextWrapping { get; set; }
    }

    public class UserControl : FrameworkElement
    {
        private UIElement content;

        public UIElement Content
        {
            get { return content; }
            set
            {
                if (content != null)
                    content.parent = null;
                if (value != null)
                    UIElementCollection.Adopt(this, value);
                content = value;
            }
        }
    }
}
