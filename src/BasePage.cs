/*
 * Base for canvas pages: stores a page index and declares empty virtual animation hooks that
 * subclasses override, each taking a duration in milliseconds and a begin time.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace zalsafen
{
    public class BasePage : BaseCanvas
    {
        public BasePage()
        {
        }

        #region 成员变量
        public int PageIndex { get; set; }
        #endregion

        #region 成员方法
        public virtual void DoFly(double druMilliSecs = 1000, double beginTime = 0) { }
        public virtual void FlyOut(double druMilliSecs = 1000, double beginTime = 0) { }
        public virtual void FlyIn(double druMilliSecs = 1000, double beginTime = 0) { }
        #endregion
    }
}
