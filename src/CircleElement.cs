/*
 * One dot of a loading spinner: a canvas holding a gradient-filled circle. Each StartAnimate call
 * shrinks the circle to nothing about its own center while fading it out, over a duration fixed at
 * construction.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace zalsafen
{
    public class CircleElement : Canvas
    {
        private Ellipse circleElm = null;
        private double _animateDru = 0;
        /// <summary>
        /// The canvas and the circle are both sized to the diameter, so the canvas bounds match the
        /// dot. dru is the animation length in milliseconds.
        /// </summary>
        public CircleElement(Color startColor, Color endColor,double radius,double dru)
        {
            _animateDru = dru;
            circleElm = new Ellipse();
            double cx = radius*2;
            double cy = radius*2;


            // The gradient runs from startColor at the center to endColor at the rim.
            RadialGradientBrush brush = new RadialGradientBrush(startColor, endColor);
            circleElm.Width = cx;
            circleElm.Height = cy;
            circleElm.Fill = brush;
            this.Width = cx;
            this.Height = cy;
            this.Children.Add(circleElm);
        }
        
        public void StartAnimate()
        {
            ScaleTransform trans = new ScaleTransform();
            this.RenderTransform = trans;
            // Centering the scale on half the width and height makes the dot shrink toward its
            // middle rather than toward its top-left corner.
            trans.CenterX = this.Width / 2;
            trans.CenterY = this.Height / 2;

            Storyboard SbScale = new Storyboard();
            DoubleAnimation SbScaleX = new DoubleAnimation();
            DoubleAnimation SbScaleY = new DoubleAnimation();
            DoubleAnimation SbOpcity = new DoubleAnimation();


            // The storyboard and all three animations share one duration, so scale and opacity
            // reach 0 together.
            SbOpcity.Duration = SbScaleX.Duration = SbScaleY.Duration = SbScale.Duration = TimeSpan.FromMilliseconds(_animateDru);

            SbScaleX.From = 1; SbScaleX.To = 0;
            SbScaleY.From = 1; SbScaleY.To = 0;
            SbOpcity.From = 1; SbOpcity.To = 0;

           

            // Opacity is animated on the dot's canvas itself, while the scale animations target
            // the transform. A dot resting at opacity 0 jumps to 1 and fades out again.
            Storyboard.SetTarget(SbOpcity, this);



            Storyboard.SetTarget(SbScaleX, trans);
            Storyboard.SetTarget(SbScaleY, trans);

            Storyboard.SetTargetProperty(SbOpcity, new PropertyPath("Canvas.Opacity"));

            Storyboard.SetTargetProperty(SbScaleX, new PropertyPath("ScaleX"));
            Storyboard.SetTargetProperty(SbScaleY, new PropertyPath("ScaleY"));

            SbScale.Children.Add(SbScaleX);
            SbScale.Children.Add(SbScaleY);
            SbScale.Children.Add(SbOpcity);

            SbScale.Begin();
        }
    }
}
