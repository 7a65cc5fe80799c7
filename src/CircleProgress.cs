/*
 * Draws a ring of dots around a percentage label, with a prompt line below it, and animates the
 * ring by firing one dot after another on a timer. Each tick starts the next dot's shrink-and-fade
 * and wraps after the last dot, so the lit dot travels round the ring leaving a fading tail. Stop
 * and Start pause and resume the timer without resetting which dot comes next.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Runtime.Serialization.Json;
using System.Windows.Threading;

namespace zalsafen
{
    public class CircleProgress : Canvas
    {
        private Ellipse ellipseOuter = null;

        List<CircleElement> listCircles = null;

        private Color _clrStart;
        private Color _clrEnd;


        private int _totalElmCount;
        private double _radius;
        private double _elmRadius;
        private double _animateDru;
        private double _jumpInterval;
        private int _currentIndex;
        private DispatcherTimer _jumpTimer;
        private TextBlock _textPersent = null;
        private TextBlock _textPrompt;
        /// <summary>
        /// Converts degrees to radians; for example, 90 gives π/2.
        /// </summary>
        public double AngleToRadian(double angle)
        {
            return Math.PI * angle / 180.0;
        }

        public CircleProgress()
        {

            listCircles = new List<CircleElement>();
            _currentIndex = 0;
            _clrStart = Colors.Yellow;
            _clrEnd = Color.FromArgb(255, 43, 141, 0);
            // With these values one step is 360 / 18 = 20 degrees and a full lap takes 18 × 80 =
            // 1440 ms. Since each fade lasts 1200 ms, about 15 dots are visible at any moment.
            _totalElmCount = 18;
            _jumpInterval = 80;
            _radius = 50;
            _elmRadius = 8;
            _animateDru = 1200;

            this.Width = _radius * 2;
            this.Height = this.Width;

            double singleAngle = 360 / _totalElmCount;
            for (int i = 0; i < _totalElmCount; i++)
            {
                double radian = AngleToRadian(i * singleAngle);
                // Subtracting the dot radius puts the dot's center on the ring rather than its
                // corner. For i = 0 the two values are 42 and -8.
                double topMargin = _radius * Math.Sin(radian) + _radius - _elmRadius;
                double leftMargin = _radius - _radius * Math.Cos(radian) - _elmRadius;

                CircleElement circle = new CircleElement(_clrStart, _clrEnd, _elmRadius, _animateDru);
                circle.Margin = new Thickness(topMargin, leftMargin, 0, 0);
                // Dots start invisible and show only while their own animation runs.
                circle.Opacity = 0;
                this.Children.Add(circle);
                listCircles.Add(circle);
            }

            _textPersent = new TextBlock();
            _textPersent.Text = "0%";
            _textPersent.TextAlignment = TextAlignment.Center;
            _textPersent.Width = this.Width;
            _textPersent.FontFamily = new FontFamily("Ms Shell Dlg");

            _textPersent.FontSize = 22.0;
            _textPersent.FontWeight = FontWeights.Bold;
            _textPersent.Foreground = new SolidColorBrush(Colors.White);
            _textPersent.Margin = new Thickness(0, (this.Height - _textPersent.ActualHeight) / 2, 0, 0);
            this.Children.Add(_textPersent);

            _textPrompt = new TextBlock();
            _textPrompt.Text = "Loading...";
            _textPrompt.TextAlignment = TextAlignment.Center;
            // The prompt is seven ring widths wide and shifted left by three, so its middle lines
            // up with the ring's: 700 wide starting at -300 puts the center at 50. Its top, 100 +
            // 8 + 5 = 113, sits just below the dots.
            _textPrompt.Width = this.Width*7;
            _textPrompt.FontFamily = new FontFamily("Ms Shell Dlg");

            _textPrompt.FontSize = 13.0;
            
            _textPrompt.Foreground = new SolidColorBrush(Colors.White);
            _textPrompt.Margin = new Thickness(-this.Width*3, (this.Height + _elmRadius + 5), 0, 0);
            this.Children.Add(_textPrompt);

            // The timer starts here, so the spinner runs as soon as it is constructed, without any
            // call to Start.
            _jumpTimer = new DispatcherTimer();
            _jumpTimer.Interval = TimeSpan.FromMilliseconds(_jumpInterval);
            _jumpTimer.Tick += new EventHandler(_jumpTimer_Tick);
            _jumpTimer.Start();
        }

        public void Stop()
        {
            _jumpTimer.Stop();
        }

        public void Start()
        {
            _jumpTimer.Start();
        }
        public void SetPersentText(string txt)
        {
            _textPersent.Text = txt;
        }

        public void SetPromptText(string txt)
        {
            _textPrompt.Text = txt;
        }
        
        /// <summary>
        /// Starts the current dot's animation and advances the index, wrapping from 17 back to 0.
        /// </summary>
        private void _jumpTimer_Tick(object sender, EventArgs e)
        {
            listCircles[_currentIndex].StartAnimate();
            _currentIndex++;
            if (_currentIndex >= _totalElmCount)
            {
                _currentIndex = 0;
            }
        }
    }


}
