/*
 * Keeps a centered horizontal row of ButtonItem buttons and animates them as they are dragged in
 * or out, reordered, replaced, or flown on and off screen. ListItems holds the buttons in display
 * order, and each button's ItemIndex must equal its position there, because the offset helpers
 * look buttons up by that index. DoResize lays out the row and rebuilds DickCells, a table of slot
 * geometry keyed by button count that later animations read for their targets. Each move becomes
 * AnimateUnit offsets played through AnimationsHelper.MakeSbByList.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
namespace zalsafen
{
    public class BottomTaskbar : BaseCanvas
    {
        /// <summary>
        /// Buttons in left-to-right order. Every method that inserts, removes or reorders keeps
        /// list position and ItemIndex equal.
        /// </summary>
        public List<ButtonItem> ListItems { get; set; }
        /// <summary>
        /// Slot layouts keyed by button count, from 1 to BottomSet.MaxBtnsCount. Looking up any
        /// other count throws KeyNotFoundException.
        /// </summary>
        public Dictionary<int, List<ListItemCell>> DickCells { get; set; }

        /// <summary>
        /// The latest reorder storyboard, replaced by each ResortItems call.
        /// </summary>
        private Storyboard sbResort;
        public Storyboard BottomStoryboard
        {
            get
            {
                return sbResort;
            }
        }

        public BottomTaskbar()
        {
            ListItems = new List<ButtonItem>();
            DickCells = new Dictionary<int, List<ListItemCell>>();
            MouseLeftButtonUp += new MouseButtonEventHandler(BottomBar_MouseLeftButtonUp);
        }
        void BottomBar_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }
        public override void DoResize(double cx, double cy)
        {
            base.DoResize(cx, cy);
            // Cells are rebuilt only after the base has set the new Width, because GetListCell
            // reads this.Width.
            RefreshCells();
            double interval=PelrevoSettings.BottomSet.BtnInterval;

            int btnsCount = this.ListItems.Count;
            // Centers the row: n buttons plus n-1 gaps. With cx 800, four buttons 64 wide and an
            // interval of 16, left is (800-256-48)/2 = 248, giving buttons at 248, 328, 408 and
            // 488, with 248 pixels free on each side.
            double left = (cx - btnsCount * PelrevoSettings.ListItemWidth - interval * (btnsCount - 1)) / 2;
            // Uses the same top as the slot points built in GetListCell.
            double top = -28;
            for (int i = 0; i < btnsCount; i++)
            {
                UtilAPI.ResetMargin(this.ListItems[i]);
                this.ListItems[i].Margin = new Thickness(left, top, 0, 0);
                left += PelrevoSettings.ListItemWidth;
                left += interval;
            }
        }
        /// <summary>
        /// Builds the slot geometry for btnsCount buttons at the current Width, using the same
        /// centering as DoResize.
        /// </summary>
        protected List<ListItemCell> GetListCell(int btnsCount)
        {
            List<ListItemCell> List = new List<ListItemCell>();

            double cx = this.Width;

            double fInterval = PelrevoSettings.BottomSet.BtnInterval;

            double left = (cx - btnsCount * PelrevoSettings.ListItemWidth - fInterval * (btnsCount - 1)) / 2;
            // Each cell is one gap wider than a button and starts half a gap further left, so
            // neighbouring cells touch. In the DoResize example, the first cell starts at 240 and
            // is 80 wide.
            left -= fInterval / 2;
            double top = -28;
            double cellWidth = PelrevoSettings.ListItemWidth + fInterval;
            double cellHeight = PelrevoSettings.ListItemHeight;

            ListItemCell cell;
            for (int i = 0; i < btnsCount; i++)
            {
                cell = new ListItemCell(left, top, cellWidth, cellHeight);
                // PtItemTopLeft moves forward again by the half gap to where the button itself is
                // drawn, which is 248 in the example.
                cell.PtItemTopLeft = new Point(left + fInterval / 2, top);
                left += cellWidth;
                List.Add(cell);
                if (btnsCount == 5)
                {
                    UtilAPI.AddTestRC(this, cell.RectCell, Colors.Green);
                }
            }

            return List;
        }
        public void RefreshCells()
        {
            DickCells.Clear();
            // One layout per possible count lets an animation target a count the row is about to
            // have, such as Count+1 while a button is being dropped in.
            for (int i = 1; i <= PelrevoSettings.BottomSet.MaxBtnsCount; i++)
            {
                DickCells.Add(i, GetListCell(i));
            }
        }
        public void RemoveDragingItem(ButtonItem item)
        {
            UtilAPI.ResetMargin(item);
            // The rectangle is read relative to the main page before RemoveItem detaches the
            // button. The button is then re-added to LayoutRoot at that same spot.
            Rect rc=UtilAPI.GetRcToMainPage(item);
            item.ResetDraingPoint();
            // RemoveItem also renumbers the remaining buttons and animates them closing the gap.
            this.RemoveItem(item.ItemIndex);
            MainPage.MainWnd.LayoutRoot.Children.Add(item);
            item.Margin = new Thickness(rc.X, rc.Y, 0, 0);
        }
        /// <summary>
        /// 将一个新的Item插入到BottomTaskBar中
        /// 内部完成Zoder index调整、动画添加
        /// </summary>
        public void AddDraingItem(ButtonItem item)
        {
            item.ResetDraingPoint();
            item.InitInvertedShadow();
            item.ShowInvertedShadow();
            // Subtracting the bar's own margin turns the item's main-page offsets into offsets
            // within the bar, so the item stays where it was drawn after reparenting.
            double left = item.Margin.Left - this.Margin.Left;
            double top = item.Margin.Top - this.Margin.Top;

            Panel parent = item.Parent as Panel;
            if (parent != null)
                parent.Children.Remove(item);

            item.Margin = new Thickness(left, top, 0, 0);

            base.Children.Add(item);

            // A countOffset of 1 picks the slot from the layout for Count+1 buttons, which is the
            // row's size once this item is in.
            int nInsertIndex = this.GetCellIndex(item, 1);
            List<AnimateUnit> AUList = new List<AnimateUnit>();
            foreach (ButtonItem btn in ListItems)
            {
                AnimateUnit au = new AnimateUnit();
                au.yBy = 0;
                au.item = btn;
                // Buttons left of the insertion point keep their slot number but move to it in the
                // wider layout; the others shift one slot right. GetXByEx runs before ItemIndex
                // changes because it looks up ListItems by the old index.
                if (btn.ItemIndex < nInsertIndex)
                {
                    au.xBy = this.GetXByEx(btn.ItemIndex, btn.ItemIndex, ListItems.Count + 1);
                }
                else
                {
                    au.xBy = this.GetXByEx(btn.ItemIndex, btn.ItemIndex + 1, ListItems.Count + 1);
                    btn.ItemIndex += 1;
                }
                AUList.Add(au);
            }
            // The new item is not animated here; it only takes its index and list position.
            item.ItemIndex = nInsertIndex;
            this.ListItems.Insert(nInsertIndex, item);

            Storyboard sbFlyin = AnimationsHelper.MakeSbByList(AUList, 500, 0, AnimationsHelper.BackEaseItems);

            item.TextTitle.Foreground = new SolidColorBrush(PelrevoSettings.ClrBottomItemText);

            sbFlyin.Begin();
            Canvas.SetZIndex(item, 1000);
        }
        /// <summary>
        /// 获取当前按钮应该处于的Cell
        /// </summary>
        public ListItemCell GetCurCell(int index)
        {
            // Uses the layout for the current button count, so the list must not be empty.
            int btnCount = this.ListItems.Count;
            List<ListItemCell> List = this.DickCells[btnCount];
            return List[index];
        }
        public double GetXBy(int fromIndex, int toIndex)
        {
            // Returns the horizontal distance from where the button at fromIndex is drawn to slot
            // toIndex in the current layout. The result is a relative offset for an animation.
            Point ptTopLeft = UtilAPI.GetElmTopLeftToParent(this.ListItems[fromIndex]);
            ListItemCell cell = this.GetCurCell(toIndex);
            return cell.PtItemTopLeft.X - ptTopLeft.X;
        }
        public double GetYBy(int fromIndex, int toIndex)
        {
            Point ptTopLeft = UtilAPI.GetElmTopLeftToParent(this.ListItems[fromIndex]);
            ListItemCell cell = this.GetCurCell(toIndex);
            return cell.PtItemTopLeft.Y - ptTopLeft.Y;
        }
        /// <summary>
        /// Same as GetXBy, but measured against the layout for itemCount buttons.
        /// </summary>
        public double GetXByEx(int fromIndex, int toIndex, int itemCount)
        {
            Point ptTopLeft = UtilAPI.GetElmTopLeftToParent(this.ListItems[fromIndex]);
            List<ListItemCell> List = this.DickCells[itemCount];
            return List[toIndex].PtItemTopLeft.X - ptTopLeft.X;
        }
        public bool UpdateItem(ButtonItem newItem)
        {
            for (int i = 0; i < ListItems.Count; i++)
            {
                ButtonItem one = ListItems[i];
                // Buttons are matched by application path, ignoring case under the current
                // culture. Only the first match is replaced, and false is returned when nothing
                // matches.
                if (string.Compare(one.BindAppInfo.appPath, newItem.BindAppInfo.appPath,System.StringComparison.CurrentCultureIgnoreCase)==0)
                {
                    newItem.ItemIndex = one.ItemIndex;
                    // The replacement starts centered and below the bar, and RestoreItem then
                    // animates it up into the old button's slot.
                    newItem.Margin = new Thickness(this.Width / 2, this.Height * 2, 0, 0);
                    newItem.InitInvertedShadow();
                    newItem.ShowInvertedShadow();
                    MainPage.MainWnd.InitItemEvent(newItem);
                    this.ListItems.Remove(one);
                    base.Children.Remove(one);
                    base.Children.Add(newItem);
                    this.ListItems.Insert(newItem.ItemIndex, newItem);
                    this.RestoreItem(newItem.ItemIndex, 300);
                    return true;
                }
            }
            return false;
        }
        public void RemoveItem(int itemIndex)
        {
            List<AnimateUnit> AUList = new List<AnimateUnit>();
            base.Children.Remove(this.ListItems[itemIndex]);
            this.ListItems.RemoveAt(itemIndex);
            // ItemIndex is renumbered before offsets are computed, because GetXBy finds buttons by
            // ItemIndex and uses the layout for the new, smaller count.
            for (int i = 0; i < this.ListItems.Count; i++)
            {
                this.ListItems[i].ItemIndex = i;
            }
            foreach (ButtonItem btn in this.ListItems)
            {
                AnimateUnit au = new AnimateUnit();
                au.yBy = 0;
                au.item = btn;
                au.xBy = this.GetXBy(btn.ItemIndex, btn.ItemIndex);
                AUList.Add(au);
            }
            Storyboard sbFlyin = AnimationsHelper.MakeSbByList(AUList, 500, 0, AnimationsHelper.BackEaseItems);
            sbFlyin.Begin();
        }
        /// <summary>
        /// 获取中心在pt点的Cell下标
        /// </summary>
        public int GetCellIndex(ButtonItem item, int countOffset = 0)
        {
            Point pt = UtilAPI.GetElmCenter(item);
            return this.GetCellIndex(pt, countOffset);
        }
        public int GetCellIndex(Point pt, int countOffset = 0)
        {
            // countOffset selects a layout for a count other than the current one, as
            // AddDraingItem does before the item is in ListItems.
            int btnCount = this.ListItems.Count + countOffset;
            List<ListItemCell> List = this.DickCells[btnCount];
            double width = List[0].CellWidth;
            int nCount = List.Count;
            double left = List[0].PtTopLeft.X + width / 2;
            double right = List[nCount - 1].PtTopLeft.X + width / 2;
            // The point is clamped between the centres of the first and last cells and to the
            // range 0 to Height, so a point beyond either end of the row is tested against the end
            // cell. If no cell contains it, 0 is returned.
            if (pt.X < left)
                pt.X = left;
            if (pt.X > right)
                pt.X = right;
            if (pt.Y < 0)
                pt.Y = 0;
            if (pt.Y > this.Height)
                pt.Y = this.Height;
            ListItemCell oneCell = null;
            for (int i = 0; i < nCount; i++)
            {
                oneCell = List[i];
                if (oneCell.RectCell.Contains(pt))
                {
                    return i;
                }
            }
            return 0;
        }
        /// <summary>
        /// The dragged button itself is not animated. An out-of-range toIndex becomes the last
        /// slot.
        /// </summary>
        public void ResortItems(int dragingIndex, int toIndex)
        {
            if (dragingIndex == toIndex)
                return;

            int btnCount = this.ListItems.Count;
            if (toIndex >= btnCount || toIndex < 0)
                toIndex = btnCount - 1;

            ButtonItem dragingItem = this.ListItems[dragingIndex];

            List<AnimateUnit> AUList = new List<AnimateUnit>();

            // Example with five buttons, dragging 1 to 3: buttons 2 and 3 become 1 and 2 and slide
            // left one slot, and the dragged button becomes 3.
            if (dragingIndex < toIndex)
            {// to right
                for (int i = dragingIndex + 1; i <= toIndex; i++)
                {
                    this.ListItems[i].ItemIndex -= 1;
                    AnimateUnit au = new AnimateUnit();
                    au.item = this.ListItems[i];
                    au.xBy = this.GetXBy(i, i - 1);
                    au.yBy = 0;
                    AUList.Add(au);
                }
                dragingItem.ItemIndex = toIndex;
            }
            else if (dragingIndex > toIndex)
            {// to left
                for (int i = toIndex; i < dragingIndex; i++)
                {
                    this.ListItems[i].ItemIndex += 1;
                    AnimateUnit au = new AnimateUnit();
                    au.item = this.ListItems[i];
                    au.xBy = this.GetXBy(i, i + 1);
                    au.yBy = 0;
                    AUList.Add(au);

                }
                dragingItem.ItemIndex = toIndex;
            }

            // The list is reordered only after the offsets are computed, because GetXBy reads
            // buttons at their old positions.
            this.ListItems.RemoveAt(dragingIndex);
            this.ListItems.Insert(toIndex, dragingItem);

            sbResort = AnimationsHelper.MakeSbByList(AUList, 500, 0, AnimationsHelper.BackEaseItems);
            sbResort.Begin();
        }

        public override bool IsFull()
        {
            return (this.ListItems.Count == PelrevoSettings.BottomSet.MaxBtnsCount);
        }
        public override void RestoreItem(int itemIndex, double dru = 300)
        {
            List<AnimateUnit> AUList = new List<AnimateUnit>();
            AnimateUnit au = new AnimateUnit();
            au.item = ListItems[itemIndex];
            au.xBy = this.GetXBy(itemIndex, itemIndex);
            au.yBy = this.GetYBy(itemIndex, itemIndex);
            AUList.Add(au);
            Storyboard sbFlyin = AnimationsHelper.MakeSbByList(AUList, dru, 0, AnimationsHelper.BackEaseItems);
            sbFlyin.Begin();
        }
        public void DoFly(double druMilliSecs = 1000, double beginTime = 0)
        {
            List<AnimateUnit> AUList = new List<AnimateUnit>();
            foreach (ButtonItem one in this.ListItems)
            {
                // Each button is first pushed down by raising Canvas.Top by half the main window
                // width plus 100, then animated up by the same amount, so it rises back to where
                // it was.
                double offset_TO_Size = MainPage.MainWnd.Width / 2 + 100;
                AnimateUnit au = new AnimateUnit();
                au.item = one;
                double nTop = (double)(one.GetValue(Canvas.TopProperty)) + offset_TO_Size;
                one.SetValue(Canvas.TopProperty, nTop);
                au.xBy = 0;
                au.yBy = -offset_TO_Size;
                AUList.Add(au);
            }
            BackEase eas = new BackEase();
            eas.Amplitude = 0.3;
            eas.EasingMode = EasingMode.EaseInOut;
            Storyboard sbFlyin = AnimationsHelper.MakeSbByList(AUList, druMilliSecs, beginTime, eas);
            sbFlyin.Begin();
        }
        public void FlyIn(double druMilliSecs = 1000, double beginTime = 0)
        {
            List<AnimateUnit> AUList = new List<AnimateUnit>();
            ListItemCell cell = null;
            ButtonItem item = null;
            Rect rc;
            for (int i = 0; i < this.ListItems.Count; i++)
            {
                item = this.ListItems[i];
                AnimateUnit au = new AnimateUnit();
                au.item = item;
                rc = UtilAPI.GetRcToParent(item);
                // Targets come from the current layout, measured against each item's rectangle in
                // its parent, so buttons fly from wherever they are into their slots.
                cell = this.GetCurCell(i);
                au.xBy = cell.PtItemTopLeft.X - rc.X;
                au.yBy = cell.PtItemTopLeft.Y - rc.Y;
                AUList.Add(au);
            }
            BackEase eas = new BackEase();
            eas.Amplitude = 0.3;
            eas.EasingMode = EasingMode.EaseInOut;
            Storyboard sbFlyin = AnimationsHelper.MakeSbByList(AUList, druMilliSecs, beginTime, eas);
            sbFlyin.Begin();
            // The page state returns to Idle when the fly-in finishes.
            sbFlyin.Completed += new EventHandler(sbFlyIn_Completed);
        }
        void sbFlyIn_Completed(object sender, EventArgs e)
        {
            MainPage.State = MainState.Idle;
        }
        public void FlyOut(double druMilliSecs = 1000, double beginTime = 0)
        {
            List<AnimateUnit> AUList = new List<AnimateUnit>();
            foreach (ButtonItem one in this.ListItems)
            {
                // Every button moves 600 pixels down and is not brought back here.
                double top_y = 600;
                AnimateUnit au = new AnimateUnit();
                au.item = one;
                au.xBy = 0;
                au.yBy = top_y;
                AUList.Add(au);
            }

            BackEase eas = new BackEase();
            eas.Amplitude = 0.15;
            eas.EasingMode = EasingMode.EaseInOut;
            Storyboard sbFlyin = AnimationsHelper.MakeSbByList(AUList, druMilliSecs, beginTime, eas);
            sbFlyin.Begin();
        }
    }
}
