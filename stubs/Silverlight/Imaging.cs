// Stand-in for the Silverlight runtime: the System.Windows.Media.Imaging types that the plug-in
// calls. Nothing is decoded or rendered: a PNG stream gives only its size.
using System.IO;

namespace System.Windows.Media.Imaging
{
    public abstract class BitmapSource : ImageSource
    {
        public int PixelWidth { get; protected set; }
        public int PixelHeight { get; protected set; }

        /// <summary>Reads the width and height from a PNG header.</summary>
        public void SetSource(Stream streamSource)
        {
            byte[] header = new byte[24];
            if (streamSource.Read(header, 0, 24) == 24 && header[1] == 'P' && header[2] == 'N' && header[3] == 'G')
            {
                PixelWidth = (header[16] << 24) | (header[17] << 16) | (header[18] << 8) | header[19];
                PixelHeight = (header[20] << 24) | (header[21] << 16) | (header[22] << 8) | header[23];
            }
        }
    }

    /// <summary>"/zalsafen;component/…" names an embedded resource of that assembly; a relative
    /// Uri names a file beside the host's page (PluginHost.PageFolder).</summary>
    public sealed class BitmapImage : BitmapSource
    {
        public BitmapImage()
        {
        }

        public BitmapImage(Uri uriSource)
        {
            UriSource = uriSource;
        }

        public Uri UriSource { get; set; }
    }

    public sealed class WriteableBitmap : BitmapSource
    {
        public WriteableBitmap(int pixelWidth, int pixelHeight)
        {
            PixelWidth = pixelWidth;
            PixelHeight = pixelHeight;
            Pixels = new int[pixelWidth * pixelHeight];
        }

        /// <summary>A blank bitmap of the element's size: nothing is rendered.</summary>
        public WriteableBitmap(UIElement element, Transform transform)
            : this((int)Places.SizeOf((element as FrameworkElement).Width), (int)Places.SizeOf((element as FrameworkElement).Height))
        {
        }

        /// <summary>ARGB values, row by row.</summary>
        public int[] Pixels { get; }

        public void Invalidate()
        {
        }
    }
}
