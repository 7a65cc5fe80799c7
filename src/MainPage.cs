using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml;

namespace zalsafen
{
    /// <summary>
    /// The plug-in's root. Each mode (desktop and app mode) has a page manager with its own page
    /// counter and bottom bar; they, the loading ring and the rotate button are direct children of
    /// LayoutRoot, placed by Margin. Only the panels of the mode shown now are visible.
    /// </summary>
    public class MainPage : UserControl
    {
        #region 成员变量
        private const string defaultPaper = "/zalsafen;component/wallpaper_default.png";
        // Width of the bands at the left and right edges of the page strip where a dragged button
        // crosses to the page before or after.
        private const double crossBandWidth = 40;

        private RotateButton btnRotate;
        // The step of the drag in progress, compared with the next one.
        private AnimateArg argLast;

        public static MainPage MainWnd { get; set; }
        public static PageManager pageMgrDesktop;
        public static PageManager pageMgrApp;
        public static CircleProgress UiPrg { get; set; }
        public static MainState State { get; set; }

        public Canvas LayoutRoot { get; set; }

        /// <summary>
        /// The panels of the mode shown now, which PelrevoSettings.IsInAppMode names.
        /// </summary>
        public static PageManager UiPageManager
        {
            get
            {
                return PelrevoSettings.IsInAppMode ? pageMgrApp : pageMgrDesktop;
            }
        }
        public static PagesCounter UiPageCounter
        {
            get
            {
                return UiPageManager.BindCounter;
            }
        }
        public static BottomTaskbar UiBottomBar
        {
            get
            {
                return UiPageManager.BindBottomBar;
            }
        }
        #endregion

        public MainPage()
        {
            MainWnd = this;
            State = MainState.Unknown;
            PelrevoSettings.InitDefault();
            DataCommon.InitDefault();
            List<ItemsPage> listDesktop = new List<ItemsPage>();
            List<ItemsPage> listApp = new List<ItemsPage>();
            List<ButtonItem> bottomListDesktop = new List<ButtonItem>();
            List<ButtonItem> bottomListApp = new List<ButtonItem>();
            PelrevoSettings.LoadSettings(ref listDesktop, ref listApp, ref bottomListDesktop, ref bottomListApp);
            // Reads ShakeSpeed, which LoadSettings sets.
            AnimationsHelper.Init();

            this.LayoutRoot = new Canvas();
            this.Content = this.LayoutRoot;
            pageMgrDesktop = this.CreatePageManager(listDesktop, bottomListDesktop);
            pageMgrApp = this.CreatePageManager(listApp, bottomListApp);
            foreach (PageManager mgr in new PageManager[] { pageMgrDesktop, pageMgrApp })
            {
                this.LayoutRoot.Children.Add(mgr);
                this.LayoutRoot.Children.Add(mgr.BindCounter);
                this.LayoutRoot.Children.Add(mgr.BindBottomBar);
            }

            if (PelrevoSettings.CalendarBtn != null)
            {
                PelrevoSettings.CalendarBtn.UpadteImageSRC(PelrevoSettings.MakeCalendarImageSRC());
            }

            // The ring spins from its creation until HideLoading.
            UiPrg = new CircleProgress();
            this.LayoutRoot.Children.Add(UiPrg);

            this.btnRotate = new RotateButton("Switch mode");
            this.btnRotate.SetBtnImages(UtilAPI.GetBIInfoFromRes("/zalsafen;component/rotate_out.png", 24, 24),
                                        UtilAPI.GetBIInfoFromRes("/zalsafen;component/rotate_in.png", 24, 24),
                                        UtilAPI.GetBIInfoFromRes("/zalsafen;component/rotate_pressed.png", 24, 24));
            this.LayoutRoot.Children.Add(this.btnRotate);

            // The shown mode opens on StartPageIndex, the other on the page it was left on.
            pageMgrDesktop.CurrentPageIndex = PelrevoSettings.CommonSet.DesktopCurrentPageIndex;
            pageMgrApp.CurrentPageIndex = PelrevoSettings.CommonSet.AppCurrentPageIndex;
            UiPageManager.CurrentPageIndex = PelrevoSettings.CommonSet.StartPageIndex;
            this.ShowMode(pageMgrDesktop, !PelrevoSettings.IsInAppMode);
            this.ShowMode(pageMgrApp, PelrevoSettings.IsInAppMode);
            this.PaintWallpaper();
            this.DoResize(PelrevoSettings.IeWidth, PelrevoSettings.IeHeight);
        }

        #region 布局
        private PageManager CreatePageManager(List<ItemsPage> pages, List<ButtonItem> bottomItems)
        {
            PageManager mgr = new PageManager();
            mgr.BindCounter = new PagesCounter();
            mgr.BindCounter.CellClicked += new EventHandler<CounterEvent>(PagesCounter_CellClicked);
            mgr.BindBottomBar = new BottomTaskbar();
            mgr.BindBottomBar.Background = new ImageBrush()
            {
                ImageSource = new BitmapImage(new Uri("/zalsafen;component/bottomBar.png", UriKind.Relative)),
                Stretch = Stretch.Fill
            };

            foreach (ItemsPage page in pages)
            {
                mgr.AddTailPage(page);
            }
            foreach (ButtonItem item in PageItems(mgr))
            {
                this.InitItemEvent(item);
            }
            // Bottom buttons look as BottomTaskbar.AddDraingItem makes them.
            foreach (ButtonItem item in bottomItems)
            {
                item.InitInvertedShadow();
                item.ShowInvertedShadow();
                item.TextTitle.Foreground = new SolidColorBrush(PelrevoSettings.ClrBottomItemText);
                mgr.BindBottomBar.ListItems.Add(item);
                mgr.BindBottomBar.Children.Add(item);
                this.InitItemEvent(item);
            }
            return mgr;
        }

        private static IEnumerable<ButtonItem> PageItems(PageManager mgr)
        {
            foreach (ItemsPage page in mgr.PageContainer.Children)
            {
                foreach (ButtonItem item in page.ListItems)
                {
                    yield return item;
                }
            }
        }

        private void ShowMode(PageManager mgr, bool show)
        {
            Visibility visibility = show ? Visibility.Visible : Visibility.Collapsed;
            mgr.Visibility = visibility;
            mgr.BindCounter.Visibility = visibility;
            mgr.BindBottomBar.Visibility = visibility;
        }

        /// <summary>
        /// Top to bottom: the top bar, the page manager (it takes the height that the rest leave),
        /// the page counter's row and the bottom bar. The dots sit CounterSet.TopOffset above the
        /// bottom bar, over its buttons, which rise out of the bar.
        /// </summary>
        public void DoResize(double cx, double cy)
        {
            this.Width = cx;
            this.Height = cy;
            this.LayoutRoot.Width = cx;
            this.LayoutRoot.Height = cy;

            double yPageMgr = PelrevoSettings.PadTopTopbar + PelrevoSettings.TopBarHeight + PelrevoSettings.IntervalTopbarPageMgr;
            double cyPageMgr = cy - yPageMgr - PelrevoSettings.IntervalPageMgrPageCounter - PelrevoSettings.PageCounterHeight
                - PelrevoSettings.IntervalPageCounterBottomBar - PelrevoSettings.BottomBarHeight;
            double yBottomBar = yPageMgr + cyPageMgr + PelrevoSettings.IntervalPageMgrPageCounter
                + PelrevoSettings.PageCounterHeight + PelrevoSettings.IntervalPageCounterBottomBar;
            double yCounter = yBottomBar + PelrevoSettings.CounterSet.TopOffset;
            foreach (PageManager mgr in new PageManager[] { pageMgrDesktop, pageMgrApp })
            {
                mgr.Margin = new Thickness(0, yPageMgr, 0, 0);
                mgr.DoResize(cx, cyPageMgr);
                mgr.BindCounter.Margin = new Thickness(0, yCounter, 0, 0);
                mgr.BindCounter.DoResize(cx, PelrevoSettings.CounterSet.Deameter);
                mgr.BindBottomBar.Margin = new Thickness(0, yBottomBar, 0, 0);
                mgr.BindBottomBar.DoResize(cx, PelrevoSettings.BottomBarHeight);
            }
            UiPrg.Margin = new Thickness((cx - UiPrg.Width) / 2, (cy - UiPrg.Height) / 2, 0, 0);
            this.btnRotate.Margin = new Thickness(cx - this.btnRotate.Width - 10,
                yCounter + (PelrevoSettings.CounterSet.Deameter - this.btnRotate.Height) / 2, 0, 0);

            // PageManager.ReAssignItems may have added pages.
            this.SyncCounterAndPagesEx(pageMgrDesktop, pageMgrDesktop.BindCounter);
            this.SyncCounterAndPagesEx(pageMgrApp, pageMgrApp.BindCounter);
        }

        /// <summary>
        /// One counter cell per page, the lit one at the current page, and every page's PageIndex at
        /// its place in the strip (a page after a deleted one keeps a stale index until then).
        /// </summary>
        public void SyncCounterAndPagesEx(PageManager mgr, PagesCounter counter)
        {
            while (counter.CellCount < mgr.PageCount)
            {
                counter.AddTail();
            }
            while (counter.CellCount > mgr.PageCount)
            {
                counter.RemoveTail();
            }
            for (int i = 0; i < mgr.PageCount; i++)
            {
                mgr.GetPage(i).PageIndex = i;
            }
            counter.CurrentIndex = mgr.CurrentPageIndex;
        }

        public void SyncCounterAndPages()
        {
            this.SyncCounterAndPagesEx(UiPageManager, UiPageCounter);
        }

        /// <summary>
        /// The event can carry -1 or CellCount, so the page is clamped.
        /// </summary>
        void PagesCounter_CellClicked(object sender, CounterEvent e)
        {
            int index = Math.Max(0, Math.Min(e.CellIndex, UiPageManager.PageCount - 1));
            UiPageManager.SwitchToPage(index);
        }
        #endregion

        #region 按钮事件
        public void InitItemEvent(ButtonItem item)
        {
            item.ItemLButtonDown += new EventHandler<ItemEvent>(Item_LButtonDown);
            item.ItemLButtonUp += new EventHandler<ItemEvent>(Item_LButtonUp);
            item.ItemMouseMove += new EventHandler<ItemEvent>(Item_MouseMove);
            item.ItemRemove += new EventHandler<ItemEvent>(Item_Remove);
        }

        /// <summary>
        /// A press starts afresh: no step of an earlier drag is compared with the next.
        /// </summary>
        void Item_LButtonDown(object sender, ItemEvent e)
        {
            this.argLast = null;
        }

        /// <summary>
        /// In edit mode a release ends the drag: the button settles in its slot (one left on
        /// LayoutRoot joins the shown page first). Otherwise a click asks the host to run the app,
        /// and the buttons fly out; a release that ends a swipe of the page strip, or comes while
        /// the buttons fly, is no click.
        /// </summary>
        void Item_LButtonUp(object sender, ItemEvent e)
        {
            ButtonItem item = e.BindItem;
            if (AnimationsHelper.IsShakingItems)
            {
                if (item.ItemType == ListItemType.Other)
                {
                    UiPageManager.CurrentPageItems.AddDraingItem(item);
                }
                (item.Parent as BaseCanvas).RestoreItem(item.ItemIndex);
                this.argLast = null;
                return;
            }
            if (!UiPageManager.IsInNormalState || State != MainState.Idle)
            {
                return;
            }
            UtilAPI.SendCommandToMfc2("RunApp", UtilAPI.GetCommandString(item));
            UiPageManager.CurrentPageItems.FlyOut();
            UiBottomBar.FlyOut();
        }

        /// <summary>
        /// One step of a drag in edit mode. Where the button's centre lies (page strip, its edge
        /// bands, bottom bar) and where the button is give the step; a step equal to the one before
        /// does nothing.
        /// </summary>
        void Item_MouseMove(object sender, ItemEvent e)
        {
            ButtonItem item = e.BindItem;
            ItemsPage page = item.Parent as ItemsPage;
            BottomTaskbar bar = UiBottomBar;
            AnimateArea area = this.GetAnimateArea();
            Rect rc = UtilAPI.GetRcToMainPage(item);
            Point pt = new Point(rc.X + rc.Width / 2, rc.Y + rc.Height / 2);

            AnimateArg arg = new AnimateArg();
            arg.itemDraging = item;
            if (item.ItemType == ListItemType.PageItem)
            {
                arg.panelIn = page;
                if (area.areaBottom.Contains(pt))
                {
                    arg.resortType = ResortType.PageToBottomBar;
                    arg.panelIn = bar;
                }
                else if (area.areaCrossPre.Contains(pt))
                {
                    arg.resortType = ResortType.CrossPageToPre;
                }
                else if (area.areaCrossNext.Contains(pt))
                {
                    arg.resortType = ResortType.CrossPageToNext;
                }
                else if (area.areaPage.Contains(pt))
                {
                    arg.resortType = ResortType.InPage;
                    arg.dropItemIndex = page.GetCellIndex(item);
                }
            }
            else if (item.ItemType == ListItemType.BottomItem)
            {
                arg.panelIn = bar;
                if (area.areaBottom.Contains(pt))
                {
                    arg.resortType = ResortType.InBottomBar;
                    arg.dropItemIndex = bar.GetCellIndex(item);
                }
                else if (area.areaPage.Contains(pt))
                {
                    arg.resortType = ResortType.BottomBarToPage;
                    arg.panelIn = UiPageManager.CurrentPageItems;
                }
            }
            if (arg.IsEqual(this.argLast))
            {
                return;
            }
            this.argLast = arg;

            switch (arg.resortType)
            {
                case ResortType.InPage:
                    page.ResortItems(item.ItemIndex, arg.dropItemIndex);
                    break;
                case ResortType.InBottomBar:
                    bar.ResortItems(item.ItemIndex, arg.dropItemIndex);
                    break;
                case ResortType.PageToBottomBar:
                    // AddDraingItem needs room in the bar.
                    if (!bar.IsFull())
                    {
                        page.RemoveDragingItem(item);
                        bar.AddDraingItem(item);
                    }
                    break;
                case ResortType.BottomBarToPage:
                    bar.RemoveDragingItem(item);
                    UiPageManager.CurrentPageItems.AddDraingItem(item);
                    break;
                case ResortType.CrossPageToPre:
                case ResortType.CrossPageToNext:
                    int toPage = UiPageManager.CurrentPageIndex + (arg.resortType == ResortType.CrossPageToNext ? 1 : -1);
                    if (toPage >= 0 && toPage < UiPageManager.PageCount)
                    {
                        page.RemoveDragingItem(item);
                        UiPageManager.SwitchToPage(toPage);
                        UiPageManager.CurrentPageItems.AddDraingItem(item);
                    }
                    break;
            }
            // A full page hands its last button on, which can add a page.
            this.SyncCounterAndPages();
        }

        /// <summary>
        /// The areas of the shown mode on LayoutRoot: the page strip with a band at each edge, and
        /// all below the strip for the bottom bar, whose buttons rise out of the bar.
        /// </summary>
        private AnimateArea GetAnimateArea()
        {
            Rect rcPage = UtilAPI.GetRcToMainPage(UiPageManager);
            AnimateArea area = new AnimateArea();
            area.areaPage = rcPage;
            area.areaCrossPre = new Rect(rcPage.X, rcPage.Y, crossBandWidth, rcPage.Height);
            area.areaCrossNext = new Rect(rcPage.X + rcPage.Width - crossBandWidth, rcPage.Y, crossBandWidth, rcPage.Height);
            area.areaBottom = new Rect(rcPage.X, rcPage.Y + rcPage.Height, rcPage.Width, this.Height - rcPage.Y - rcPage.Height);
            return area;
        }

        /// <summary>
        /// The close badge: the button leaves its page or bar, and the host is told.
        /// </summary>
        void Item_Remove(object sender, ItemEvent e)
        {
            ButtonItem item = e.BindItem;
            // The badge kept the capture for this handler.
            item.ImageClose.ReleaseMouseCapture();
            if (item.ItemType == ListItemType.PageItem)
            {
                (item.Parent as ItemsPage).RemoveItem(item.ItemIndex);
            }
            else if (item.ItemType == ListItemType.BottomItem)
            {
                (item.Parent as BottomTaskbar).RemoveItem(item.ItemIndex);
            }
            UtilAPI.SendCommandToMfc3("RemoveItem", item.AppFolder, Convert.ToInt32(item.BindAppInfo.appType).ToString());
            this.SyncCounterAndPages();
        }
        #endregion

        #region 宿主命令
        public static void HideLoading()
        {
            UiPrg.Stop();
            UiPrg.Visibility = Visibility.Collapsed;
            EnterMode();
        }

        /// <summary>
        /// The shown page and bar make their entry, and the buttons take clicks.
        /// </summary>
        private static void EnterMode()
        {
            UiPageManager.CurrentPageItems.DoFly();
            UiBottomBar.DoFly();
            State = MainState.Idle;
        }

        /// <summary>
        /// The app that a click ran has ended: the buttons fly back, and the bar's FlyIn sets Idle.
        /// </summary>
        public static void DoAppExitEffect()
        {
            UiPageManager.CurrentPageItems.FlyIn();
            UiBottomBar.FlyIn();
        }

        public static void HomePressed()
        {
            if (AnimationsHelper.IsShakingItems)
            {
                AnimationsHelper.StopShakeItems();
            }
            else
            {
                UiPageManager.SwitchToPage(0);
            }
        }

        /// <summary>
        /// Flips between desktop and app mode. Without Dragon installed IsInAppMode stays false,
        /// and the desktop stays.
        /// </summary>
        public void StartRotatePage()
        {
            AnimationsHelper.StopShakeItems();
            PageManager mgrShown = UiPageManager;
            PelrevoSettings.CommonSet.IsInAppMode = !PelrevoSettings.CommonSet.IsInAppMode;
            if (UiPageManager == mgrShown)
            {
                return;
            }
            this.ShowMode(mgrShown, false);
            this.ShowMode(UiPageManager, true);
            this.PaintWallpaper();
            EnterMode();
        }

        public void ChangeBackground(string paper, string paperApp)
        {
            PelrevoSettings.CommonSet.Wallpaper = paper.Replace("\\", "/");
            PelrevoSettings.CommonSet.WallpaperApp = paperApp.Replace("\\", "/");
            this.PaintWallpaper();
        }

        public void SetDefaultPaper()
        {
            this.ChangeBackground(defaultPaper, defaultPaper);
        }

        private void PaintWallpaper()
        {
            string paper = PelrevoSettings.IsInAppMode ? PelrevoSettings.CommonSet.WallpaperApp : PelrevoSettings.CommonSet.Wallpaper;
            this.LayoutRoot.Background = new ImageBrush()
            {
                ImageSource = new BitmapImage(new Uri(paper, UriKind.Relative)),
                Stretch = Stretch.UniformToFill
            };
        }

        /// <summary>
        /// Asks the host again for the two title colours of the theme, repaints every title and
        /// saves.
        /// </summary>
        public void SetCustomTheme(int themeId)
        {
            PelrevoSettings.CommonSet.ThemeId = themeId;
            PelrevoSettings.ClrDesktopItemText = UtilAPI.GetColorById(ColorID.TxtColorDesktop);
            PelrevoSettings.ClrBottomItemText = UtilAPI.GetColorById(ColorID.TxtColorBottomBar);
            foreach (PageManager mgr in new PageManager[] { pageMgrDesktop, pageMgrApp })
            {
                foreach (ButtonItem item in PageItems(mgr))
                {
                    item.TextTitle.Foreground = new SolidColorBrush(PelrevoSettings.ClrDesktopItemText);
                }
                foreach (ButtonItem item in mgr.BindBottomBar.ListItems)
                {
                    item.TextTitle.Foreground = new SolidColorBrush(PelrevoSettings.ClrBottomItemText);
                }
            }
            SaveData(true);
        }

        /// <summary>
        /// Ends any press or drag in progress.
        /// </summary>
        public void DoResetAllUiElements()
        {
            UiPageManager.DoReset();
            foreach (ButtonItem item in PageItems(UiPageManager))
            {
                item.DoReset();
            }
            foreach (ButtonItem item in UiBottomBar.ListItems)
            {
                item.DoReset();
            }
        }
        #endregion

        #region 保存
        /// <summary>
        /// The layout as the XML that PelrevoSettings.LoadSettings reads back; with saveToHost the
        /// host is also given it to keep.
        /// </summary>
        public static string SaveData(bool saveToHost)
        {
            CommonSettings set = PelrevoSettings.CommonSet;
            StringBuilder xml = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(xml, new XmlWriterSettings() { Indent = true, OmitXmlDeclaration = true }))
            {
                writer.WriteStartElement("DesktopData");
                writer.WriteStartElement("Settings");
                writer.WriteStartElement("Common");
                // In the order LoadSettings reads them.
                writer.WriteStartElement("StartupBySl");
                writer.WriteElementString("IsInAppMode", set.IsInAppMode ? "1" : "0");
                writer.WriteElementString("IsDragonInstalled", set.IsDragonInstalled ? "1" : "0");
                writer.WriteElementString("ThemeId", set.ThemeId.ToString());
                writer.WriteElementString("Wallpaper", set.Wallpaper);
                writer.WriteElementString("WallpaperApp", set.WallpaperApp);
                writer.WriteElementString("SlFolder", set.SlFolder);
                writer.WriteElementString("StartPageIndex", UiPageManager.CurrentPageIndex.ToString());
                writer.WriteElementString("DesktopCurrentPageIndex", pageMgrDesktop.CurrentPageIndex.ToString());
                writer.WriteElementString("AppCurrentPageIndex", pageMgrApp.CurrentPageIndex.ToString());
                writer.WriteEndElement();
                writer.WriteEndElement();
                WriteMode(writer, "Desktop", pageMgrDesktop);
                WriteMode(writer, "App", pageMgrApp);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
            string data = xml.ToString();
            if (saveToHost)
            {
                UtilAPI.SendCommandToMfc2("SaveSettings", data);
            }
            return data;
        }

        private static void WriteMode(XmlWriter writer, string name, PageManager mgr)
        {
            writer.WriteStartElement(name);
            writer.WriteStartElement("Pages");
            foreach (ItemsPage page in mgr.PageContainer.Children)
            {
                // An empty page is not kept.
                if (page.IsEmpty())
                {
                    continue;
                }
                writer.WriteStartElement("Page");
                foreach (ButtonItem item in page.ListItems)
                {
                    WriteButton(writer, item);
                }
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
            writer.WriteStartElement("BottomBar");
            foreach (ButtonItem item in mgr.BindBottomBar.ListItems)
            {
                WriteButton(writer, item);
            }
            writer.WriteEndElement();
            writer.WriteEndElement();
        }

        /// <summary>
        /// LoadSettings puts SlFolder in front of the folder; the file keeps it relative.
        /// </summary>
        private static void WriteButton(XmlWriter writer, ButtonItem item)
        {
            string folder = item.AppFolder;
            string slFolder = PelrevoSettings.CommonSet.SlFolder + "/";
            if (folder.StartsWith(slFolder))
            {
                folder = folder.Substring(slFolder.Length);
            }
            writer.WriteStartElement("AppButton");
            writer.WriteElementString("BtnName", item.ItemText);
            writer.WriteElementString("BindAppFolder", folder);
            writer.WriteElementString("CanDel", item.CanDelete ? "1" : "0");
            if (item.SpecialName != null)
            {
                writer.WriteElementString("SpecialName", item.SpecialName);
            }
            writer.WriteEndElement();
        }
        #endregion
    }
}
