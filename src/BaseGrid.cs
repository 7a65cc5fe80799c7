/*
 * A Grid that serves as a panel through ILunaUiPanel. It gives subclasses default sizing and a
 * colored-background marker, plus RestoreItem and IsFull hooks that do nothing until overridden.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
namespace zalsafen
{
	public class BaseGrid:Grid,ILunaUiPanel
    {
		public BaseGrid()
        {
            // Going through the property setter means UtilAPI.EnableNotify runs once at
            // construction, not only on later changes.
            CanNotify = true;
        }
		public void Mark()
        {
            this.Background = new SolidColorBrush(Colors.Green);
        }
        public void Mark(Color clr)
        {
            this.Background = new SolidColorBrush(clr);
        }

        public virtual void RestoreItem(int itemIndex, double dru = 300)
        {}
        public virtual bool IsFull()
        {
            return false;
        }

        /// <summary>
        /// Subclasses that override this should call it first so that Width and Height hold the new
        /// size before they lay out their content.
        /// </summary>
        public virtual void DoResize(double cx, double cy)
        {
            this.Width = cx;
            this.Height = cy;
        }

        bool canNotify;

        #region ILunaUiPanel 成员

        public Panel UiPenel
        {
            get 
            {
                return this;
            }
        }
        public bool CanNotify
        {
            get
            {
                return this.canNotify;    
            }
            set
            {
                this.canNotify = value;
                // Every assignment, even of an unchanged value, is passed on to
                // UtilAPI.EnableNotify.
                UtilAPI.EnableNotify(this, canNotify);
            }
        }
        #endregion
    }
}
