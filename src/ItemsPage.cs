/*
 * Arranges ButtonItem tiles on a page in a centred grid of rows and columns and animates them
 * whenever the set or order of items changes. GetOverflowItems sizes the grid for a page size,
 * sets the shared padding and hands back the items that no longer fit. DoResize then calls
 * RefreshCells to build one ListItemCell per grid slot and RepostionItems to place each item by
 * its Margin. Removing, resorting, adding and dragging items keep each item's ItemIndex equal to
 * its position in ListItems. They animate each affected item by the offset from where it is drawn
 * now to the item top-left point of its target cell, so ListItems and ListCells must stay aligned
 * by index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace zalsafen
{
    /// <summary>
    /// A page of tiles kept in row-major order: the item at ListItems[k] belongs in ListCells[k].
    /// </summary>
    public class ItemsPage : BasePage
    {
        /// <summary>
        /// The padding is static, so every ItemsPage shares it. Any page's GetOverflowItems
        /// rewrites it, and RefreshCells, RepostionItems and GetCellIndex on all pages read
        /// whatever was set last.
        /// </summary>
        static double padTop;
        static double padBottom;
        static double padLeft;
        static double padRight;

        //优化排序动画
        Storyboard sbResort;
        /// <summary>
        /// RowCount and ColCount are set by GetOverflowItems; cell layout, IsFull, GetRow and
        /// GetCol all depend on them.
        /// </summary>
        public int RowCount { get; set; }
        public int ColCount { get; set; }
        public Storyboard PageStoryboard { get { return sbResort; } }
        public List<ButtonItem> ListItems { get; set; }
        public List<ListItemCell> ListCells { get; set; }
        public ItemsPage()
        {
            this.ListItems = new List<ButtonItem>();
            this.ListCells = new List<ListItemCell>();
            sbResort = null;
            this.MouseLeftButtonUp += new MouseButtonEventHandler(PageItems_MouseLeftButtonUp);
        }

        void PageItems_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
        }

        public bool IsEmpty()
        {
            return ListItems.Count == 0;
        }

        /// <summary>
        /// 计算剩余item放入哪一页
        /// 算出来的行列数对Page的能放置的个数之和肯定会大于等于指定页的RowCount*ColCount
        /// </summary>
        /// <returns></returns>
        public List<ButtonItem> GetOverflowItems(double cxNew, double cyNew)
        {
            // The padding starts from the configured minimums and is then widened below so the
            // grid is centred.
            padLeft = PelrevoSettings.PadLeftPage;
            padRight = PelrevoSettings.PadRightPage;
            padTop = PelrevoSettings.PadTopPage;
            padBottom = PelrevoSettings.PadBottomPage;

            double yItemSpace = PelrevoSettings.PerfectColumnPich;
            double yLineSpace = PelrevoSettings.PerfectRowPich;

            double cxRealUse = cxNew - padLeft - padRight; 
            double cyRealUse = cyNew - padTop - padBottom;

            // Fits n items and n-1 gaps into the usable width. Example: usable 1000, gap 20, item
            // 100 gives (1000+20)/(20+100) = 8.5, truncated to 8 columns.
            int colCount = (int)((cxRealUse + yItemSpace) / (yItemSpace + PelrevoSettings.ListItemWidth));
            ColCount = colCount;

            int rowCount = (int)((cyRealUse + yLineSpace) / (yLineSpace + PelrevoSettings.ListItemHeight));
            RowCount = rowCount;

            //居中对齐
            padTop = (cyNew - (rowCount * PelrevoSettings.ListItemHeight + yLineSpace * (rowCount - 1))) / 2;
            padBottom = padTop;

            // Horizontal padding is the leftover width split evenly. Example: page width 1100 with
            // 8 columns of 100 and 7 gaps of 20 (940 used) gives padLeft = padRight = 80.
            padLeft = (cxNew - (colCount * PelrevoSettings.ListItemWidth + yItemSpace * (colCount - 1))) / 2;
            padRight = padLeft;

            int rectItemsInPage = colCount * rowCount;
            int itemCount = this.ListItems.Count; 
            // Overflow happens only when the page holds more items than the grid has slots; a page
            // exactly at capacity returns null.
            if (rectItemsInPage < itemCount)
            {
                List<ButtonItem> listRemoveItems = new List<ButtonItem>();
                // Walks from the end so RemoveAt never shifts an index still to be visited. The
                // returned list is therefore last-first: with 8 slots and 11 items it holds items
                // 10, 9, 8.
                for (int i = itemCount - 1; i >= rectItemsInPage; i--)
                {
                    this.Children.Remove(this.ListItems[i]);
                    listRemoveItems.Add(ListItems[i]); 
                    this.ListItems.RemoveAt(i);
                }

                return listRemoveItems;
            }

            // The caller gets null rather than an empty list when nothing overflows.
            return null; 
        }

        public void RefreshCells()
        {
            double cxThis = this.Width;
            double cyThis = this.Height;

            // The cells are rebuilt from scratch, so any earlier ListItemCell references become
            // stale.
            this.ListCells.Clear(); 

            double cxUse = this.Width - padLeft - padRight; //水平方向用于放置item的空间
            double cyUse = this.Height - padTop - padBottom;
            double yBegin = padTop;
            double xBegin = padLeft;

            // A single row or column has no gap to share out: its spacing is what is left, 0.
            double yLineSpace = (cyUse - this.RowCount * PelrevoSettings.ListItemHeight) / Math.Max(1, this.RowCount - 1);
            // With the centred padding from GetOverflowItems, this gives back the configured gap.
            // Example: (940 - 8*100) / 7 = 20.
            double xItemSpace = (cxUse - this.ColCount * PelrevoSettings.ListItemWidth) / Math.Max(1, this.ColCount - 1);

            double cyCell = 0;
            double cxCell = 0;
            double xItemTopLeft = 0;
            double yItemTopLeft = 0; 

            for (int row = 0; row < this.RowCount; row++)
            {
                if (row == 0 || row == this.RowCount - 1)
                {
                    // The cells tile the usable area with no gaps. Edge rows get only half a gap,
                    // interior rows a full gap, so the heights add up to cyUse. A single row is
                    // both first and last, so it gets the half-gap height.
                    cyCell = PelrevoSettings.ListItemHeight + yLineSpace / 2; //第一、二行，和最后一、二行高度不一样
                }
                else
                {
                    cyCell = PelrevoSettings.ListItemHeight + yLineSpace;
                }

                if (row == 0)
                {
                    yItemTopLeft = yBegin;
                }
                else
                {
                    // Below the first row, an item sits half a gap under its cell's top edge,
                    // which centres the gap between neighbouring items on the cell boundary.
                    yItemTopLeft = yBegin + yLineSpace / 2;
                }

                for (int col = 0; col < this.ColCount; col++)
                {
                    Rect rectCell = new Rect();
                    rectCell.X = xBegin;
                    rectCell.Y = yBegin;


                    if (col == 0 || col == (this.ColCount - 1))
                    {
                        // Example with item width 100 and gap 20: the first cell starts at x 80
                        // and is 110 wide, the next starts at 190 and is 120 wide with its item at
                        // 200, and the last cell is again 110 wide.
                        cxCell = PelrevoSettings.ListItemWidth + xItemSpace / 2;
                    }
                    else
                    {
                        cxCell = PelrevoSettings.ListItemWidth + xItemSpace;
                    }
                    rectCell.Width = cxCell;
                    rectCell.Height = cyCell;

                    ListItemCell lic = new ListItemCell(rectCell);
                    if (col == 0)
                    {
                        xItemTopLeft = xBegin;
                    }
                    else
                    {
                        xItemTopLeft = xBegin + xItemSpace / 2;
                    }
                    lic.PtItemTopLeft = new Point(xItemTopLeft, yItemTopLeft); 
                    this.ListCells.Add(lic);

                    UtilAPI.AddTestRC(this, rectCell, Colors.Red); 
                    // The next cell starts where this one ends, so within a row the cells share
                    // edges.
                    xBegin += rectCell.Width;
                }

                yBegin += cyCell;
                // Every row starts again at the left padding; yBegin has already moved down by
                // this row's height.
                xBegin = padLeft; 
            }
        }

        public void RepostionItems(double cx, double cy)
        {
            // The page size is stored here. DoResize runs RefreshCells before this, so the cells
            // use whatever Width and Height the page had at that point.
            this.Width = cx;
            this.Height = cy;

            int k = 0;
            int kk = this.ListItems.Count;

            double cxUse = this.Width - padLeft - padRight; //水平方向用于放置item的空间
            double cyUse = this.Height - padTop - padBottom;
            double y = padTop;
            double x = padLeft;

            // Uses the same spacing formula as RefreshCells, so each Margin lands on the matching
            // cell's PtItemTopLeft: 80, 200, 320 and so on in the example above.
            double cyRowSpace = (cyUse - this.RowCount * PelrevoSettings.ListItemHeight) / Math.Max(1, this.RowCount - 1);
            double cxColSpace = (cxUse - this.ColCount * PelrevoSettings.ListItemWidth) / Math.Max(1, this.ColCount - 1);

            for (int row = 0; row < this.RowCount; row++)
            {
                for (int col = 0; col < this.ColCount; col++)
                {
                    // Stops once every item is placed. The outer loop keeps running, but each
                    // later row breaks at once. Items beyond RowCount*ColCount are never placed.
                    if (k >= kk)
                        break;
                    UtilAPI.ResetMargin(this.ListItems[k]);
                    this.ListItems[k].Margin = new Thickness(x, y, 0, 0);
                    // ItemIndex is renumbered to match list order, which GetRow, GetCol and
                    // RestoreItems rely on.
                    this.ListItems[k].ItemIndex = k;

                    x += cxColSpace;
                    x += PelrevoSettings.ListItemWidth;
                    k++;
                }

                y += cyRowSpace;
                y += PelrevoSettings.ListItemHeight;
                x = padLeft; 
            }
        }

        public int GetRow(ButtonItem item)
        {
            // Row-major: with 4 columns, ItemIndex 10 gives row 2 and GetCol gives 10 - 8 = 2.
            // Needs a non-zero ColCount.
            return item.ItemIndex / ColCount;
        }

        public int GetCol(ButtonItem item)
        {
            return item.ItemIndex - ColCount * GetRow(item);
        }

        public void RemoveItem(int itemIndex)
        {
            // Removes the item at itemIndex and slides every later item back one cell.
            ButtonItem item = this.ListItems[itemIndex];

            List<AnimateUnit> listUnit = new List<AnimateUnit>();
            for (int i = itemIndex + 1; i < this.ListItems.Count; i++)
            {
                AnimateUnit aunit = new AnimateUnit();
                aunit.item = this.ListItems[i];
                // The offsets must be computed before RemoveAt, because GetXBy and GetYBy look up
                // ListItems[i] by its current index.
                aunit.item.ItemIndex -= 1; 
                aunit.xBy = GetXBy(i, i - 1);
                aunit.yBy = GetYBy(i, i - 1);
                listUnit.Add(aunit);
            }

            this.ListItems.RemoveAt(itemIndex);
            this.Children.Remove(item); 
            // All shifted items animate together over 500 ms with the shared back-ease.
            Storyboard sb = AnimationsHelper.MakeSbByList(listUnit, 500, 0, AnimationsHelper.BackEaseItems);
            sb.Begin(); 
        }

        public override void DoResize(double cx, double cy)
        {
            // The cells are rebuilt before the items are repositioned, so the animation targets in
            // ListCells match the new layout.
            base.DoResize(cx, cy);
            RefreshCells();
            RepostionItems(cx, cy);
        }

        public double GetXBy(int indexFrom, int indexTo)
        {
            // Returns the horizontal distance from where the item at indexFrom is drawn now to the
            // item position of cell indexTo; indexTo must be a valid cell index.
            Point ptOld = UtilAPI.GetElmTopLeftToParent(this.ListItems[indexFrom]);
            return this.ListCells[indexTo].PtItemTopLeft.X - ptOld.X; 
        }

        public double GetYBy(int indexFrom, int indexTo)
        {
            Point ptOld = UtilAPI.GetElmTopLeftToParent(this.ListItems[indexFrom]);
            return this.ListCells[indexTo].PtItemTopLeft.Y - ptOld.Y; 
        }
     
        public void ResortItems(int dragingIndex, int toIndex)
        {
            // Moves the item at dragingIndex to toIndex, shifting the items between them by one
            // slot, and animates only those shifted items.
            if (dragingIndex == toIndex)
                return;

            int kk = this.ListItems.Count;
            // A target past the end, or negative, becomes the last slot. If that equals
            // dragingIndex, neither branch below runs and the item is reinserted where it was.
            if (toIndex >= kk || toIndex < 0)
            {
                //到了目录尾部
                toIndex = kk - 1;
            }

            ButtonItem itemDraging = this.ListItems[dragingIndex];

            List<AnimateUnit> listUnit = new List<AnimateUnit>(); 
            if (dragingIndex < toIndex)
            {
                // Moving forward, each item in between slides back one cell. Example: dragging 1
                // to 4 moves items 2, 3 and 4 into cells 1, 2 and 3.
                for (int i = dragingIndex + 1; i <= toIndex; i++)
                {
                    ListItems[i].ItemIndex -= 1;

                    AnimateUnit aunit = new AnimateUnit();
                    aunit.item = this.ListItems[i];
                    aunit.xBy = GetXBy(i, i - 1);
                    aunit.yBy = GetYBy(i, i - 1);
                    listUnit.Add(aunit); 
                }
                itemDraging.ItemIndex = toIndex; 
            }
            else if (dragingIndex > toIndex)
            {
                // Moving backward, each item from toIndex up to just before dragingIndex slides
                // forward one cell.
                for (int i = toIndex; i < dragingIndex; i++)
                {
                    ListItems[i].ItemIndex += 1;

                    AnimateUnit aunit = new AnimateUnit();
                    aunit.item = this.ListItems[i];
                    aunit.xBy = GetXBy(i, i + 1);
                    aunit.yBy = GetYBy(i, i + 1);
                    listUnit.Add(aunit); 
                }
                itemDraging.ItemIndex = toIndex;
            }

            // The list is reordered only after every offset is computed, since GetXBy and GetYBy
            // index ListItems by the old positions.
            this.ListItems.RemoveAt(dragingIndex);
            this.ListItems.Insert(toIndex, itemDraging);

            // sbResort stays non-null while this animation runs and is cleared when the latest one
            // completes, so PageStoryboard can tell whether a resort is in progress.
            this.sbResort = AnimationsHelper.MakeSbByList(listUnit, 500, 0, AnimationsHelper.BackEaseItems);
            sbResort.Begin();
            sbResort.Completed += new EventHandler(sbResort_Completed); 
        }

        void sbResort_Completed(object sender, EventArgs e)
        {
            if (sender == sbResort)
                sbResort = null;
        }

        public override bool IsFull()
        {
            // True only when the count equals the grid capacity exactly; a page holding more items
            // than that reports false.
            return ListItems.Count == RowCount * ColCount; 
        }

        /// <summary>
        /// Animates one item from where it is drawn back to its cell over dru milliseconds (300 by
        /// default).
        /// </summary>
        public override void RestoreItem(int itemIndex, double dru = 300)
        {
            List<AnimateUnit> listUnit = new List<AnimateUnit>();
            AnimateUnit aunit = new AnimateUnit();
            aunit.item = this.ListItems[itemIndex];
            Point ptOld = UtilAPI.GetElmTopLeftToParent(aunit.item); 
            aunit.xBy = this.ListCells[itemIndex].PtItemTopLeft.X - ptOld.X;
            aunit.yBy = this.ListCells[itemIndex].PtItemTopLeft.Y - ptOld.Y; 
            listUnit.Add(aunit);

            Storyboard sb = AnimationsHelper.MakeSbByList(listUnit, dru, 0, AnimationsHelper.BackEaseItems);
            sb.Begin();
        }

        /// <summary>
        /// Each item's target cell comes from its ItemIndex, not from its place in newAddList, so
        /// the indexes must already be set.
        /// </summary>
        public void RestoreItems(List<ButtonItem> newAddList, double dru)
        {
            List<AnimateUnit> listUnit = new List<AnimateUnit>();
            foreach (ButtonItem item in newAddList)
            {
                AnimateUnit aunit = new AnimateUnit();
                aunit.item = item;
                Point ptOld = UtilAPI.GetElmTopLeftToParent(aunit.item);
                aunit.xBy = this.ListCells[item.ItemIndex].PtItemTopLeft.X - ptOld.X;
                aunit.yBy = this.ListCells[item.ItemIndex].PtItemTopLeft.Y - ptOld.Y;
                listUnit.Add(aunit);
            }
            Storyboard sb = AnimationsHelper.MakeSbByList(listUnit, dru, 0, AnimationsHelper.BackEaseItems);
            sb.Begin();
        }

        /// <summary>
        /// 入场动画
        /// </summary>
        /// <param name="druMilliSecs"></param>
        /// <param name="beginTime"></param>
        public override void FlyIn(double druMilliSecs = 1000, double beginTime = 0.0)
        {
            // An empty page returns before base.FlyIn is called.
            if (ListItems.Count <= 0)
                return;
            base.FlyIn(druMilliSecs, beginTime);
            List<AnimateUnit> listUnit = new List<AnimateUnit>();

            ButtonItem item = null;
            Rect rcItemCur = new Rect();
            ListItemCell lic = null; 
            for (int i = 0; i < ListItems.Count; i++)
            {
                item = this.ListItems[i];
                AnimateUnit aunit = new AnimateUnit();
                aunit.item = item;
                rcItemCur = UtilAPI.GetRcToParent(item);
                lic = this.ListCells[i]; 

                // Item i flies from its current rectangle to cell i.
                aunit.xBy = lic.PtItemTopLeft.X - rcItemCur.X;
                aunit.yBy = lic.PtItemTopLeft.Y - rcItemCur.Y; 
                listUnit.Add(aunit);
            }

            BackEase ease = new BackEase { Amplitude = 0.15 };
            ease.EasingMode = EasingMode.EaseInOut;
            Storyboard sb = AnimationsHelper.MakeSbByList(listUnit, druMilliSecs, beginTime, ease); 
            sb.Begin(); 
        }

        /// <summary>
        /// 出场动画
        /// </summary>
        /// <param name="druMilliSecs"></param>
        /// <param name="beginTime"></param>
        public override void FlyOut(double druMilliSecs = 1000, double beginTime = 0.0)
        {
            if (ListItems.Count <= 0)
                return;

            // The main state stays Bussing until sbFlyOut_Completed sets DisplayApp. An empty page
            // returns before changing the state.
            MainPage.State = MainState.Bussing; 

            base.FlyOut(druMilliSecs, beginTime);
            List<AnimateUnit> listUnit = new List<AnimateUnit>();

            int colCount = ColCount;
            int rowCount = RowCount;
            double cxfly = 0;
            double dyfly = 0;
            // halfRow and halfCol are the middle row and column, rounded down for even counts. 5
            // rows give 2; 4 rows give 1, so rows 0 and 1 count as upper and middle.
            int halfRow = (rowCount - 1) / 2;
            int halfCol = (colCount - 1) / 2;
            
            //let out
            double yletout = 1500;
            // Fixed 1500-pixel offsets move the items off the page whatever the page size.
            double xletout = 1500;

            foreach (ButtonItem item in this.ListItems)
            {
                AnimateUnit aunit = new AnimateUnit();
                aunit.item = item;
                // The nine cases below cover every combination of before, on and after the middle
                // row and column, so each item gets its own offset. Example with 3 rows and 4
                // columns: the item at row 0, column 3 flies up and right by (1500, -1500).
                int row = GetRow(item);
                int col = GetCol(item);

                //根据位置决定出场动画，往四个角落出
                if (row < halfRow && col > halfCol)
                {
                    cxfly = xletout;
                    dyfly = -yletout;  
                }
                if (row > halfRow && col > halfCol)
                {
                    cxfly = xletout;
                    dyfly = yletout; 
                }
                if (row > halfRow && col < halfCol)
                {
                    cxfly = -xletout;
                    dyfly = yletout;
                }
                if (row < halfRow && col < halfCol)
                {
                    cxfly = -xletout;
                    dyfly = -yletout;
                }

                //left and right
                if (row == halfRow && col > halfCol)
                {
                    cxfly = xletout;
                    dyfly = 0;
                }
                if (row == halfRow && col < halfCol)
                {
                    cxfly = -xletout;
                    dyfly = 0;
                }
                //up and down
                if (col == halfCol && row < halfRow)
                {
                    cxfly = 0;
                    dyfly = -yletout;
                }
                if (col == halfCol && row > halfRow)
                {
                    cxfly = 0;
                    dyfly = yletout;
                }
                //center
                if (col == halfCol && row == halfRow)
                {
                    cxfly = 0;
                    dyfly = yletout;
                }

                aunit.xBy = cxfly;
                aunit.yBy = dyfly;
                listUnit.Add(aunit);
            }

            BackEase backEase = new BackEase { Amplitude = 0.15 };
            backEase.EasingMode = EasingMode.EaseInOut;
            Storyboard sb = AnimationsHelper.MakeSbByList(listUnit, druMilliSecs, beginTime, backEase);
            // The state is handed back only when this storyboard completes.
            sb.Completed += new EventHandler(sbFlyOut_Completed);
            sb.Begin(); 
        }

        void sbFlyOut_Completed(object sender, EventArgs e)
        {
            MainPage.State = MainState.DisplayApp;
        }

        /// <summary>
        /// Entry effect using the same direction rules as FlyOut: each item is first moved outward,
        /// then animated back by the opposite offset.
        /// </summary>
        public override void DoFly(double druMilliSecs = 1000, double beginTime = 0.0)
        {
            if (ListItems.Count <= 0)
                return;

            base.DoFly(druMilliSecs, beginTime);
            List<AnimateUnit> listUnit = new List<AnimateUnit>();

            int colCount = ColCount;
            int rowCount = RowCount;
            double cxfly = 0;
            double dyfly = 0;
            int halfRow = (rowCount - 1) / 2;
            int halfCol = (colCount - 1) / 2;

            //let out
            double yletout = MainPage.MainWnd.Width/2;
            // Both offsets are half the main window's width.
            double xletout = MainPage.MainWnd.Width/2;

            double xCurleft, yCurTop; 
            foreach (ButtonItem item in this.ListItems)
            {
                AnimateUnit aunit = new AnimateUnit();
                aunit.item = item;
                int row = GetRow(item);
                int col = GetCol(item);

                //根据位置决定出场动画
                if (row < halfRow && col > halfCol)
                {
                    cxfly = xletout;
                    dyfly = -yletout;
                }
                if (row > halfRow && col > halfCol)
                {
                    cxfly = xletout;
                    dyfly = yletout;
                }
                if (row > halfRow && col < halfCol)
                {
                    cxfly = -xletout;
                    dyfly = yletout;
                }
                if (row < halfRow && col < halfCol)
                {
                    cxfly = -xletout;
                    dyfly = -yletout;
                }

                //left and right
                if (row == halfRow && col > halfCol)
                {
                    cxfly = xletout;
                    dyfly = 0;
                }
                if (row == halfRow && col < halfCol)
                {
                    cxfly = -xletout;
                    dyfly = 0;
                }
                //up and down
                if (col == halfCol && row < halfRow)
                {
                    cxfly = 0;
                    dyfly = -yletout;
                }
                if (col == halfCol && row > halfRow)
                {
                    cxfly = 0;
                    dyfly = yletout;
                }
                //center
                if (col == halfCol && row == halfRow)
                {
                    cxfly = 0;
                    dyfly = yletout;
                }

                xCurleft = (double)item.GetValue(Canvas.LeftProperty);
                yCurTop = (double)item.GetValue(Canvas.TopProperty); 

                // Moving the item first and then animating by the negated offset makes it travel
                // from outside back to where it started.
                item.SetValue(Canvas.LeftProperty, xCurleft + cxfly);
                item.SetValue(Canvas.TopProperty, yCurTop + dyfly); 


                aunit.xBy = -cxfly;
                aunit.yBy = -dyfly;
                listUnit.Add(aunit);
            }

            BackEase backEase = new BackEase { Amplitude = 0.30 };
            backEase.EasingMode = EasingMode.EaseInOut;
            Storyboard sb = AnimationsHelper.MakeSbByList(listUnit, druMilliSecs, beginTime, backEase);
            sb.Begin();
        }

        /// <summary>
        /// 拖动时根据位置获取对应的cell index
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public int GetCellIndex(ButtonItem item, bool bActual = false)
        {
            // The item's centre decides which cell it is over.
            Point pt = UtilAPI.GetElmCenter(item); 
            return GetCellIndex(pt, bActual); 
        }

        /// <summary>
        /// 直接移除某项，平滑的过度到下一状态
        /// </summary>
        /// <param name="item"></param>
        public void RemoveDragingItem(ButtonItem item)
        {
            UtilAPI.ResetMargin(item);
            // The rectangle relative to the main page is read while the item is still on this
            // page, so it can be placed at the same screen spot after moving to LayoutRoot.
            Rect rcToMain = UtilAPI.GetRcToMainPage(item); 

            item.ResetDraingPoint(); 
            // RemoveItem drops the item from ListItems and Children and slides the later items
            // back.
            RemoveItem(item.ItemIndex);
            MainPage.MainWnd.LayoutRoot.Children.Add(item);
            item.Margin = new Thickness(rcToMain.X, rcToMain.Y, 0, 0); 
        }

        /// <summary>
        /// 添加正在拖动的item 
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool AddDragonItem(ButtonItem item)
        {
            //检查页面中是否存在相同的快捷菜单，删掉
            bool bExistFirst = false;
            // Adds a dragged item. An existing item with the same app path, compared
            // case-insensitively in the current culture, is replaced, and the new item takes its
            // slot.
            int idxSave = 0;
            foreach (ButtonItem itemI in this.ListItems)
            {
                if (string.Compare(itemI.BindAppInfo.appPath, item.BindAppInfo.appPath,StringComparison.CurrentCultureIgnoreCase) == 0)
                {
                    bExistFirst = true;
                    idxSave = itemI.ItemIndex;
                    // The loop breaks right after RemoveAt, so the foreach enumerator never moves
                    // on over the changed list. The slot comes from ItemIndex, which must equal
                    // the list position.
                    ListItems.RemoveAt(idxSave);
                    item.ItemIndex = idxSave;
                    // Sends the "RemoveItem" command with the replaced item's folder and its app
                    // type as an integer string.
                    UtilAPI.SendCommandToMfc3("RemoveItem", itemI.AppFolder, Convert.ToInt32(itemI.BindAppInfo.appType).ToString()); 
                    this.Children.Remove(itemI);
                    break;
                }
            }

            //存在或不满都能插入
            if (bExistFirst || !IsFull())
            {
                if (!bExistFirst)
                {
                    // Without a replacement, the item is appended after the last item.
                    item.ItemIndex = ListItems.Count;
                } 
                ListItems.Insert(item.ItemIndex, item);
                this.Children.Add(item);
                MainPage.MainWnd.InitItemEvent(item);

                AnimationsHelper.StopShakeItems();
                // The added item animates into its cell over 1000 ms.
                RestoreItem(item.ItemIndex, 1000);
                return true;
            }
            else
            {
                // On a full page with no matching item, nothing is changed and the caller keeps
                // the item.
                return false;
            }
        }

        /// <summary>
        ///  添加新item
        ///  第一次在当前页没有地方放置则返回剩余item，否则返回 null
        /// </summary>
        /// <param name="itemList"></param>
        /// <param name="checkExist">true的话如果存在则删除放入当前位置</param>
        /// <returns></returns>
        public List<ButtonItem> AddNewItems(List<ButtonItem> itemList, bool checkExist = false)
        {
            // A full page takes nothing and returns the whole input list.
            if (IsFull())
            {
                return itemList; 
            }

            List<ButtonItem> listOver = null;
            List<ButtonItem> listAdd = null; 

            int emptyCellCount = ListCells.Count;
            int itemCount = itemList.Count;
            int itemsPageCount = ListItems.Count; 
            // Free slots are cells minus items. Example: 12 cells, 9 items and 5 new items add 3
            // here and return the other 2.
            int addItemCount = emptyCellCount - itemsPageCount;
            if (addItemCount >= itemCount)
            {
                listOver = null;
                listAdd = itemList;
            }
            else
            {
                //把放入当前页的item与溢出的剔除到不同集合中
                listAdd = new List<ButtonItem>();
                for (int i = 0; i < addItemCount; i++)
                {
                    listAdd.Add(itemList[i]); 
                }
                listOver = new List<ButtonItem>();
                for (int i = addItemCount; i < itemList.Count; i++)
                {
                    listOver.Add(itemList[i]);
                }
            }

            //添加到当前页
            if (listAdd != null)
            {
                // New items start 300 pixels beyond the page's bottom-right corner and animate
                // into their cells via RestoreItems.
                double xOutOfScreen = this.Width + 300;
                double yOutOfScreen = this.Height + 300;
                int iStartZIndex = itemsPageCount; 
                foreach (ButtonItem item in listAdd)
                {
                    item.Margin = new Thickness(xOutOfScreen, yOutOfScreen, 0, 0);
                    item.ItemIndex = iStartZIndex;

                    //删除已经存在的item
                    if (checkExist)
                    {
                        foreach (ButtonItem itemI in ListItems)
                        {
                            // With checkExist, an existing item with the same app path is replaced
                            // and the new item takes its slot.
                            if (string.Compare(itemI.BindAppInfo.appPath, item.BindAppInfo.appPath, StringComparison.CurrentCultureIgnoreCase) == 0)
                            {
                                int iRawRemoved = itemI.ItemIndex;
                                // As in AddDragonItem, breaking right after RemoveAt keeps the
                                // foreach from going on over the changed list.
                                ListItems.RemoveAt(iRawRemoved);
                                item.ItemIndex = iRawRemoved;
                                UtilAPI.SendCommandToMfc3("RemoveItem", itemI.AppFolder, Convert.ToInt32(itemI.BindAppInfo.appType).ToString());
                                this.Children.Remove(itemI);
                                break;
                            }
                        }
                    }
                    

                    // The item is inserted at its ItemIndex: the end of the list, or a replaced
                    // item's slot.
                    ListItems.Insert(item.ItemIndex, item); 
                    this.Children.Add(item);
                    MainPage.MainWnd.InitItemEvent(item);
                    // The next new item goes after the last one, whether this one was appended or
                    // took a replaced item's slot.
                    iStartZIndex = ListItems.Count; 
                }

                //下动画
                RestoreItems(listAdd, 1000);

                AnimationsHelper.StopShakeItems(); 
            }

            return listOver; 
        }

        public void AddNewItem(ButtonItem item, int toIndex)
        {
            // Inserts the item at the front of the page, starting from just above and left of the
            // page's origin. toIndex is not read.
            double xPos = -100;
            double yPos = -100; 
            item.Margin = new Thickness(xPos, yPos, 0, 0);
            this.Children.Add(item); 

            int ifrom = 0; 
            List<AnimateUnit> listUnit = new List<AnimateUnit>();
            bool bFull = this.IsFull();
            // Every existing item moves one slot forward and animates toward the next cell.
            for (int i = ifrom; i < ListItems.Count; i++)
            {
                AnimateUnit aunit = new AnimateUnit();
                aunit.item = ListItems[i];
                aunit.item.ItemIndex += 1; //注意递增哦
                // On a full page, the item in the last cell has no next cell. It gets its index
                // bumped but no animation, which also keeps GetXBy from reading past the end of
                // ListCells.
                if (bFull && i == ListCells.Count - 1)
                {
                    break;
                }

                aunit.xBy = GetXBy(i, i + 1);
                aunit.yBy = GetYBy(i, i + 1); 
                listUnit.Add(aunit);
            }

            item.ItemIndex = ifrom;
            ListItems.Insert(ifrom, item);

            if (bFull)
            {
                // Runs after the insert, once the page holds one item more than its capacity.
                MainPage.UiPageManager.PushOutPageLastItem(this); 
            }

            Storyboard sb = AnimationsHelper.MakeSbByList(listUnit, 500, 0, AnimationsHelper.BackEaseItems);
            sb.Begin(); 

            Canvas.SetZIndex(item, 1000); 
            // The new item is drawn above the others and animates into cell 0 over 1000 ms.
            RestoreItem(0, 1000); 
        }

        public void AddDraingItem(ButtonItem item)
        {
            // Drops a dragged item into this page at the cell under its centre and shifts the
            // following items forward.
            item.ResetDraingPoint(); 

            item.UnitInvertedShadow();
            Rect rcParent = UtilAPI.GetRcToMainPage(this);
            //从屏幕上的坐标转换到item所在父的坐标
            double xPageItem = item.Margin.Left - rcParent.X;
            // The Margin holds main-page coordinates; subtracting the page's own offset on the
            // main page turns it into page coordinates.
            double yPageItem = item.Margin.Top - rcParent.Y;

            (item.Parent as Panel).Children.Remove(item);
            // The item is detached from its old parent panel before it is added here, since an
            // element can have only one parent.
            item.Margin = new Thickness(xPageItem, yPageItem, 0, 0);
            this.Children.Add(item); 

            //获取当前page中 cell index，为实际的item index，从实际位置开始调换位置
            int ifrom = GetCellIndex(item, true);
            // A cell past the last item means the item is appended.
            if (ifrom > ListItems.Count - 1)
            {
                ifrom = ListItems.Count;
            } 

            List<AnimateUnit> listUnit = new List<AnimateUnit>();

            bool bFull = this.IsFull();
            // Same shifting as AddNewItem, starting at the drop slot; on a full page the last item
            // is left for PushOutPageLastItem.
            for (int i = ifrom; i < ListItems.Count; i++)
            {
                AnimateUnit aunit = new AnimateUnit();
                aunit.item = ListItems[i];
                aunit.item.ItemIndex += 1; //注意递增哦
                if (bFull && i == ListCells.Count - 1)
                {
                    break;
                }

                aunit.xBy = GetXBy(i, i + 1);
                aunit.yBy = GetYBy(i, i + 1); 
                listUnit.Add(aunit);
            }

            item.ItemIndex = ifrom;
            ListItems.Insert(ifrom, item);

            if (bFull)
            {
                MainPage.UiPageManager.PushOutPageLastItem(this); 
            }

            Storyboard sb = AnimationsHelper.MakeSbByList(listUnit, 500, 0, AnimationsHelper.BackEaseItems);
            sb.Begin(); 

            Canvas.SetZIndex(item, 1000); 

            item.TextTitle.Foreground = new SolidColorBrush(PelrevoSettings.ClrDesktopItemText); 
        }

        /// <summary>
        /// 根据点击的原始坐标计算index
        /// 计算原始坐标点被具体的ItemIndex占据
        /// 这与能放的cell数有关
        /// </summary>
        /// <param name="pt"></param>
        /// <returns></returns>
        public int GetCellIndex(Point pt, bool bActual = false)
        {
            // pt is a copy of the caller's Point, so clamping it into the padded grid area changes
            // nothing outside this method.
            if (pt.X < padLeft)
                pt.X = padLeft;
            if (pt.X > this.Width - padRight)
                pt.X = this.Width - padRight; 

            if (pt.Y < padTop)
                pt.Y = padTop;
            if (pt.Y > this.Height - padBottom)
                pt.Y = this.Height - padBottom; 

            int kk = ListCells.Count;
            ListItemCell lic = null; 
            // The cells are checked in order. Rect.Contains includes edges, so a point on a shared
            // border matches the earlier cell: x 190 in the example layout falls in cell 0, not
            // cell 1.
            for (int k = 0; k < kk; k++)
            {
                lic = this.ListCells[k]; 
                if (lic.RectCell.Contains(pt))
                {
                    if (bActual)
                    {
                        return k;
                    }
                    else
                    {
                        // Without bActual, the index is limited to an existing item. On an empty
                        // page this returns -1.
                        if (k > ListItems.Count - 1)
                            return ListItems.Count - 1;
                        else
                            return k; 
                    }
                }
            }

            // 0 is returned when no cell holds the point, including when ListCells is empty.
            return 0; 
        }
    }

    /// <summary>
    /// One grid slot: its rectangle, plus the top-left point where an item placed in it should sit.
    /// </summary>
    public class ListItemCell
    {
        //item 中心点
        Point ptItemCenter;

        //cell中心
        Point ptCenter;
        Point ptTopLeft;

        /// <summary>
        /// RectCell is usually set through a constructor, which also derives the centre and
        /// top-left points.
        /// </summary>
        public Rect RectCell { get; set; }
        public double CellWidth { get { return RectCell.Width; } }
        public double CellHeight { get { return RectCell.Height; } }
        public Point PtCenter { get { return ptCenter; } }
        public Point PtTopLeft { get { return ptTopLeft; } }
        /// <summary>
        /// Set by RefreshCells after construction; this is the animation target used by GetXBy,
        /// GetYBy, RestoreItem and FlyIn.
        /// </summary>
        public Point PtItemTopLeft
        {
            get;set;
        }
        public Point PtItemCenter { get { return ptItemCenter; } }

        public ListItemCell()
        {
        }

        public ListItemCell(Rect rc)
        {
            this.RectCell = rc;
            CaculatePoints();
        }

        public ListItemCell(double x, double y, double cx, double cy)
        {
            this.RectCell = new Rect(x, y, cx, cy);
            CaculatePoints();
        }

        /// <summary>
        /// Point is a struct and these are fields, so assigning .X and .Y updates them in place.
        /// PtItemCenter reflects PtItemTopLeft only as it was when this ran: from a constructor
        /// that is (0,0), and setting PtItemTopLeft later does not update it.
        /// </summary>
        public void CaculatePoints()
        {
            //cell
            ptCenter.X = RectCell.X + RectCell.Width / 2;
            ptCenter.Y = RectCell.Y + RectCell.Height / 2;
            ptTopLeft.X = RectCell.X;
            ptTopLeft.Y = RectCell.Y;

            //item
            ptItemCenter.X = PtItemTopLeft.X + PelrevoSettings.ListItemWidth / 2;
            ptItemCenter.Y = PtItemTopLeft.Y + PelrevoSettings.ListItemHeight / 2;
        }
    }
}
