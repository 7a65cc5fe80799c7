/*
 * Base canvas for the item panels. It fills in ILunaUiPanel with defaults that subclasses may
 * override: RestoreItem does nothing, IsFull is always false, and the panel returned is the canvas
 * itself. The constructor sets CanNotify, so every instance passes through UtilAPI.EnableNotify
 * when it is created.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace zalsafen {
    public class BaseCanvas : Canvas, ILunaUiPanel {
        public BaseCanvas() {
            CanNotify = true;
        }
        public void Mark() {
            this.Background = new SolidColorBrush( System.Windows.Media.Colors.Green);
        }

        public void Mark(System.Windows.Media.Color clr) {
            this.Background = new SolidColorBrush(clr);
        }

        virtual public void RestoreItem(int itemIndex, double dru = 300) {
        }

        virtual public bool IsFull() {
            return false;
        }

        /// <summary>
        /// resize to the new width and height
        /// </summary>
        virtual public void DoResize(double cx, double cy) {
            this.Width = cx;
            this.Height = cy;
        }

        public System.Windows.Controls.Panel UiPenel {
            get {
                return this;
            }
        }

        private bool canNotify;
        /// <summary>
        /// Each set is forwarded to UtilAPI.EnableNotify, even when the value does not change.
        /// </summary>
        public bool CanNotify {
            get {
                return canNotify;
            }
            set {
                canNotify = value;
                UtilAPI.EnableNotify(this, canNotify);
            }
        }
    }
}
