using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace zalsafen
{
    /// <summary>
    /// Offsets to move one button by during a rearrange animation.
    /// </summary>
    public class AnimateUnit
    {
        public ButtonItem item;
        public double xBy;
        public double yBy;
    }
    public class AnimateArea
    {
        public System.Windows.Rect areaMain;
        public System.Windows.Rect areaPage;
        public System.Windows.Rect areaCrossPre;
        public System.Windows.Rect areaCrossNext;
        public System.Windows.Rect areaBottom;
    }
}
