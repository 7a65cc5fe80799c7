// Stand-in for the Silverlight runtime: the side of it that faces the host program (this is not a
// Silverlight type). The host starts the application, sets its page's functions, calls the
// plug-in's scriptable members, delivers the left mouse button, advances the clock and reads the
// screen as text.
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace Silverlight
{
    public static class PluginHost
    {
        /// <summary>The folder of the host's page: relative image Uris name files in it.</summary>
        public static string PageFolder { get; set; }

        /// <summary>A new plug-in: an empty clock, no capture, no page functions, no scriptable
        /// objects; the page's Eval and Alert text goes to pageMessages.</summary>
        public static void Reset(System.Action<string> pageMessages)
        {
            Dispatcher.Reset();
            MouseDevice.Reset();
            HtmlPage.ScriptableObjects.Clear();
            HtmlPage.Window.Functions.Clear();
            HtmlPage.Window.Messages = pageMessages;
        }

        public static void SetPageFunction(string name, System.Func<object[], object> function)
        {
            HtmlPage.Window.Functions[name] = function;
        }

        public static void Start(Application app)
        {
            app.RaiseStartup();
        }

        /// <summary>Calls a [ScriptableMember] method of the object registered under that name.</summary>
        public static object CallScriptable(string objectName, string method, params object[] args)
        {
            object target = HtmlPage.ScriptableObjects[objectName];
            MethodInfo member = target.GetType().GetMethods().FirstOrDefault(m => m.Name == method
                && m.GetCustomAttribute<ScriptableMemberAttribute>() != null && m.GetParameters().Length == args.Length);
            if (member == null)
                throw new System.MissingMethodException(objectName, method);
            try
            {
                return member.Invoke(target, args);
            }
            catch (TargetInvocationException ex)
            {
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                throw;
            }
        }

        public static void MouseLeftButtonDown(double x, double y)
        {
            MouseDevice.Send(MouseAction.Down, new Point(x, y));
        }

        public static void MouseMove(double x, double y)
        {
            MouseDevice.Send(MouseAction.Move, new Point(x, y));
        }

        public static void MouseLeftButtonUp(double x, double y)
        {
            MouseDevice.Send(MouseAction.Up, new Point(x, y));
        }

        /// <summary>Moves the clock on: timers tick, storyboards complete, queued work runs.</summary>
        public static void Advance(double millisecs)
        {
            Dispatcher.Advance(millisecs);
        }

        /// <summary>A line per visible element under RootVisual (collapsed or fully transparent
        /// ones and their children are left out): its type, its text or image source, its place on
        /// the root and its size.</summary>
        public static string DescribeScreen()
        {
            StringBuilder text = new StringBuilder();
            if (Application.Current != null && Application.Current.RootVisual != null)
                Describe(Application.Current.RootVisual, 0, text);
            return text.ToString();
        }

        private static void Describe(UIElement element, int depth, StringBuilder text)
        {
            if (element.Visibility != Visibility.Visible || element.Opacity == 0)
                return;
            FrameworkElement fe = (FrameworkElement)element;
            Point origin = Places.Origin(element);
            text.Append(' ', depth * 2).Append(element.GetType().Name);
            TextBlock block = element as TextBlock;
            if (block != null)
            {
                text.Append(" \"").Append(block.Text).Append('"');
                SolidColorBrush brush = block.Foreground as SolidColorBrush;
                if (brush != null)
                    text.AppendFormat(" #{0:X2}{1:X2}{2:X2}{3:X2}", brush.Color.A, brush.Color.R, brush.Color.G, brush.Color.B);
            }
            if (element is Image)
                text.Append(' ').Append(SourceText(((Image)element).Source));
            ImageBrush paper = element is Panel ? ((Panel)element).Background as ImageBrush : null;
            if (paper != null)
                text.Append(" background ").Append(SourceText(paper.ImageSource));
            text.AppendFormat(CultureInfo.InvariantCulture, " at {0:0.##},{1:0.##} size {2:0.##}x{3:0.##}",
                origin.X, origin.Y, Places.SizeOf(fe.Width), Places.SizeOf(fe.Height)).AppendLine();
            foreach (UIElement child in MouseDevice.Children(element))
                Describe(child, depth + 1, text);
        }

        private static string SourceText(ImageSource source)
        {
            BitmapImage image = source as BitmapImage;
            if (image != null && image.UriSource != null)
                return image.UriSource.OriginalString + (Exists(image.UriSource.OriginalString) ? " (found)" : " (missing)");
            WriteableBitmap bitmap = source as WriteableBitmap;
            if (bitmap != null)
                return "WriteableBitmap " + bitmap.PixelWidth + "x" + bitmap.PixelHeight;
            return "(no source)";
        }

        /// <summary>"/assembly;component/path" is an embedded resource of that assembly; any other
        /// path is a file beside the page.</summary>
        private static bool Exists(string uri)
        {
            const string marker = ";component/";
            int at = uri.IndexOf(marker, System.StringComparison.Ordinal);
            if (uri.StartsWith("/") && at > 0)
            {
                Assembly assembly = Assembly.Load(new AssemblyName(uri.Substring(1, at - 1)));
                return assembly.GetManifestResourceInfo(uri.Substring(at + marker.Length)) != null;
            }
            return PageFolder != null && uri.Length > 0 && File.Exists(Path.Combine(PageFolder, uri));
        }
    }
}
