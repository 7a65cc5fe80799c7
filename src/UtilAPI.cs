/*
 * Static helpers shared across the app: min/max and angle conversion, bridges to the host page's
 * JavaScript functions SLCommand, SLCommand2 and SLCommand3 through HtmlPage.Window.Invoke, and
 * parsers for their string replies (sizes, colors, app info). Geometry helpers locate elements by
 * summing Canvas.Left/Top, margins and preceding StackPanel siblings, climbing up to MainPage's
 * LayoutRoot. The remaining helpers build brushes and bitmaps, and length-prefixed command strings
 * describing a ButtonItem's app.
 */
using System;
using System.Net;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Browser;

using System.IO;

namespace zalsafen
{
    public class UtilAPI
    {
        /// <summary>
        /// Each access returns a new brush instance.
        /// </summary>
        public static SolidColorBrush BrTest { get { return new SolidColorBrush(Colors.Green); } }
        /// <summary>
        /// Appends " value--" per argument to the prompt; for example, prompt "x" with 1 and 2
        /// builds "x 1-- 2--".
        /// </summary>
        public static void OutputDebug(String prompt, params object[] list)
        {
            int nVal = list.Length;
            String strFormat = prompt;
            for(int i = 0; i < nVal; i++)
            {
                String rsVal = String.Format(" {0}--", list[i]);
                strFormat += rsVal;
            }
        }

        //最大值与最小值
        public static double MaxDouble(double val1, double val2)
        {
            // On a tie, or when either value is NaN, the comparison is false and val2 is returned;
            // the other min/max helpers behave the same way.
            return val1 > val2 ? val1 : val2;
        }
        public static double AngleToRadian(double angle)
        {
            // Degrees to radians: 90 gives π/2 ≈ 1.5708.
            return Math.PI * angle / 180.0;
        }
        public static double MinDouble(double val1, double val2)
        {
            return val1 < val2 ? val1 : val2;
        }
        public static int MaxInt(int val1, int val2)
        {
            return val1 > val2 ? val1 : val2;
        }
        public static List<ButtonItem> GetItemListFromCommand(String cmd)
        {
            // Items are separated by '*'; an empty piece, such as one after a trailing '*', has no
            // '?' fields, so GetItemFromCommand throws IndexOutOfRangeException when it reads
            // allItems[1].
            String[] allItems = cmd.Split('*');
            List<ButtonItem> rsVal = new List<ButtonItem>();
            for (int i = 0; i < allItems.GetLength(0); i++)
            {
                ButtonItem btn = GetItemFromCommand(allItems[i]);
                rsVal.Add(btn);

            }
            return rsVal;
        }
        public static ButtonItem GetItemFromCommand(String cmd)
        {
            // Fields are name?folder?position?flag; a flag of 0 marks a non-system app and any
            // other integer a system app, while non-numeric text makes Convert.ToInt32 throw.
            String[] allItems = cmd.Split('?');
            String strName = allItems[0];
            String strFolders = allItems[1];
            strFolders = strFolders.Replace("\\", "/");
            int iPos = Convert.ToInt32(allItems[2]);
            bool bIsSystemApp = true;
            if (Convert.ToInt32(allItems[3]) == 0)
                bIsSystemApp = false;
            //准备外部调用命令
            AppInfo appInfo = new AppInfo();
            // Asks the host for the folder's app info and lets PelrevoSettings.AnalyzeAppInfo fill
            // appInfo; the iconPath assignment afterwards replaces whatever that call put there.
            String cmdVal = SendCommandToMfc2("SLGetAppInfo", strFolders);
            PelrevoSettings.AnalyzeAppInfo(cmdVal, ref appInfo);
            appInfo.iconPath = strFolders + ".png";
            // The new item takes the index of the page currently shown by the page manager.
            int nPageIndex = MainPage.UiPageManager.CurrentPageItems.PageIndex;
            ButtonItem btn = new ButtonItem(0, strName, 0, nPageIndex, bIsSystemApp, appInfo);
            btn.AppFolder = strFolders;
            return btn;
        }
        public static int MinInt(int val1, int val2)
        {
            return val1 < val2 ? val1 : val2;
        }
        public static void DoAssert(bool bVal)
        {
        }

        //图像相关的API
        public static WriteableBitmap GetImageFromElement(UIElement elm)
        {
            // Renders the element with no extra transform into a new bitmap.
            WriteableBitmap srcBmp = new WriteableBitmap(elm, null);
            return srcBmp;
        }

        public static Rectangle GetColorRectangle(Color clr, double cx, double cy)
        {
            Rectangle rc = new Rectangle();
            rc.Fill = new SolidColorBrush(clr);
            rc.Width = cx;
            rc.Height = cy;
            return rc;
        }
        public static void RotateElement(FrameworkElement elm, double degree)
        {
            // Rotates about the element's centre, taken from Width/Height; if they were never set
            // they are NaN and so is the centre. Any previous RenderTransform is replaced.
            RotateTransform rotate = new RotateTransform();
            rotate.CenterX = elm.Width / 2;
            rotate.CenterY = elm.Height / 2;
            rotate.Angle = degree;
            elm.RenderTransform = rotate;
        }
        public static Size MakeSize(String str)
        {
            Size sz = new Size(0, 0);
            // Expects "width.height", for example "120.80" giving 120×80; because '.' is the
            // separator, fractional sizes cannot be expressed, and a reply without a '.' throws.
            String[] vals = str.Split('.');
            sz.Width = Convert.ToDouble(vals[0]);
            sz.Height = Convert.ToDouble(vals[1]);
            return sz;
        }
        public static Size GetImageSizeByMFC(String sRelativeImgPath)
        {
            String szImgVal = UtilAPI.SendCommandToMfc2("SLGetImageSize", sRelativeImgPath);
            return MakeSize(szImgVal);
        }
        public static Color GetColorById(int id)
        {
            String strClrVal = UtilAPI.SendCommandToMfc2("SLGetColorById", id.ToString());
            // Expects "r.g.b", for example "255.128.0" giving opaque orange; a part outside 0–255
            // makes Convert.ToByte throw OverflowException.
            String[] vals = strClrVal.Split('.');
            byte r = Convert.ToByte(vals[0]);
            byte g = Convert.ToByte(vals[1]);
            byte b = Convert.ToByte(vals[2]);
            return Color.FromArgb(255, r, g, b);
        }
        public static void ResetMargin(FrameworkElement elm)
        {
            double left = (double)elm.GetValue(Canvas.LeftProperty);
            double top = (double)elm.GetValue(Canvas.TopProperty);
            
            // Folds the Canvas offset into the margin and zeroes the offset, dropping right and
            // bottom margins; for example, Left 10 and Margin.Left 5 become Margin.Left 15 and
            // Left 0, so the sum GetElmTopLeftToParent uses is unchanged.
            elm.Margin = new Thickness(elm.Margin.Left + left, elm.Margin.Top + top, 0, 0);
            elm.SetValue(Canvas.LeftProperty, (double)0);
            elm.SetValue(Canvas.TopProperty, (double)0);
        } 
        public static String SendCommandToMfc(String sCmd)
        {
            // Calls the global JavaScript function SLCommand on the host window; a null result
            // stays null, and a non-string result makes the cast throw InvalidCastException.
            object sVal = HtmlPage.Window.Invoke("SLCommand", sCmd);
            return (String)sVal;
        }
        public static String SendCommandToMfc2(String sCmd1, String sCmd2)
        {
            object sVal = HtmlPage.Window.Invoke("SLCommand2", sCmd1, sCmd2);
            return (String)sVal;
        }
        public static String SendCommandToMfc3(String sCmd1, String sCmd2, String sCmd3)
        {
            object sVal = HtmlPage.Window.Invoke("SLCommand3", sCmd1, sCmd2, sCmd3);
            return (String)sVal;
        }

        public static String CallMfcFunc(String sFuncName, String sCmd)
        {
            // Same pattern as the SLCommand helpers, but the caller names the JavaScript function.
            object sVal = HtmlPage.Window.Invoke(sFuncName, sCmd);
            return (String)sVal;
        }

        public static string GetDotString(string strOrg, int maxLen = 39, int leftCount = 29, int rightCount = 10)
        {
            string rsVal = strOrg;
            // When the two kept parts cannot fit in maxLen, the string is returned unchanged.
            if (maxLen < leftCount + rightCount)
            {
                return rsVal;
            }
            int org_len = strOrg.Length;
            if (org_len > maxLen)
            {
                // Keeps the head and tail around "..."; with the defaults a 50-character string
                // becomes 29 + 3 + 10 = 42 characters. Strings of maxLen or fewer characters pass
                // through, and a null string throws at Length.
                rsVal = strOrg.Substring(0, leftCount);
                rsVal += "...";
                rsVal += strOrg.Substring(org_len - rightCount, rightCount);
            }
            return rsVal;
        }

        public static void AddTestRC(Panel elmParent, Rect rc, Color clr)
        {
        }
        public static void AddTestRC(Panel elm, Color clr)
        {
        }

        public static Rect GetRcToMainPage(FrameworkElement elm)
        {
            Rect rc = new Rect();
            FrameworkElement elmParent = elm.Parent as FrameworkElement;
            Point pt = UtilAPI.GetElmTopLeftToParent(elm);
            // Adds each ancestor's offset until LayoutRoot is reached; if the element is not under
            // LayoutRoot, the walk reaches a null parent and throws, and a non-FrameworkElement
            // ancestor fails the cast.
            while (elmParent != MainPage.MainWnd.LayoutRoot)
            {
                Point pt2 = UtilAPI.GetElmTopLeftToParent(elmParent);
                pt.X += pt2.X;
                pt.Y += pt2.Y;
                elmParent = (FrameworkElement)elmParent.Parent;
            }
            rc.X = pt.X;
            rc.Y = pt.Y;
            rc.Width = elm.Width;
            rc.Height = elm.Height;
            return rc;
        }

        public static Image GetImage(String strImage)
        {
            //first image
            BitmapImage bi1 = new BitmapImage(new Uri(strImage, UriKind.Relative));
            Image img1 = new Image();
            img1.Stretch = Stretch.None;
            img1.Opacity = 1;
            img1.Source = bi1;
            return img1;
        }
        /// <summary>
        /// cx and cy are ignored; the size is asked from the host via SLGetImageSize. A null path
        /// returns null.
        /// </summary>
        public static BIInfo GetBIInfo(String strImage, double cx, double cy)
        {
            BIInfo info = null;
            if (strImage == null)
                return info;
            info = new BIInfo();
            info.bi = new BitmapImage(new Uri(strImage, UriKind.Relative));
            Size sz = GetImageSizeByMFC(strImage);
            info.width = sz.Width;
            info.height = sz.Height;
            return info;
        }
        /// <summary>
        /// Unlike GetBIInfo, the size comes from the caller and the host is not consulted.
        /// </summary>
        public static BIInfo GetBIInfoFromRes(String strImage, double cx, double cy)
        {
            BIInfo info = null;
            if (strImage == null)
                return info;
            info = new BIInfo();
            info.bi = new BitmapImage(new Uri(strImage, UriKind.Relative));
            info.width = cx;
            info.height = cy;
            return info;
        }
        public static String GetImageName(String path)
        {
            string[] fields = path.Split('/');
            // Returns the text after the last '/', for example "img/a/b.png" gives "b.png"; a path
            // without '/' is returned whole.
            return fields[fields.Length - 1];
        }
        public static Point GetElmCenter(FrameworkElement elm)
        {
            Point pt = new Point();
            // Centre = margin + half the explicit size + Canvas offset, the same offset sum used
            // by GetElmTopLeftToParent.
            pt.X = elm.Margin.Left + elm.Width / 2 + (double)elm.GetValue(Canvas.LeftProperty);
            pt.Y = elm.Margin.Top + elm.Height / 2 + (double)elm.GetValue(Canvas.TopProperty);
            return pt;
        }
        public static Point GetElmTopLeftToParent(FrameworkElement elm)
        {
            double xVal1 = 0;
            double yVal1 = 0;
            if (elm.Parent is StackPanel)
            {
                StackPanel pParent = elm.Parent as StackPanel;
                if (pParent.Orientation == Orientation.Horizontal)
                {
                    // In a horizontal StackPanel, each earlier sibling's Width and left margin are
                    // summed; for example, widths 40 and 60 with left margins 5 each place a third
                    // child at 110. Right margins are not counted.
                    for (int i = pParent.Children.IndexOf(elm), j = 0; j < i; j++)
                    {
                        xVal1 += (pParent.Children[j] as FrameworkElement).Width;
                        xVal1 += (pParent.Children[j] as FrameworkElement).Margin.Left;
                    }
                }
                else
                {
                    // The vertical case sums earlier siblings' Height and top margin instead.
                    for (int i = pParent.Children.IndexOf(elm), j = 0; j < i; j++)
                    {
                        yVal1 += (pParent.Children[j] as FrameworkElement).Height;
                        yVal1 += (pParent.Children[j] as FrameworkElement).Margin.Top;
                    }
                }
            }
            Point rsVal = new Point(0, 0);
            double xVal2 = (double)elm.GetValue(Canvas.LeftProperty);
            double yVal2 = (double)elm.GetValue(Canvas.TopProperty);

            // The element's own Canvas offset and margin are added to the sibling total.
            rsVal.X = xVal2 + elm.Margin.Left + xVal1;
            rsVal.Y = yVal2 + elm.Margin.Top + yVal1;
            return rsVal;
        }

        public static Rect GetRcToParent(FrameworkElement elm)
        {
            Rect rect = new Rect();
            Point pt = GetElmTopLeftToParent(elm);
            rect.X = pt.X;
            rect.Y = pt.Y;
            rect.Width = elm.Width;
            rect.Height = elm.Height;
            return rect;
        }

        public static LinearGradientBrush GetLGBrush(Color c1, Color c2)
        {
            LinearGradientBrush brush = new LinearGradientBrush();
            GradientStop stop1 = new GradientStop();
            stop1.Offset = 0;
            stop1.Color = c1;

            GradientStop stop2 = new GradientStop();
            stop2.Offset = 1;
            stop2.Color = c2;

            brush.StartPoint = new Point(0, 0);
            // The gradient runs from c1 at the top to c2 at the bottom.
            brush.EndPoint = new Point(0, 1);

            brush.GradientStops.Add(stop1);
            brush.GradientStops.Add(stop2);
            return brush;
        }

        public static void ClearBmp(WriteableBitmap bitmap)
        {
            for (int row = 0; row < bitmap.PixelHeight; row++)
            {
                for (int col = 0; col < bitmap.PixelWidth; col++)
                {
                    // Pixels is row-major, so pixel (row, col) sits at row × PixelWidth + col.
                    int idx = bitmap.PixelWidth * row + col;
                    int pixel = bitmap.Pixels[idx];
                    byte[] argb = BitConverter.GetBytes(pixel);
                    byte zero = 0;
                    // On a little-endian host, bytes 0–2 are blue, green and red and byte 3 is
                    // alpha, so colour is zeroed and alpha kept.
                    argb[0] = zero;
                    argb[1] = zero;
                    argb[2] = zero;
                    bitmap.Pixels[idx] = BitConverter.ToInt32(argb, 0);
                }
            }
        }
        public static WriteableBitmap MakeGray(UIElement elm)
        {
            WriteableBitmap bitmap = new WriteableBitmap(elm, null);
            // A zero-area render returns null instead of a bitmap.
            if (bitmap.PixelHeight * bitmap.PixelWidth == 0)
                return null;
            for (int row = 0; row < bitmap.PixelHeight; row++)
            {
                for (int col = 0; col < bitmap.PixelWidth; col++)
                {
                    int idx = bitmap.PixelWidth * row + col;
                    int pixel = bitmap.Pixels[idx];
                    byte[] argb = BitConverter.GetBytes(pixel);
                    // Luminance weights 0.299 R + 0.587 G + 0.114 B; pure red 255 gives 76, and
                    // alpha is left as it is.
                    byte gray = (byte)(0.299 * argb[2] + 0.587 * argb[1] + 0.114 * argb[0]);
                    argb[0] = gray;
                    argb[1] = gray;
                    argb[2] = gray;
                    bitmap.Pixels[idx] = BitConverter.ToInt32(argb, 0);
                }
            }
            return bitmap;
        }
        public static RadialGradientBrush GetRGBrush(Color c1, Color c2)
        {
            RadialGradientBrush brush = new RadialGradientBrush();
            GradientStop stop1 = new GradientStop();
            stop1.Offset = 0;
            stop1.Color = c1;

            GradientStop stop2 = new GradientStop();
            stop2.Offset = 1;
            stop2.Color = c2;

            // A radial gradient from c1 at the centre to c2 at the edge.
            brush.Center = new Point(0.5, 0.5);
            brush.RadiusX = 0.5;
            brush.RadiusX = 0.5;

            brush.GradientStops.Add(stop1);
            brush.GradientStops.Add(stop2);
            return brush;
        }
        public static double GetScaleBySize(double cxElement, double cyElement, double cxImage, double cyImage)
        {
            double scaleX = cxElement / cxImage;
            double scaleY = cyElement / cyImage;
            // The larger ratio makes the scaled image cover the element in both directions; for
            // example, element 200×100 and image 100×100 give 2.0, so the image becomes 200×200. A
            // zero image dimension gives infinity.
            return scaleX > scaleY ? scaleX : scaleY;
        }
        public static void EnableNotify(Panel elm, bool bEnable = true)
        {

            if (bEnable)
            {
                // A transparent brush makes the panel's empty areas receive mouse events, while a
                // null background lets the mouse pass through them.
                elm.Background = new SolidColorBrush(Color.FromArgb(0, 0, 0, 0));
            }
            else
            {
                elm.Background = null;
            }
        }
        public static string GetSubString(int arg)
        {
            // Prefixes the value with its length as four digits: 42 gives "000242" and "abc" gives
            // "0003abc"; lengths above 9999 widen the prefix.
            return string.Format("{0:D4}{1}", arg.ToString().Length, arg);
        }
        public static string GetSubString(String arg)
        {
            return string.Format("{0:D4}{1}", arg.Length, arg);
        }
        public static string GetCommandString(ButtonItem btn)
        {
            AppInfo info = btn.BindAppInfo;
            string cmd = "";
            // Each field is length-prefixed, so the fields can be separated by reading the
            // prefixes, and values need not avoid any delimiter character.
            cmd += GetSubString((int)info.appType);
            cmd += GetSubString(info.appPath);
            cmd += GetSubString(info.command);
            return cmd;
        }

        public static IconData GetIconData(string icoPath, int icoSize = 32)
        {
            // Opens the file at icoPath and passes the stream and requested size to
            // ICODecoder.DecodeIcon.
            FileStream nFs = new FileStream(icoPath, FileMode.Open);
            return ICODecoder.DecodeIcon(nFs, icoSize);
        }
    }//class UtilAPI
}
