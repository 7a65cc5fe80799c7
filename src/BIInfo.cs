/*
 * Keeps a bitmap together with a width and height.
 */
using System.Windows.Media.Imaging;

namespace zalsafen
{
    public class BIInfo
    {
        public double width;
        public double height;
        public BitmapImage bi;
    }
}
