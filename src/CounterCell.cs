/*
 * A small grid cell that shows one of two states, lit or dark. It draws either a pair of stacked
 * images, only one of which is visible at a time, or a filled circle whose color changes. The mode
 * is fixed by the constructor, and the cell starts lit.
 */
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;
namespace zalsafen
{
    public class CounterCell : BaseGrid
    {
        public bool IsFillCellByIamge { get; set; }
        Image imageOut, imageIn;
        Ellipse ellipseCell;
        public CounterCell(bool isFillCellByIamge = false,double width = 20)
        {
            IsFillCellByIamge = isFillCellByIamge;
            // In image mode only one of the two images is ever visible; the ellipse is never
            // created, so Dark reads only the fields of the chosen mode.
            if (IsFillCellByIamge)
            {
                imageOut = UtilAPI.GetImage("Images/page_dot.png");
                imageIn = UtilAPI.GetImage("Images/page_dot_on.png");
                this.Children.Add(imageIn);
                this.Children.Add(imageOut);
            }
            else
            {
                this.ellipseCell = new Ellipse();
                // The circle is width by width, while only the grid's Width is set.
                this.ellipseCell.Width = width;
                this.ellipseCell.Height = width;
                this.Children.Add(this.ellipseCell);
            }

            this.Width = width;
            // Calling Dark(false) here gives each new cell the lit look.
            Dark(false);
        }
        public void Dark(bool bDark)
        {
            if (bDark)
            {
                if (this.IsFillCellByIamge)
                {
                    this.imageOut.Visibility = Visibility.Visible;
                    this.imageIn.Visibility = Visibility.Collapsed;
                }
                else
                {
                    // The dark state is translucent black at alpha 50; the lit state below is a
                    // mostly opaque green.
                    ellipseCell.Fill = new SolidColorBrush(Color.FromArgb(50, 0, 0, 0));
                }
            }
            else
            {
                if (this.IsFillCellByIamge)
                {
                    this.imageOut.Visibility = Visibility.Collapsed;
                    this.imageIn.Visibility = Visibility.Visible;
                }
                else
                {
                    ellipseCell.Fill = new SolidColorBrush(Color.FromArgb(200, 60, 188, 60));
                }
            }
        }
    }
}
