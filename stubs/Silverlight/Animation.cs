// Stand-in for the Silverlight runtime: the System.Windows.Media.Animation types that the plug-in
// calls. A storyboard does not play frames: Begin sets each animated property at once to its end
// value and raises Completed through the dispatcher once its duration has passed on the clock.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using System.Windows.Threading;

namespace System.Windows.Media.Animation
{
    /// <summary>Easing functions are kept, not evaluated.</summary>
    public interface IEasingFunction
    {
    }

    public enum EasingMode { EaseOut, EaseInOut }

    public class EasingFunctionBase : DependencyObject, IEasingFunction
    {
        public EasingMode EasingMode { get; set; }
    }

    public sealed class BackEase : EasingFunctionBase
    {
        public double Amplitude { get; set; }
    }

    public sealed class PowerEase : EasingFunctionBase
    {
        public double Power { get; set; }
    }

    public struct RepeatBehavior
    {
        internal bool IsForever;
        public static RepeatBehavior Forever { get { return new RepeatBehavior { IsForever = true }; } }
    }

    /// <summary>Kept only: key frames are not played.</summary>
    public struct KeyTime
    {
        public static implicit operator KeyTime(TimeSpan timeSpan)
        {
            return new KeyTime();
        }
    }

    public class Timeline : DependencyObject
    {
        internal DependencyObject target;
        internal PropertyPath targetProperty;

        public Duration Duration { get; set; }
        public TimeSpan? BeginTime { get; set; }
        public bool AutoReverse { get; set; }
        public RepeatBehavior RepeatBehavior { get; set; }
        public event EventHandler Completed;

        /// <summary>Begin time plus duration; an animation without a duration lasts a second.</summary>
        internal virtual double Length()
        {
            double begin = BeginTime.HasValue ? BeginTime.Value.TotalMilliseconds : 0;
            return begin + (Duration.HasTimeSpan ? Duration.TimeSpan.TotalMilliseconds : 1000);
        }

        internal virtual void Apply()
        {
        }

        internal void RaiseCompleted()
        {
            Completed?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>The paths the plug-in uses: "(Canvas.Left)", "(Canvas.Top)", or a property name
        /// after the last dot ("Canvas.Width", "Canvas.Opacity", "ScaleX", "Angle").</summary>
        internal double Value
        {
            get
            {
                DependencyProperty dp = Attached();
                return dp != null ? (double)target.GetValue(dp) : (double)Property().GetValue(target);
            }
            set
            {
                DependencyProperty dp = Attached();
                if (dp != null)
                    target.SetValue(dp, value);
                else
                    Property().SetValue(target, value);
            }
        }

        private DependencyProperty Attached()
        {
            switch (targetProperty.Path)
            {
                case "(Canvas.Left)": return Canvas.LeftProperty;
                case "(Canvas.Top)": return Canvas.TopProperty;
                default: return null;
            }
        }

        private PropertyInfo Property()
        {
            string path = targetProperty.Path;
            return target.GetType().GetProperty(path.Substring(path.LastIndexOf('.') + 1));
        }
    }

    public sealed class TimelineCollection : List<Timeline>
    {
    }

    public sealed class Storyboard : Timeline
    {
        private long run;

        public TimelineCollection Children { get; } = new TimelineCollection();

        public static void SetTarget(Timeline timeline, DependencyObject target)
        {
            timeline.target = target;
        }

        public static void SetTargetProperty(Timeline timeline, PropertyPath path)
        {
            timeline.targetProperty = path;
        }

        /// <summary>A storyboard that repeats forever changes nothing and never completes.</summary>
        public void Begin()
        {
            long thisRun = ++run;
            if (RepeatBehavior.IsForever)
                return;
            foreach (Timeline child in Children)
                child.Apply();
            Dispatcher.Schedule(Length(), delegate
            {
                if (thisRun == run)
                    RaiseCompleted();
            });
        }

        public void Stop()
        {
            run++;
        }

        internal override double Length()
        {
            if (Duration.HasTimeSpan)
                return base.Length();
            return Children.Count == 0 ? 0 : Children.Max(child => child.Length());
        }
    }

    public sealed class DoubleAnimation : Timeline
    {
        public double? From { get; set; }
        public double? To { get; set; }
        public double? By { get; set; }
        public IEasingFunction EasingFunction { get; set; }

        /// <summary>The end value: To, or From (else the current value) plus By.</summary>
        internal override void Apply()
        {
            double from = From ?? Value;
            Value = To ?? from + (By ?? 0);
        }
    }

    public class DoubleKeyFrame : DependencyObject
    {
        public double Value { get; set; }
        public KeyTime KeyTime { get; set; }
    }

    public sealed class DiscreteDoubleKeyFrame : DoubleKeyFrame
    {
    }

    public sealed class DoubleKeyFrameCollection : List<DoubleKeyFrame>
    {
    }

    public sealed class DoubleAnimationUsingKeyFrames : Timeline
    {
        public DoubleKeyFrameCollection KeyFrames { get; } = new DoubleKeyFrameCollection();
    }
}
