/*
 * Holds an icon bitmap with its width, height and color count, all freely settable properties that
 * nothing here checks.
 */
namespace zalsafen {
    using System.Windows.Controls;
    using System.Windows.Media.Animation;
    using System.Windows;
    using System.Windows.Media.Imaging;
    using System.Windows.Browser;
    public class IconData {

        #region props
        public int Width { get; set; }
        public int Height { get; set; }
        public int ColorCount { get; set; }
        public BitmapSource Icon { get; set; }
        #endregion props

    }
}
