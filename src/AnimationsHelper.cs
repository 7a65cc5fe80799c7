/*
 * Builds Storyboards that move, resize or fade one FrameworkElement on a Canvas, or move several
 * elements at once from a list of offsets, and runs one shared looping "shake" storyboard over
 * ButtonItems. Apart from MoveElementTo, which starts its own storyboard, each builder returns a
 * storyboard that has not been started, and the caller must Begin it. The shake state lives in
 * static properties. Init creates SbShakeItems and BackEaseItems. StartShakeItems fills the
 * storyboard with each item's ShakeAnimation and records the items in ShakingItems, and
 * StopShakeItems undoes this through that same list. Init therefore has to run before
 * StartShakeItems.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;

namespace zalsafen
{
    /// <summary>
    /// All members are static, so there is one shake state for the whole program.
    /// </summary>
    public class AnimationsHelper
    {
        /// <summary>
        /// Single looping storyboard whose children are the ShakeAnimation of each shaking item;
        /// StartShakeItems treats a non-empty child list as "already shaking".
        /// </summary>
        public static Storyboard SbShakeItems { get; set; }
        /// <summary>
        /// Set true at the start of StartShakeItems, and false at the very start of StopShakeItems
        /// even when that method returns early.
        /// </summary>
        public static bool IsShakingItems { get; set; }
        /// <summary>
        /// One BackEase instance that Init builds with amplitude 0.5 and EaseInOut, exposed as a
        /// static property.
        /// </summary>
        public static BackEase BackEaseItems { get; set; }
        /// <summary>
        /// Items put into shake mode by the last StartShakeItems call; StopShakeItems calls
        /// StopShakeMode on exactly these and then sets the list to null.
        /// </summary>
        public static List<ButtonItem> ShakingItems { get; set; }

        // Methods  

        public static void Init()
        {
            SbShakeItems = new Storyboard();
            // ShakeSpeed is read only here, so a later change to the setting has no effect until
            // Init runs again; AutoReverse with Forever makes each shake swing back and repeat
            // until Stop is called.
            SbShakeItems.Duration = TimeSpan.FromMilliseconds(PelrevoSettings.MainListSet.ShakeSpeed);
            SbShakeItems.AutoReverse = true;
            SbShakeItems.RepeatBehavior = RepeatBehavior.Forever;

            BackEaseItems = new BackEase();
            BackEaseItems.Amplitude = 0.5;
            BackEaseItems.EasingMode = EasingMode.EaseInOut;
        }

        /// <summary> 
        /// 生成一个Storyboard对象，该对象用于改变指定的UIElement对象的大小。
        /// </summary> 
        public static Storyboard AnimateWH(FrameworkElement elm, double wTo, double hTo, double interval)
        {
            // Only To is set, so width and height animate from their current values to wTo and hTo
            // over interval milliseconds; both animations and the storyboard share one Duration.
            Duration druation = new Duration(TimeSpan.FromMilliseconds(interval));
            DoubleAnimation frameW1 = new DoubleAnimation() { Duration = druation };
            DoubleAnimation frameH1 = new DoubleAnimation() { Duration = druation };

            Storyboard stroyboard = new Storyboard() { Duration = druation };
            stroyboard.Children.Add(frameW1);
            stroyboard.Children.Add(frameH1);

            Storyboard.SetTarget(frameW1, elm);
            Storyboard.SetTarget(frameH1, elm);

            Storyboard.SetTargetProperty(frameW1, new PropertyPath("Canvas.Width")); //必须是系统的依赖属性
            Storyboard.SetTargetProperty(frameH1, new PropertyPath("Canvas.Height"));

            frameW1.To = wTo;
            frameH1.To = hTo;
            return stroyboard;
        }

        public static Storyboard AlphaElement(FrameworkElement elm, double from, double to, double interval = 300, BackEase backEase = null)
        {
            Duration druation = new Duration(TimeSpan.FromMilliseconds(interval));
            
            DoubleAnimation frameW1 = new DoubleAnimation()
                                          {
                                              Duration = druation,
                                          };

            Storyboard stroyboard = new Storyboard() { Duration = druation };
            stroyboard.Children.Add(frameW1);

            Storyboard.SetTarget(frameW1, elm);

            Storyboard.SetTargetProperty(frameW1, new PropertyPath("Canvas.Opacity")); //必须是系统的依赖属性

            frameW1.EasingFunction = backEase;
            // From is fixed, so the opacity jumps to from before it moves to to; a null backEase
            // leaves the animation linear.
            frameW1.From = from;
            frameW1.To = to;

            return stroyboard;
        }

        public static Storyboard RestroreFlyElement(FrameworkElement elm, double interval = 500, BackEase backEase = null)
        {
            // rc comes from UtilAPI.GetRcToParent, and each By below is the gap between the margin
            // and rc; for example, Margin.Left 10 and rc.X 60 give By -50 on Canvas.Left.
            var rc = UtilAPI.GetRcToParent(elm);

            Duration druation = new Duration(TimeSpan.FromMilliseconds(interval));
            DoubleAnimation frameW1 = new DoubleAnimation() { Duration = druation };
            DoubleAnimation frameH1 = new DoubleAnimation() { Duration = druation };

            Storyboard stroyboard = new Storyboard() { Duration = druation };
            stroyboard.Children.Add(frameW1);
            stroyboard.Children.Add(frameH1);

            Storyboard.SetTarget(frameW1, elm);
            Storyboard.SetTarget(frameH1, elm);

            Storyboard.SetTargetProperty(frameW1, new PropertyPath("(Canvas.Left)")); //必须是系统的依赖属性
            Storyboard.SetTargetProperty(frameH1, new PropertyPath("(Canvas.Top)"));

            frameW1.EasingFunction = backEase;
            frameW1.By = elm.Margin.Left - rc.X;

            frameH1.EasingFunction = backEase;
            frameH1.By = elm.Margin.Top - rc.Y;

            return stroyboard;
        }

        public static Storyboard FlyOutElement(FrameworkElement elm, double xBy, double yBy, double interval = 500, IEasingFunction backEase = null)
        {
            // ResetMargin runs before the animations are built; xBy and yBy are then relative
            // offsets added to the current Canvas.Left and Canvas.Top.
            UtilAPI.ResetMargin(elm);

            Duration druation = new Duration(TimeSpan.FromMilliseconds(interval));
            DoubleAnimation frameW1 = new DoubleAnimation() { Duration = druation };
            DoubleAnimation frameH1 = new DoubleAnimation() { Duration = druation };

            Storyboard stroyboard = new Storyboard() { Duration = druation };
            stroyboard.Children.Add(frameW1);
            stroyboard.Children.Add(frameH1);

            Storyboard.SetTarget(frameW1, elm);
            Storyboard.SetTarget(frameH1, elm);

            Storyboard.SetTargetProperty(frameW1, new PropertyPath("(Canvas.Left)")); //必须是系统的依赖属性
            Storyboard.SetTargetProperty(frameH1, new PropertyPath("(Canvas.Top)"));

            frameW1.EasingFunction = backEase;
            frameW1.By = xBy;

            frameH1.EasingFunction = backEase;
            frameH1.By = yBy;

            return stroyboard;
        }

        /// <summary>
        /// Moves along Canvas.Left only, by a relative amount; MoveElementYBy below does the same
        /// for Canvas.Top.
        /// </summary>
        public static Storyboard MoveElementXBy(FrameworkElement elm, double by, double interval = 300, IEasingFunction backEase = null)
        {
            Duration druation = new Duration(TimeSpan.FromMilliseconds(interval));
            DoubleAnimation frameW1 = new DoubleAnimation() { Duration = druation };

            Storyboard stroyboard = new Storyboard() { Duration = druation };
            stroyboard.Children.Add(frameW1);

            Storyboard.SetTarget(frameW1, elm);

            Storyboard.SetTargetProperty(frameW1, new PropertyPath("(Canvas.Left)")); //必须是系统的依赖属性

            frameW1.EasingFunction = backEase;
            frameW1.By = by;

            return stroyboard;
        }
        public static Storyboard MoveElementYBy(FrameworkElement elm, double by, double interval = 300, IEasingFunction backEase = null)
        {
            Duration druation = new Duration(TimeSpan.FromMilliseconds(interval));
            DoubleAnimation frameH1 = new DoubleAnimation() { Duration = druation };

            Storyboard stroyboard = new Storyboard() { Duration = druation };
            stroyboard.Children.Add(frameH1);

            Storyboard.SetTarget(frameH1, elm);

            Storyboard.SetTargetProperty(frameH1, new PropertyPath("(Canvas.Top)"));

            frameH1.EasingFunction = backEase;
            frameH1.By = by;

            return stroyboard;
        }


        //move to user defined point
        public static Storyboard MoveElementTo(FrameworkElement elm, Point newPoint, double interval = 500)
        {
            Duration druation = new Duration(TimeSpan.FromMilliseconds(interval));

            DoubleAnimation frameW1 = new DoubleAnimation() { Duration = druation };
            DoubleAnimation frameH1 = new DoubleAnimation() { Duration = druation };

            Storyboard stroyboard = new Storyboard() { Duration = druation };
            stroyboard.Children.Add(frameW1);
            stroyboard.Children.Add(frameH1);

            Storyboard.SetTarget(frameW1, elm);
            Storyboard.SetTarget(frameH1, elm);

            Storyboard.SetTargetProperty(frameW1, new PropertyPath("(Canvas.Left)")); //必须是系统的依赖属性
            Storyboard.SetTargetProperty(frameH1, new PropertyPath("(Canvas.Top)"));

            // Each call creates a fresh BackEase with the same settings as Init's, and both axes
            // share it, so X and Y overshoot together.
            BackEase backEase = new BackEase();
            backEase.Amplitude = 0.5;
            backEase.EasingMode = EasingMode.EaseInOut;
            frameW1.EasingFunction = frameH1.EasingFunction = backEase;

            var l = (double)elm.GetValue(Canvas.LeftProperty);
            var t = (double)elm.GetValue(Canvas.TopProperty);

            // By is chosen so that the margin plus the Canvas position ends at newPoint: with
            // newPoint.X 200, Margin.Left 10 and Canvas.Left 50, By is 140, so Canvas.Left ends at
            // 190 and 10 + 190 = 200.
            var by_w = (newPoint.X - (elm.Margin.Left + l));
            var by_h = (newPoint.Y - (elm.Margin.Top + t));

            frameW1.By = by_w;
            frameH1.By = by_h;

            // Unlike the other builders, this one starts the storyboard before returning it;
            // calling Begin on the result again restarts the move.
            stroyboard.Begin();
            return stroyboard;
        }

        public static Storyboard MakeSbByList(List<AnimateUnit> listUnits, double druMillisecs = 500, double beginTime = 0, IEasingFunction easeFunc = null)
        {
            Storyboard sb = new Storyboard();
            var dru = new Duration(TimeSpan.FromMilliseconds(druMillisecs));
            sb.Duration = dru;
            // Children start at beginTime and last druMillisecs - beginTime, so every child ends
            // when the storyboard does; with 500 and 100, each move runs from 100 ms to 500 ms.
            var drTmSecs = new Duration(TimeSpan.FromMilliseconds(druMillisecs - beginTime));
            foreach (var unit in listUnits)
            {
                // A zero offset adds no animation, so a unit whose xBy and yBy are both 0
                // contributes nothing, and an empty list yields an empty storyboard.
                if (unit.xBy != 0)
                {
                    var animX = new DoubleAnimation();
                    animX.Duration = drTmSecs;
                    animX.By = unit.xBy;
                    animX.EasingFunction = easeFunc;
                    animX.BeginTime = TimeSpan.FromMilliseconds(beginTime);

                    Storyboard.SetTarget(animX, unit.item);
                    Storyboard.SetTargetProperty(animX, new PropertyPath("(Canvas.Left)")); //必须是系统的依赖属性
                    sb.Children.Add(animX);
                }
                if (unit.yBy != 0)
                {
                    var animY = new DoubleAnimation();
                    animY.Duration = drTmSecs;
                    animY.By = unit.yBy;
                    animY.EasingFunction = easeFunc;
                    animY.BeginTime = TimeSpan.FromMilliseconds(beginTime);

                    Storyboard.SetTarget(animY, unit.item);
                    Storyboard.SetTargetProperty(animY, new PropertyPath("(Canvas.Top)")); //必须是系统的依赖属性
                    sb.Children.Add(animY);
                }
            }
            return sb;
        }

        public static void StartShakeItems(List<ButtonItem> listItems = null)
        {
            // Existing children mean a shake is running, so a second call does nothing; this check
            // needs Init to have created SbShakeItems. An empty listItems adds no children, so
            // this guard will not block the next call.
            if(SbShakeItems.Children.Count > 0)
            {
                return;
            }
            IsShakingItems = true;
            // Each call starts a new list that records every item put into shake mode, so
            // StopShakeItems can turn off the same items.
            ShakingItems = new List<ButtonItem>();
            if (listItems != null)
            {
                foreach (ButtonItem item in listItems)
                {
                    SbShakeItems.Children.Add(item.ShakeAnimation);
                    item.StartShakeMode();
                    ShakingItems.Add(item);
                }
            }
            else
            {
                // With no list given, every item on every page in PageContainer, plus every item
                // in the bottom bar, is made to shake.
                foreach (BasePage basePage in MainPage.UiPageManager.PageContainer.Children)
                {
                    var itemsPage = basePage as ItemsPage;
                    foreach (ButtonItem item in itemsPage.ListItems)
                    {
                        SbShakeItems.Children.Add(item.ShakeAnimation);
                        item.StartShakeMode();
                        ShakingItems.Add(item);
                    }
                }
                foreach (ButtonItem item in MainPage.UiBottomBar.ListItems)
                {
                    SbShakeItems.Children.Add(item.ShakeAnimation);
                    item.StartShakeMode();
                    ShakingItems.Add(item);
                }
            }
            // An empty page is appended while items shake, and the counter and pages are synced
            // after it is added; StopShakeItems removes it again through AutoDeleteEmptyPage.
            MainPage.UiPageManager.AddEmptyPageToTail();
            SbShakeItems.Begin();
            MainPage.MainWnd.SyncCounterAndPages();
        }

        public static void StopShakeItems()
        {
            IsShakingItems = false;
            // IsShakingItems is already false at this point, so even a Stop with no earlier Start
            // leaves the flag cleared.
            if (ShakingItems == null || SbShakeItems == null)
            {
                return;
            }
            foreach (ButtonItem item in ShakingItems)
            {
                item.StopShakeMode();

            }
            // Stopping and then clearing Children is what lets the next StartShakeItems get past
            // its guard.
            SbShakeItems.Stop();
            SbShakeItems.Children.Clear();
            ShakingItems.Clear(); //一定要在这里清空
            // Setting the list to null also makes a repeated StopShakeItems return early at the
            // null check.
            ShakingItems = null;//一定要这样释放
            // Removes the page that StartShakeItems added, syncs the counter again, then saves
            // with the flag set to true.
            MainPage.UiPageManager.AutoDeleteEmptyPage();
            MainPage.MainWnd.SyncCounterAndPages();
            MainPage.SaveData(true);
        }

    }
}
