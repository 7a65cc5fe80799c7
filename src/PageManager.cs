/*
 * Hosts the launcher's pages side by side in a horizontal strip and scrolls them by moving the
 * strip's Canvas.Left, so page n is shown when Left is -n × PageWidth. The mouse down, move and up
 * handlers drag the strip, then snap it to a page boundary through MovePage. MovePage's single
 * reused storyboard holds IsInMoving until it completes, then refreshes CurrentPageIndex and the
 * bound counter. Item operations (adding, renaming, removing, reflowing on resize) walk the pages
 * in order, spill items that do not fit onto the next page and append pages as needed. Afterwards
 * they sync the page counter through MainPage.MainWnd.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace zalsafen
{
    public class PageManager : BaseCanvas
    {

        /// <summary>
        /// The strip that holds every page: its child count is the page count, and its Canvas.Left
        /// is the scroll position.
        /// </summary>
        private StackPanel stackPanelFather = null;


        /// <summary>
        /// One storyboard and one animation, built once in InitStoryBoard and reused for every page
        /// move.
        /// </summary>
        private Storyboard sbFlipPage = null;
        private DoubleAnimation dbaMove = null;

        /// <summary>
        /// The strip's Left at mouse down; mouse up compares against it to get the whole drag
        /// distance.
        /// </summary>
        private double startLeft = 0;
        /// <summary>
        /// The time of mouse down, used on mouse up to measure swipe speed.
        /// </summary>
        DateTime timeMouseDown = DateTime.Now;
        /// <summary>
        /// The last pointer position relative to the strip, advanced only when a move is accepted.
        /// </summary>
        Point currentPoint = new Point();

        #region "变量以及封装属性"
        public int CurrentPageIndex { get; set; }



        /// <summary>
        /// IsInMoving is true while the flip storyboard runs and makes the mouse handlers ignore
        /// input. IsInDraging becomes true once a move passes the 5 px threshold.
        /// </summary>
        public bool IsInMoving { get; set; }
        public bool IsInDraging { get; set; }

        public double PageWidth { get; set; }
        public double PageHeight { get; set; }


        public PagesCounter BindCounter { get; set; }
        public BottomTaskbar BindBottomBar { get; set; }

        public int PageCount
        {
            get
            {
                return stackPanelFather.Children.Count;
            }
        }
        /// <summary>
        /// Set on mouse down and cleared on mouse up; the move and up handlers do nothing unless it
        /// is set.
        /// </summary>
        public bool IsMouseCaptured { get; set; }

        public BasePage CurrentPage
        {
            get
            {
                return this.GetPage(this.CurrentPageIndex);
            }
        }

        /// <summary>
        /// Null when the current page is not an ItemsPage, because the cast uses as.
        /// </summary>
        public ItemsPage CurrentPageItems
        {
            get
            {
                return this.CurrentPage as ItemsPage;
            }
        }

        public StackPanel PageContainer
        {
            get
            {
                return stackPanelFather;
            }
        }

        #endregion
        /// <summary>
        /// For example, 3 pages of width 400 give 1200. The drag and snap limits are derived from
        /// this value.
        /// </summary>
        public double TotalPageWidth
        {
            get
            {
                return stackPanelFather.Children.Count * PageWidth;
            }
        }

        public PageManager()
        {
            this.IsMouseCaptured = false;
            this.IsInMoving = false;
            this.IsInDraging = false;
            startLeft = 0;


            stackPanelFather = new StackPanel();
            stackPanelFather.Orientation = System.Windows.Controls.Orientation.Horizontal;
            InitStoryBoard();

            this.Children.Add(stackPanelFather);
            this.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(PageManager_MouseLeftButtonDown);
            this.MouseMove += new System.Windows.Input.MouseEventHandler(PageManager_MouseMove);
            this.MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(PageManager_MouseLeftButtonUp);
        }

        /// <summary>
        /// Ends a drag by picking a page boundary and animating to it. A swipe counts as fast when
        /// it moved more than 20 px at over 0.6 px per ms: 120 px in 150 ms gives 0.8. A fast swipe
        /// moves the strip one page in the swipe's direction; otherwise the strip snaps to the
        /// nearer boundary.
        /// </summary>
        void PageManager_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (this.IsInMoving || !this.IsMouseCaptured)
                return;

            this.IsInDraging = false;
            // Reset after the drag; the next mouse down overwrites the point.
            this.currentPoint.X = -1;
            this.currentPoint.Y = -1;

            double currentLeft = (double)stackPanelFather.GetValue(Canvas.LeftProperty);

            double xOffSet = currentLeft - this.startLeft;
            // A positive offset means the strip moved right, toward earlier pages.
            bool isToRight = xOffSet > 0;

            bool isFastMovePage = false;

            {
                DateTime nowTime = DateTime.Now;
                TimeSpan ts = nowTime - timeMouseDown;
                double totalMillsecs = ts.TotalMilliseconds;

                

                if (Math.Abs(xOffSet) > 20)
                {



                    double gesturePower = Math.Abs(xOffSet) / totalMillsecs;

                    if (gesturePower > 0.6)
                    {
                        isFastMovePage = true;//快速划过的
                    }


                }
            }

            bool needHardBound = false;
            // Past the start of the last page (below -800 for three pages of 400), no fast flip is
            // allowed and the move uses the eased curve in MovePage.
            if (currentLeft < -this.TotalPageWidth + this.PageWidth)
            {
                isFastMovePage = false;
                needHardBound = true;
            }





            double xMove = 0;
            {
                // curXoff is how far the strip sits right of the previous boundary: with PageWidth
                // 400 and Left -520 it is 120. For a Left above 0 it is measured differently, so
                // Left 30 gives 370.
                double curXoff = Math.Abs(currentLeft % this.PageWidth);
                if (currentLeft > 0)
                {
                    curXoff = this.PageWidth - currentLeft;
                }



                // Fast: from Left -520, a rightward swipe moves +120 to -400, and a leftward swipe
                // moves -280 to -800.
                if (isFastMovePage)
                {
                    if (isToRight)
                    {
                        //向右
                        xMove = curXoff;
                    }
                    else
                    {
                        //向左
                        xMove = -(this.PageWidth - curXoff);
                    }

                }
                else
                {//一半
                    // Slow: 120 is under half of 400, so the strip moves +120 to -400. From Left
                    // 30, curXoff is 370, so it moves -30 back to 0.
                    if (curXoff > this.PageWidth / 2)
                    {//往左
                        xMove = -(this.PageWidth - curXoff);
                    }
                    else
                    {// 往右
                        xMove = curXoff;
                    }

                }
            }
            // A move of 0 starts no storyboard, so CurrentPageIndex keeps its value.
            if (xMove != 0)
            {
                this.MovePage(xMove, 0, needHardBound);
            }

            this.IsMouseCaptured = false;
            ReleaseMouseCapture();
        }

        /// <summary>
        /// True only when neither a drag nor a page animation is under way.
        /// </summary>
        public bool IsInNormalState
        {
            get
            {
                if (this.IsInDraging || this.IsInMoving)
                {
                    return false;
                }
                return true;
            }
        }



        public bool IsLastPage
        {
            get
            {
                return CurrentPageIndex == this.stackPanelFather.Children.Count - 1;
            }
        }


        /// <summary>
        /// Drags the strip with the pointer while the mouse is captured. Left is kept between 0 and
        /// half a page past the start of the last page: -1200 + 200 = -1000 for three pages of 400.
        /// </summary>
        void PageManager_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {





            if (this.IsInMoving || !this.IsMouseCaptured)
                return;

            double moveScale = 1;
            double minPos = -TotalPageWidth + this.PageWidth / 2;

            double maxPos = 0;


            double currentLeft = (double)stackPanelFather.GetValue(Canvas.LeftProperty);







            bool lastPage = false;
            if (CurrentPageIndex == this.stackPanelFather.Children.Count - 1)
            {
                lastPage = true;
            }

            bool firstPage = CurrentPageIndex == 0 ? true : false;




            // The offset is measured from the position stored by the last accepted move, so moves
            // of 5 px or less add up until they pass the threshold.
            double xOffset = (e.GetPosition(this.stackPanelFather).X - currentPoint.X) * moveScale;






            double newLeft = xOffset + currentLeft;


            // While AnimationsHelper.IsShakingItems is set, the first page cannot be pulled right
            // of 0; the move is dropped rather than clamped.
            if (firstPage && AnimationsHelper.IsShakingItems)
            {
                if (newLeft > 0)
                    return;
            }





            if (Math.Abs(xOffset) > 5)
            {

                this.IsInDraging = true;
            }
            else
            {
                return;
            }


            if (newLeft < minPos)
            {
                newLeft = minPos;
            }
            else if (newLeft > maxPos)
            {
                newLeft = maxPos;
            }


            // This runs after the clamp and replaces the clamped value on the last page: pulling
            // 50 px left moves the strip only 20 px.
            if (lastPage && currentLeft > newLeft)
            {
                newLeft = currentLeft + moveScale * 0.4 * xOffset;
            }

            stackPanelFather.SetValue(Canvas.LeftProperty, newLeft);


            this.currentPoint = e.GetPosition(this.stackPanelFather);



        }

        /// <summary>
        /// Maps Left to a page number: -800 with PageWidth 400 gives 2.
        /// </summary>
        public void RefreshCurrentPageIndex()
        {
            double currentLeft = (double)stackPanelFather.GetValue(Canvas.LeftProperty);
            double leftAbs = Math.Abs(currentLeft);
            // The index is rounded, so a strip that stops a fraction short of a page boundary
            // counts as that page. This assumes Left is already snapped to a page boundary.
            this.CurrentPageIndex = (int)Math.Round(leftAbs / this.PageWidth);
        }

        /// <summary>
        /// Starts a possible drag unless a page animation is running. It records the time, the
        /// strip's Left and the pointer position, then captures the mouse so move and up events
        /// keep arriving when the pointer leaves the control.
        /// </summary>
        void PageManager_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (this.IsInMoving)
                return;


            timeMouseDown = DateTime.Now;


            this.CaptureMouse();
            this.startLeft = (double)stackPanelFather.GetValue(Canvas.LeftProperty);
            currentPoint = e.GetPosition(this.stackPanelFather);
            this.IsMouseCaptured = true;

        }


        /// <summary>
        /// Reflows items after a size change. Each page reports the items that no longer fit at the
        /// new size, and these go to the head of the next page. Because each is inserted at index
        /// 0, overflow [a, b, c] ends up as c, b, a ahead of the page's own items.
        /// </summary>
        public void ReAssignItems(double cxNew, double cyNew)
        {
            int pageCount = this.stackPanelFather.Children.Count;
            List<ButtonItem> overflowItems = null;
            ItemsPage currentPage, nextPage;

            for (int i = 0; i < pageCount; i++)
            {
                currentPage = this.GetPage(i) as ItemsPage;
                overflowItems = currentPage.GetOverflowItems(cxNew, cyNew);
                // The last page has no next page, so its overflow stays in overflowItems for
                // CreateNewPages below.
                if (overflowItems != null && i + 1 < pageCount)
                {
                    int overflowCount = overflowItems.Count;
                    nextPage = this.GetPage(i + 1) as ItemsPage;
                    for (int j = 0; j < overflowCount; j++)
                    {
                        nextPage.Children.Add(overflowItems[j]);
                        nextPage.ListItems.Insert(0, overflowItems[j]);
                    }
                }
            }


            this.CreateNewPages(ref overflowItems, cxNew, cyNew);

        }


        /// <summary>
        /// Appends one page holding the given items in reverse order, matching ReAssignItems. It
        /// then recurses on whatever that page reports as overflow until nothing is left. Through
        /// ref, the caller's variable ends as the final overflow result, which is null once
        /// everything fits.
        /// </summary>
        public void CreateNewPages(ref List<ButtonItem> list, double cx, double cy)
        {
            if (list == null)
                return;


            ItemsPage newPage = new ItemsPage();



            int overflowCount = list.Count;
            for (int j = overflowCount - 1; j >= 0; j--)
            {
                newPage.Children.Add(list[j]);
                newPage.ListItems.Add(list[j]);
            }


            AddTailPage(newPage);

            list = newPage.GetOverflowItems(cx, cy);
            if (list != null)
            {
                CreateNewPages(ref list, cx, cy);
            }

        }


        /// <summary>
        /// Reflows items for the new size and resizes every page. It then takes PageWidth and
        /// PageHeight from page 0, after the pages' own DoResize calls. Finally it jumps without
        /// animation to the current page, so Left matches the new width.
        /// </summary>
        public override void DoResize(double cx, double cy)
        {
            base.DoResize(cx, cy);

            this.ReAssignItems(cx, cy);

            foreach (ILunaUiPanel item in stackPanelFather.Children)
            {
                item.DoResize(cx, cy);
            }


            this.PageHeight = (this.stackPanelFather.Children[0] as ItemsPage).Height;
            this.PageWidth = (this.stackPanelFather.Children[0] as ItemsPage).Width;

            this.SwitchToPage(CurrentPageIndex, 0, false);
        }




        /// <summary>
        /// Reflows items at the manager's current size, then repositions the items on each page
        /// after the given one, since spilled items move only forward.
        /// </summary>
        public void PushOutPageLastItem(ItemsPage page)
        {
            int pageIndex = page.PageIndex;
            double cx = this.Width;
            double cy = this.Height;
            ReAssignItems(cx, cy);
            for (int i = pageIndex + 1; i < this.stackPanelFather.Children.Count; i++)
            {
                (this.stackPanelFather.Children[i] as ItemsPage).RepostionItems(cx, cy);
            }

        }




        /// <summary>
        /// Renames only the first item whose appPath equals sPath by exact, case-sensitive
        /// comparison. Pages are searched in order, then the bottom bar; nothing happens when no
        /// item matches.
        /// </summary>
        public void RenameSlItem(string sPath, string sNewPath, string sNewName)
        {

            bool bFound = false;

            foreach (ItemsPage page in this.stackPanelFather.Children)
            {
                bFound = false;
                foreach (ButtonItem item in page.ListItems)
                {
                    if (item.BindAppInfo.appPath == sPath)
                    {
                        item.RenameItem(sNewPath, sNewName);
                        bFound = true;
                        break;
                    }
                }
                if (bFound)
                {
                    break;
                }
            }


            if (!bFound)
            {
                foreach (ButtonItem item in this.BindBottomBar.ListItems)
                {
                    bFound = false;
                    if (item.BindAppInfo.appPath == sPath)
                    {
                        item.RenameItem(sNewPath, sNewName);
                        bFound = true;
                        break;
                    }
                    if (bFound)
                    {
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Uses the same search as RenameSlItem and removes the match by its ItemIndex. Empty pages
        /// are then dropped and the counter synced, even when nothing matched.
        /// </summary>
        public void RemoveItem(string sPath)
        {

            bool bFound = false;

            foreach (ItemsPage page in this.stackPanelFather.Children)
            {
                bFound = false;
                foreach (ButtonItem item in page.ListItems)
                {
                    if (item.BindAppInfo.appPath == sPath)
                    {
                        page.RemoveItem(item.ItemIndex);
                        bFound = true;
                        break;
                    }
                }
                if (bFound)
                {
                    break;
                }
            }


            if (!bFound)
            {
                foreach (ButtonItem item in this.BindBottomBar.ListItems)
                {
                    bFound = false;
                    if (item.BindAppInfo.appPath == sPath)
                    {
                        this.BindBottomBar.RemoveItem(item.ItemIndex);
                        bFound = true;
                        break;
                    }
                    if (bFound)
                    {
                        break;
                    }
                }
            }


            this.AutoDeleteEmptyPage();
            MainPage.MainWnd.SyncCounterAndPagesEx(this, BindCounter);
        }


        /// <summary>
        /// Places a dropped item. If the bottom bar accepts it through UpdateItem, the call ends.
        /// Otherwise a page holding the same appPath, compared ignoring case, is brought into view
        /// first.
        /// </summary>
        public void AddDragonItem(ButtonItem item)
        {
            if (this.BindBottomBar.UpdateItem(item))
                return;

            bool needUpdate = false;
            BasePage page;
            foreach (UIElement element in this.PageContainer.Children)
            {
                page = element as BasePage;
                foreach (ButtonItem dbgItem in (page as ItemsPage).ListItems)
                {
                    if (String.Compare(dbgItem.BindAppInfo.appPath, item.BindAppInfo.appPath, StringComparison.CurrentCultureIgnoreCase) == 0)
                    {
                        needUpdate = true;
                        // A matching shortcut brings its page into view, where the page's
                        // AddDragonItem below puts the item in its place.
                        SwitchToPage(page.PageIndex);
                        break;
                    }
                }
                if (needUpdate)
                {
                    break;
                }
            }

            // The loop tries the current page; while the page refuses, it moves on to the next
            // page, appending an empty one past the end. This works because SwitchToPage sets
            // CurrentPageIndex at once, before its animation ends.
            int lastPageIndex;




            //判断是不是有空位置
            while (!this.CurrentPageItems.AddDragonItem(item))
            {
                {
                    lastPageIndex = this.CurrentPageItems.PageIndex + 1;
                    if (lastPageIndex > this.PageContainer.Children.Count - 1)
                    {
                        // This also adds a counter entry for the new page.
                        this.AddEmptyPageToTail();
                    }
                    this.SwitchToPage(lastPageIndex);
                }

            }


        }

        /// <summary>
        /// When checkExist is set, an item already in the bottom bar updates it there and is not
        /// added to a page; the call ends when every item was in the bar.
        /// </summary>
        public void AddNewItems(List<ButtonItem> itemList, bool checkExist = false)
        {
            if (checkExist)
            {
                // Walks backwards so that RemoveAt does not shift items not yet checked.
                for (int i = itemList.Count - 1; i >= 0; i--)
                {
                    if (this.BindBottomBar.UpdateItem(itemList[i]))
                    {
                        itemList.RemoveAt(i);
                        if (itemList.Count == 0)
                            return;
                    }
                }
            }


            bool addfinished = true;
            List<ButtonItem> overflowItems = this.CurrentPageItems.AddNewItems(itemList, checkExist);//先添加到当前页,返回溢出的,提供给后续页
            if (overflowItems != null)
            {

                addfinished = false;

                //先从当前页之后的页提供空间
                for (int i = this.CurrentPageItems.PageIndex + 1; i < this.PageCount; i++)
                {
                    SwitchToPage(i);
                    overflowItems = (this.GetPage(i) as ItemsPage).AddNewItems(overflowItems, checkExist);
                    if (overflowItems == null)
                    {
                        addfinished = true;
                        break;
                    }
                }

                //发现有剩余的。继续添加新页
                while (!addfinished)
                {

                    // New pages are appended until one of them takes the last of the overflow.
                    ItemsPage emptyPage = this.AddEmptyPageToTail();
                    SwitchToPage(emptyPage.PageIndex);
                    overflowItems = emptyPage.AddNewItems(overflowItems, checkExist);
                    if (overflowItems == null)
                    {
                        addfinished = true;
                    }


                }

            }

            MainPage.MainWnd.SyncCounterAndPagesEx(this, BindCounter);
        }

        /// <summary>
        /// Clears drag state and sends the strip back to the current page. IsInMoving is cleared
        /// after SwitchToPage starts its animation, so input is accepted again while the strip is
        /// still sliding.
        /// </summary>
        public void DoReset()
        {
            this.IsMouseCaptured = false;
            currentPoint.X = 0;
            currentPoint.Y = 0;



            this.SwitchToPage(this.CurrentPageIndex);
            this.IsInDraging = false;
            this.IsInMoving = false;
        }
        /// <summary>
        /// Stores insertAt as the page's PageIndex, then puts the page into the strip at that slot.
        /// The page must be a BasePage.
        /// </summary>
        public void InsertPage(Panel page, int insertAt)
        {
            (page as BasePage).PageIndex = insertAt;
            this.stackPanelFather.Children.Insert(insertAt, page);
        }


        /// <summary>
        /// Creates a page with page 0's row and column counts and the current page size, and
        /// appends it. Its cells are laid out once it is in the strip, and a counter entry is
        /// added. At least one page must already exist.
        /// </summary>
        public ItemsPage AddEmptyPageToTail()
        {
            ItemsPage emptyPage = new ItemsPage();
            emptyPage.RowCount = (GetPage(0) as ItemsPage).RowCount;
            emptyPage.ColCount = (GetPage(0) as ItemsPage).ColCount;
            emptyPage.Width = this.PageWidth;
            emptyPage.Height = this.PageHeight;
            this.AddTailPage(emptyPage);
            emptyPage.RefreshCells();

            this.BindCounter.AddTail();
            return emptyPage;
        }

        public void AddTailPage(Panel page)
        {
            this.InsertPage(page, this.stackPanelFather.Children.Count);
        }
        public void AddHeadPage(Panel page)
        {
            this.InsertPage(page, 0);
        }


        public void RemovePage(int romveAt)
        {
            this.stackPanelFather.Children.RemoveAt(romveAt);
        }
        public void RemoveTailPage()
        {
            this.RemovePage(this.stackPanelFather.Children.Count - 1);
        }
        public void RemoveHeadPage()
        {
            this.RemovePage(0);
        }

        /// <summary>
        /// Throws when index is outside the strip, and the cast throws for a child that is not a
        /// BasePage.
        /// </summary>
        public BasePage GetPage(int index)
        {
            return (BasePage)this.stackPanelFather.Children[index];
        }
        /// <summary>
        /// 如某操作导致当前页为空 则设置到其他页
        /// </summary>
        public void AutoDeleteEmptyPage()
        {
            // Each empty page at or before the current one moves the target index down by one.
            // With current page 2 and pages 0 and 2 empty, the target becomes 0.
            int crtPageIndex = this.CurrentPageIndex;
            int newPageIndex = crtPageIndex;
            int pageCount = this.PageCount;
            ItemsPage currPage = null;
            List<ItemsPage> tobeDel = new List<ItemsPage>();
            for (int i = 0; i < pageCount; i++)
            {
                currPage = this.stackPanelFather.Children[i] as ItemsPage;
                if (currPage.IsEmpty())
                {
                    tobeDel.Add(currPage);
                    if (i <= crtPageIndex)
                    {
                        newPageIndex--;
                    }
                }
            }



            foreach (ItemsPage rm in tobeDel)
            {
                // At least one page always stays, even when every page is empty.
                if (this.stackPanelFather.Children.Count == 1)
                {
                    break;
                }
                this.stackPanelFather.Children.Remove(rm);
            }

            // The bottom end is clamped here; SwitchToPage clamps the top end.
            if (newPageIndex < 0) newPageIndex = 0;
            this.SwitchToPage(newPageIndex);
            
            
            
        }

        #region "StoryBoards"
        /// <summary>
        /// The animation moves the strip's Canvas.Left by a relative By amount, so each flip starts
        /// from wherever the strip currently is.
        /// </summary>
        public void InitStoryBoard()
        {
            dbaMove = new DoubleAnimation();
            sbFlipPage = new Storyboard();
            sbFlipPage.Children.Add(dbaMove);

            Storyboard.SetTarget(dbaMove, this.stackPanelFather);
            Storyboard.SetTargetProperty(dbaMove, new PropertyPath("(Canvas.Left)"));
            sbFlipPage.Completed += new EventHandler(sbFlipPage_Completed);
        }



        void sbFlipPage_Completed(object sender, EventArgs e)
        {
            // The storyboard would hold its end value over the SetValue calls of a later drag or
            // resize, so it is stopped and the strip keeps that value as its own.
            double left = (double)stackPanelFather.GetValue(Canvas.LeftProperty);
            sbFlipPage.Stop();
            stackPanelFather.SetValue(Canvas.LeftProperty, left);
            // Only now do the mouse handlers accept input again, and the page index and counter
            // follow the final Left.
            this.IsInMoving = false;
            this.RefreshCurrentPageIndex();
            this.BindCounter.CurrentIndex = this.CurrentPageIndex;
        }

        #endregion
        #region "页面划过"
        public void PageNext()
        {
        }

        public void PagePre()
        {
        }

        public bool PrepairCrossToLeft(ButtonItem itemDraging)
        {


            return true;

        }

        public bool PrepairCrossToRight()
        {
            return true;

        }

        #endregion
        #region "页面切换动画"
        /// <summary>
        /// Scrolls to the page at index, whose Left is -index × PageWidth. With animation, the move
        /// is the difference from the current Left: from -520 to page 2 of width 400 it is -280.
        /// Indexes past the end become the last page, and CurrentPageIndex is set at once in both
        /// branches.
        /// </summary>
        public void SwitchToPage(int index, double millisecs = 0, bool needAnimate = true)
        {

            if (index > this.stackPanelFather.Children.Count - 1)
            {
                index = this.stackPanelFather.Children.Count - 1;
            }


            if (needAnimate)
            {

                double currLeft = (double)stackPanelFather.GetValue(Canvas.LeftProperty);

                double newLeft = -index * this.PageWidth;


                double moveOffset = newLeft - currLeft;

                this.MovePage(moveOffset, millisecs);
            }
            else
            {
                stackPanelFather.SetValue(Canvas.LeftProperty, (double)(-index) * this.PageWidth);
            }




            this.CurrentPageIndex = index;
        }

        /// <summary>
        /// Starts the shared storyboard moving the strip by the given offset and sets IsInMoving
        /// until it completes. With millisecs 0, crtLeft holds a duration tied to the distance and
        /// kept within 200 to 300 ms: 120 gives 200, 280 gives 280 and 800 gives 300.
        /// </summary>
        public void MovePage(double by, double millisecs = 0, bool needBackEasy = false)
        {

            this.IsInMoving = true;
            double crtLeft;
            if (millisecs == 0)
            {
                crtLeft = Math.Abs(by);

                if (crtLeft > 300)
                {
                    crtLeft = 300;
                }
                if (crtLeft < 200)
                {
                    crtLeft = 200;
                }
            }
            else
            {
                crtLeft = millisecs;
            }



            dbaMove.Duration = sbFlipPage.Duration = TimeSpan.FromMilliseconds(crtLeft);

            dbaMove.By = (double?)by;
            // Only a rightward move with needBackEasy gets the PowerEase curve; every other move
            // runs linearly. The easing is set on every call because the animation is shared.
            if (needBackEasy && by > 0)
            {

                PowerEase pwe = new PowerEase();
                pwe.Power = 6;
                pwe.EasingMode = EasingMode.EaseInOut;
                dbaMove.EasingFunction = pwe;



            }
            else
            {
                dbaMove.EasingFunction = null;
            }
            sbFlipPage.Begin();
        }

        #endregion
    }
}
