/*
 * Holds the state of a drag-and-drop resort animation: the panel and storyboard in use, the units
 * to move, the dragged item, its drop index, the resort type, and flags for being mid-animation or
 * ready to cross to a neighbouring page. IsEqual compares two such states by resort type, dragged
 * item and, where it matters, drop index.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace zalsafen
{
    /// <summary>
    /// Pairs a ButtonItem with the two offsets xBy and yBy.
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
    public class AnimateArg
    {
        public bool isInAnimating;
        public Panel panelIn;
        public Storyboard sb;
        public List<AnimateUnit> listUnits;
        public ButtonItem itemDraging;
        public int dropItemIndex;

        public ResortType resortType;
        public bool isReadyCrossLeft;
        public bool isReadyCrossRight;

        public AnimateArg()
        {
            resortType = ResortType.Unknown;
            isInAnimating = false;
            isReadyCrossLeft = false;
            isReadyCrossRight = false;
        }
        /// <summary>
        /// Returns true only when argOld is non-null, has the same resortType and the same dragged
        /// item, and, for InPage and InBottomBar, the same dropItemIndex. Any type not listed in
        /// the switch, such as Unknown, gives false.
        /// </summary>
        public bool IsEqual(AnimateArg argOld)
        {
            bool isEq = false;
            if (argOld != null)
            {
                // Casting to object forces a reference comparison, so an overloaded == on
                // ButtonItem plays no part.
                if (argOld.resortType == resortType && (object)argOld.itemDraging == (object)itemDraging)
                {
                    switch (resortType)
                    {
                        case ResortType.InPage:
                        case ResortType.InBottomBar:
                            if (dropItemIndex == argOld.dropItemIndex)
                                isEq = true;
                            break;
                        case ResortType.CrossPageToNext:
                        case ResortType.CrossPageToPre:
                        case ResortType.PageToBottomBar:
                        case ResortType.BottomBarToPage:
                            isEq = true;
                            break;
                    }

                }
            }
            return isEq;
        }
    }
}
