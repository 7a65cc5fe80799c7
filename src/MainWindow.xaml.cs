/*
 * Makes a clickable label-plus-arrow control: a horizontal StackPanel holding a TextBlock followed
 * by an Image. Mouse events track hover and pressed state and swap the text brush and image source
 * among three looks: normal, hover and pressed. A left-button release while the pointer is still
 * over the control calls MainPage.MainWnd.StartRotatePage. The handlers dereference the three
 * BIInfo fields, which stay null until SetBtnImages runs, so SetBtnImages must be called before
 * the user can interact.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

/**********
 * 旋转按钮
 * *******/
namespace zalsafen
{
    public class RotateButton : StackPanel
    {
        private TextBlock txtLeft;
        private Image imgArrow;
        private BIInfo infoOut;
        private BIInfo infoIn;
        private BIInfo infoPressed;
        private SolidColorBrush brOut;
        private SolidColorBrush brIn;
        private SolidColorBrush brPressed;

        private bool isMouseDown;
        private bool isMouseHover;
        public RotateButton(String strText)
        {
            this.Orientation = Orientation.Horizontal;

            txtLeft = new TextBlock();
            imgArrow = new Image();
            brOut = new SolidColorBrush(Color.FromArgb(255, 220, 220, 220));
            brIn = new SolidColorBrush(Colors.Yellow);
            brPressed = new SolidColorBrush(Colors.Red);

            txtLeft.Text = strText;
            // Size stays zero until SetBtnImages computes it from the text and image.
            this.Width = 0;
            this.Height = 0;

            this.Children.Add(txtLeft);
            this.Children.Add(imgArrow);

            this.MouseLeftButtonUp += RotateButton_MouseLeftButtonUp;
            this.MouseEnter += RotateButton_MouseEnter;
            this.MouseLeave += RotateButton_MouseLeave;
            this.MouseLeftButtonDown += RotateButton_MouseLeftButtonDown;
        }//constructor

        public void SetBtnImages(BIInfo biOut, BIInfo biIn, BIInfo biPressed)
        {
            infoOut = biOut;
            infoIn = biIn;
            infoPressed = biPressed;
            imgArrow.Stretch = Stretch.None;
            imgArrow.Source = infoOut.bi;
            imgArrow.Width = infoOut.width;
            imgArrow.Height = infoOut.height;

            txtLeft.VerticalAlignment = System.Windows.VerticalAlignment.Center;
            txtLeft.TextAlignment = TextAlignment.Center;
            txtLeft.Foreground = brOut;
            // Width is text width plus image width, and height comes from the image alone; for
            // example, text 60 wide and an image 24×24 give 84×24.
            this.Width = txtLeft.ActualWidth + imgArrow.Width;
            this.Height = imgArrow.Height;
        }

        void RotateButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Capturing the mouse ensures the button-up event reaches this control even if the
            // button is released elsewhere, so the up handler can decide whether a click happened.
            this.CaptureMouse();
            this.isMouseDown = true;
            this.isMouseHover = true;

            txtLeft.Foreground = brPressed;
            imgArrow.Source = infoPressed.bi;
        }

        /// <summary>
        /// Leaving always restores the normal look, even while the button is held; re-entering with
        /// the button still down brings back the pressed look.
        /// </summary>
        void RotateButton_MouseLeave(object sender, MouseEventArgs e)
        {
            this.isMouseHover = false;
            txtLeft.Foreground = brOut;
            imgArrow.Source = infoOut.bi;
        }

        void RotateButton_MouseEnter(object sender, MouseEventArgs e)
        {
            this.isMouseHover = true;
            if (!this.isMouseDown)
            {
                txtLeft.Foreground = brIn;
                imgArrow.Source = infoIn.bi;
            }
            else
            {
                txtLeft.Foreground = brPressed;
                imgArrow.Source = infoPressed.bi;
            }
        }

        /// <summary>
        /// A click counts only if the pointer is still over the control on release; releasing
        /// outside just restores the normal look without rotating the page.
        /// </summary>
        void RotateButton_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            isMouseDown = false;
            this.ReleaseMouseCapture();
            if (!isMouseHover)
            {
                txtLeft.Foreground = brOut;
                imgArrow.Source = infoOut.bi;
            }
            else
            {
                txtLeft.Foreground = brIn;
                imgArrow.Source = infoIn.bi;
                MainPage.MainWnd.StartRotatePage();
            }
        }
    }//class RotateButton
}//namespace zalsafen
