/*
 * Keeps the launcher's layout constants and runtime settings as static state, filled in two steps.
 * InitDefault creates the settings objects and key lists and applies fixed system values.
 * LoadSettings then asks the host for an XML settings document, copies its common values, and
 * builds the desktop and app pages and their bottom bars into the caller's lists. The launch data
 * for each button comes from a second host call, whose length-prefixed reply AnalyzeAppInfo
 * decodes. Other code reads the static properties afterwards, such as the key lists used by the
 * scriptable key handler and the calendar button that MakeCalendarImageSRC draws with today's
 * date.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Xml;
using System.IO;

namespace zalsafen
{
    public class PelrevoSettings
    {

        /// <summary>
        /// Must run before LoadSettings, because LoadSettings writes into CommonSet, BottomSet,
        /// MainListSet, CounterSet and the three key lists without creating them. Calling it again
        /// replaces all of them with fresh, empty objects.
        /// </summary>
        public static void InitDefault()
        {
            CommonSet = new CommonSettings();
            BottomSet = new BottomSettings();
            MainListSet = new MainListSettings();
            CounterSet = new CounterSettings();
            LockScreenKeycodes = new List<int>();
            HomeKeycodes = new List<int>();
            PowerKeycodes = new List<int>();
            // BottomBarHeight is taken from the info that UtilAPI returns for the bottom bar image
            // resource.
            BIInfo info =UtilAPI.GetBIInfoFromRes("/zalsafen;component/bottomBar.png", 1024.0, 83.0);
            BottomBarHeight = info.height;

            InitSysSettings();


        }

        /// <summary>
        /// True only when both flags are set. For example, IsInAppMode 1 with IsDragonInstalled 0
        /// gives false, so desktop mode is used, including for the start page chosen in
        /// LoadSettings.
        /// </summary>
        public static bool IsInAppMode
        {
            get { return CommonSet.IsInAppMode && CommonSet.IsDragonInstalled; }
        }

        public static bool IsDragonInstalled
        {
            get { return CommonSet.IsDragonInstalled; }
        }

        /// <summary>
        /// Parses a fixed comma-separated string in this order: start width, start height, then
        /// four flags where only "1" means true. The result is 1024 by 768, with full screen and
        /// wallpaper sync on and the other two flags off.
        /// </summary>
        public static void InitSysSettings()
        {
            string sRet = "1024,768,1,1,0,0";
            string[] strSplit = sRet.Split(',');

            SysSettings.StartWidth = Convert.ToInt32(strSplit[0]);
            SysSettings.StartHeight = Convert.ToInt32(strSplit[1]);
            SysSettings.IsFullScreenMode = (Convert.ToInt32(strSplit[2]) == 1);
            SysSettings.IsSyncWindowsPaper = (Convert.ToInt32(strSplit[3]) == 1);
            SysSettings.IsUseOwnExploer = (Convert.ToInt32(strSplit[4]) == 1);
            SysSettings.UseRClickAsShowMenu = (Convert.ToInt32(strSplit[5]) == 1);

        }

        // Main List buttons starts from this id
        public static int ListBtnStartID { get { return 1000; } }

        public static double SearchDarkOpacity { get { return 0.9; } }

        // 可见列宽
        public static double PerfectColumnPich { get { return 96; } }

        // 最小列宽
        public static double MinColumnPich { get { return 5; } }

        // 行距
        public static double PerfectRowPich { get { return 96; } }

        // 最小行距
        public static double MinRowPich { get { return 5; } }

        // TopBar 的高度（隐藏状态下）
        public static double TopBarHeight { get { return 0; } }
        public static double IntervalTopbarPageMgr { get { return 0; } }
        public static double PadTopTopbar { get { return 0; } }
        public static double PadLeftPage { get { return 96; } }
        public static double PadTopPage { get { return 10; } }

        public static double PadRightPage { get { return 96; } }

        // 底部距离
        public static double PadBottomPage { get { return 10; } }

        // ActionBar 的高度（隐藏状态下）
        public static double BottomBarHeight { get; set; }

        public static double IntervalPageMgrPageCounter { get { return 0.0; } }

        // PageMgr以及ActionBarmgr的间距
        public static double IntervalPageCounterBottomBar { get { return 10; } }

        public static double PageCounterHeight { get { return 10; } }

        // Ie部分实际占有的宽高
        public static double IeWidth { get; set; }
        /// <summary>
        /// IeWidth and IeHeight are set by LoadSettings from the size the host reports. IeWidth
        /// also decides the spacing of the bottom bar buttons.
        /// </summary>
        public static double IeHeight { get; set; }
        //修改图标大小  ------  调用这些静态变量的函数都要修改
        public static double ListItemImageWidth { get { return 48; } }
        public static double ListItemImageHeight { get { return 48; } }

        // ListItem的实际宽高,按照Page1的来
        public static double ListItemWidth { get; set; }
        /// <summary>
        /// ListItemWidth and ListItemHeight are copied from the first ButtonItem that LoadSettings
        /// creates while ListItemWidth is still 0, and are not changed for later items.
        /// </summary>
        public static double ListItemHeight { get; set; }

        // 计算出按行列排列时各Item之间的初始化的左右间距和上下间距
        public static double PageLeftPad { get; set; }
        public static double PageTopPad { get; set; }

        // 日历按钮
        public static ButtonItem CalendarBtn { get; set; }
        /// <summary>
        /// Holds the original image of the last button loaded with SpecialName "Calendar".
        /// MakeCalendarImageSRC draws the date over it.
        /// </summary>
        public static ImageSource CalendarImageSrc { get; set; }

        public static CommonSettings CommonSet { get; set; }
        public static MainListSettings MainListSet { get; set; }
        public static BottomSettings BottomSet { get; set; }
        public static CounterSettings CounterSet { get; set; }

        /// <summary>
        /// These lists are null until InitDefault runs and empty until LoadSettings fills them with
        /// fixed keycodes.
        /// </summary>
        public static List<int> LockScreenKeycodes { get; set; }
        public static List<int> HomeKeycodes { get; set; }
        public static List<int> PowerKeycodes { get; set; }

        public static double TopTimePaneHeight { get; set; }  // 顶部时间，仅androidUe

        public static string InnerHtmlPath { get; set; }
        public static string OuterHtmlPath { get; set; }

        public static string InnerSlPath { get; set; }

        // 字体颜色（原为黑色）
        public static Color ClrDesktopItemText { get; set; }
        /// <summary>
        /// Both text colours are set at the start of LoadSettings from UtilAPI colour ids.
        /// </summary>
        public static Color ClrBottomItemText { get; set; }


        // 从服务器返回的app信息中得到启动程序的参数（路径和启动时参数）
        public static void AnalyzeAppInfo(string sRet, ref AppInfo info)
        {
            // The reply holds three fields, each a 4-digit decimal length followed by that many
            // characters: type, path, then command. A reply of 10 characters or fewer leaves info
            // unchanged. A field shorter than its stated length makes Substring throw
            // ArgumentOutOfRangeException.
            if (sRet.Length <= 10) return;

            int iLen = 0;
            string result;
            int iPosition = 0;
            // Worked example: "00011" + "0004a/bc" + "0002-x" gives appType 1, then appPath "a/bc"
            // starting at position 9, then command "-x" starting at position 17.
            iLen = Convert.ToInt32(sRet.Substring(iPosition, 4));
            iPosition += 4;
            result = sRet.Substring(iPosition, iLen);
            info.appType = (AppType)Convert.ToInt32(result);

            iPosition += iLen;
            iLen = Convert.ToInt32(sRet.Substring(iPosition, 4));
            iPosition += 4;
            result = sRet.Substring(iPosition, iLen);
            info.appPath = result;

            iPosition += iLen;
            iLen = Convert.ToInt32(sRet.Substring(iPosition, 4));
            iPosition += 4;
            result = sRet.Substring(iPosition, iLen);
            info.command = result;
        }

        /// <summary>
        /// Joins the keycodes with commas and no trailing separator. For example, [36, 241] gives
        /// "36,241", and an empty list gives "".
        /// </summary>
        public static string MakeKeyString(List<int> list)
        {
            string strKeys = "";
            int iCnt = list.Count;
            for (int i = 0; i < iCnt; i++)
            {
                strKeys += list[i].ToString();
                if (i != iCnt - 1) strKeys += ",";
            }
            return strKeys;
        }

        /// <summary>
        /// Replaces the contents of the given list rather than returning a new one, so the property
        /// keeps the same list instance. An empty string splits into one empty entry, and
        /// Convert.ToInt32 then throws FormatException after the list has already been cleared.
        /// </summary>
        public static void MakeKeyList(List<int> list, string str)
        {
            string[] strSplit = str.Split(',');
            list.Clear();

            for (int i = 0; i < strSplit.Length; i++)
            {
                list.Add(Convert.ToInt32(strSplit[i]));
            }
        }

        /// <summary>
        /// Reads the host's settings XML in a single forward pass. Elements are found with
        /// ReadToFollowing in a fixed order, so they must appear in the document in that order.
        /// Pages are appended to listDesktop and listApp, and the bottom bar buttons to the two
        /// bottom lists, which are capped at BottomSet.MaxBtnsCount. The method returns true on
        /// every path that finishes, so bad input shows up as an exception instead.
        /// </summary>
        public static bool LoadSettings(ref List<ItemsPage> listDesktop, ref List<ItemsPage> listApp,
            ref List<ButtonItem> bottomListDesktop, ref List<ButtonItem> bottomListApp)
        {
            ClrDesktopItemText = UtilAPI.GetColorById(ColorID.TxtColorDesktop);
            ClrBottomItemText = UtilAPI.GetColorById(ColorID.TxtColorBottomBar);

            XmlReader oXMLReader;
            string strTmp = null;
            // The whole settings document arrives as one string from the host. A reply that is not
            // well-formed XML makes the reader throw while navigating.
            string sRet = UtilAPI.SendCommandToMfc("SLGetSettings");
            using (oXMLReader = XmlReader.Create(new StringReader(sRet)))
            {
                oXMLReader.ReadToDescendant("DesktopData");
                oXMLReader.ReadToDescendant("Settings");
                oXMLReader.ReadToDescendant("Common");

                // 读取ie的hwnd，根据这个窗口实际的大小设定底部按钮之间的间距
                Size szIeWnd = UtilAPI.MakeSize(UtilAPI.SendCommandToMfc("SLGetIeSize")); 
                // With IeWidth greater than 1100 the buttons are 96 apart, otherwise 48 apart. For
                // example, a 1024-wide window gets 48.
                IeWidth = szIeWnd.Width;
                IeHeight = szIeWnd.Height;
                if (IeWidth > 1100)
                {
                    BottomSet.BtnInterval = 96;
                }
                else
                {
                    BottomSet.BtnInterval = 48;
                }

                // 底部按钮及当前页码
                oXMLReader.ReadToDescendant("StartupBySl");

                // If an element is missing, ReadToFollowing moves to the end of the document and
                // the following ReadElementContent call fails. Each ReadElementContent call also
                // moves the reader past the element it read.
                oXMLReader.ReadToFollowing("IsInAppMode");
                CommonSet.IsInAppMode = (oXMLReader.ReadElementContentAsInt() > 0);
                oXMLReader.ReadToFollowing("IsDragonInstalled");
                CommonSet.IsDragonInstalled = (oXMLReader.ReadElementContentAsInt() > 0);
                
                oXMLReader.ReadToFollowing("ThemeId");
                CommonSet.ThemeId = oXMLReader.ReadElementContentAsInt();
                oXMLReader.ReadToFollowing("Wallpaper");
                CommonSet.Wallpaper = oXMLReader.ReadElementContentAsString();
                // Backslashes become forward slashes so these folders can be joined with "/" when
                // the button paths are built below.
                CommonSet.Wallpaper = CommonSet.Wallpaper.Replace("\\", "/");
                oXMLReader.ReadToFollowing("WallpaperApp");
                CommonSet.WallpaperApp = oXMLReader.ReadElementContentAsString();
                CommonSet.WallpaperApp = CommonSet.WallpaperApp.Replace("\\", "/");
                
                oXMLReader.ReadToFollowing("SlFolder");
                CommonSet.SlFolder = oXMLReader.ReadElementContentAsString();
                CommonSet.SlFolder = CommonSet.SlFolder.Replace("\\", "/");

                oXMLReader.ReadToFollowing("StartPageIndex");
                CommonSet.StartPageIndex = oXMLReader.ReadElementContentAsInt();
                oXMLReader.ReadToFollowing("DesktopCurrentPageIndex");
                CommonSet.DesktopCurrentPageIndex = oXMLReader.ReadElementContentAsInt();
                oXMLReader.ReadToFollowing("AppCurrentPageIndex");
                CommonSet.AppCurrentPageIndex = oXMLReader.ReadElementContentAsInt();

                // The double-click setting and the values below are fixed here and are not read
                // from the XML.
                CommonSet.DbClickAsHome = true;

                // After this, keycode 127 is the lock key, 234 and 27 are power keys, and 36 and
                // 241 are home keys, as used by MfcCommand2's KeyUp.
                strTmp = "127";
                MakeKeyList(LockScreenKeycodes, strTmp);
                strTmp = "234,27";
                MakeKeyList(PowerKeycodes, strTmp);
                strTmp = "36,241";
                MakeKeyList(HomeKeycodes, strTmp);

                MainListSet.ShakeSpeed = 130;
                MainListSet.ShakeDegree = 2;
                MainListSet.PressShakeDelay = 8;

                BottomSet.MaxBtnsCount = 8;

                CounterSet.Deameter = 6.5;
                CounterSet.TopOffset = -35;

                
                // One counter runs across desktop pages, the desktop bottom bar, app pages and the
                // app bottom bar, so every ButtonItem gets a distinct id. For example, three
                // buttons on the first desktop page get 1000 to 1002, and the next button gets
                // 1003.
                int iSgIndex = ListBtnStartID;
                int i = 0;
                strTmp = null;

                // The Desktop section is optional. If it is absent, listDesktop gets no pages
                // here, and the start page clamp at the end can then give -1.
                if ( oXMLReader.ReadToFollowing("Desktop") )
                {
                    oXMLReader.ReadToDescendant("Pages");
                    // A Page without an AppButton gives an empty page.
                    if (oXMLReader.ReadToDescendant("Page"))
                    {
                        do
                        {
                            ItemsPage page1 = new ItemsPage();
                            listDesktop.Add(page1);

                            // The subtree reader limits the search for buttons to the current Page
                            // element.
                            XmlReader oXmlSubPage = oXMLReader.ReadSubtree();
                            if (!oXmlSubPage.ReadToDescendant("AppButton"))
                            {
                                // continue in a do-while jumps to the loop condition, so the empty
                                // page is kept, the page counter still advances, and reading moves
                                // on to the next Page.
                                i += 1;
                                continue;
                            }
                            int j = 0;
                            do // 按钮
                            {
                                // Reset for each button so that a button without SpecialName does
                                // not keep the previous button's value.
                                strTmp = null;
                                AppInfo appInfo = new AppInfo();
                                // Reading each button through its own subtree means an optional
                                // element that is missing cannot be picked up from the next
                                // button.
                                XmlReader oXmlBtn = oXmlSubPage.ReadSubtree();
                                oXmlBtn.ReadToFollowing("BtnName");
                                string strName = oXmlBtn.ReadElementContentAsString();
                                oXmlBtn.ReadToFollowing("BindAppFolder");

                                string appFolder = oXmlBtn.ReadElementContentAsString();
                                appFolder = appFolder.Replace("\\", "/");

                                bool canDel = true;
                                // CanDel is optional and defaults to true. Only the value 0 makes
                                // the button non-deletable.
                                if (oXmlBtn.ReadToFollowing("CanDel"))
                                {
                                    canDel = !(oXmlBtn.ReadElementContentAsInt() == 0);
                                }

                                if (oXmlBtn.ReadToFollowing("SpecialName"))
                                {
                                    strTmp = oXmlBtn.ReadElementContentAsString();
                                }

                                //获取文件路径
                                string sRetInfo = UtilAPI.SendCommandToMfc2("SLGetAppInfo", appFolder);
                                AnalyzeAppInfo(sRetInfo, ref appInfo);
                                // The icon path is the relative folder plus ".png". AppFolder
                                // below is instead prefixed with SlFolder.
                                appInfo.iconPath = appFolder + ".png";
      
                                ButtonItem item = new ButtonItem(iSgIndex, strName, j, i, canDel, appInfo);
                                if (PelrevoSettings.ListItemWidth == 0)
                                {
                                    PelrevoSettings.ListItemWidth = item.Width;
                                    PelrevoSettings.ListItemHeight = item.Height;
                                }

                                page1.ListItems.Add(item);
                                // The item is added both to the page's item list and to its visual
                                // children.
                                page1.Children.Add(item);
                                
                                item.SpecialName = strTmp;
                                // If several buttons are named "Calendar", the last one loaded
                                // wins.
                                if (item.SpecialName == "Calendar")
                                {
                                    CalendarBtn = item;
                                    CalendarImageSrc = item.OrgBmpImage;
                                }

                                item.AppFolder = CommonSet.SlFolder + "/" + appFolder;

                                iSgIndex += 1;
                                j += 1;
                                // Closing the button's subtree reader leaves the page reader at
                                // the end of that AppButton, which ReadToNextSibling needs in
                                // order to reach the next button.
                                oXmlBtn.Close();
                            }
                            while (oXmlSubPage.ReadToNextSibling("AppButton"));
                            i += 1;
                        }
                        while (oXMLReader.ReadToNextSibling("Page"));
                    }

                    // Guarantees at least one desktop page when the Desktop section exists.
                    if (listDesktop.Count == 0)
                    {
                        ItemsPage page1 = new ItemsPage();
                        listDesktop.Add(page1);
                    }

                    oXMLReader.ReadToFollowing("BottomBar");
                    bool b1 = oXMLReader.ReadToDescendant("AppButton");
                    if (b1)
                    {
                        int j = 0;
                        do // 按钮
                        {
                            AppInfo appInfo = new AppInfo();
                            
                            XmlReader oXmlBtn = oXMLReader.ReadSubtree();
                            
                            oXmlBtn.ReadToFollowing("BtnName");
                            string strName = oXmlBtn.ReadElementContentAsString();
                            oXmlBtn.ReadToFollowing("BindAppFolder");
                            string appFolder = oXmlBtn.ReadElementContentAsString();

                            //修改模拟盘路径标示
                            appFolder = appFolder.Replace("\\", "/");

                            bool canDel = true;
                            if (oXmlBtn.ReadToFollowing("CanDel"))
                            {
                                canDel = !(oXmlBtn.ReadElementContentAsInt() == 0);
                            }

                            //获取文件路径
                            string sRetInfo = UtilAPI.SendCommandToMfc2("SLGetAppInfo", appFolder);
                            AnalyzeAppInfo(sRetInfo, ref appInfo);
                            appInfo.iconPath = appFolder + ".png";

                            // Bottom bar buttons are built with page index 0. Their position
                            // counter j starts at 0 again for each bar.
                            ButtonItem item = new ButtonItem(iSgIndex, strName, j, 0, canDel, appInfo);
                            if (PelrevoSettings.ListItemWidth == 0)
                            {
                                PelrevoSettings.ListItemWidth = item.Width;
                                PelrevoSettings.ListItemHeight = item.Height;
                            }

                            // Bottom bar buttons do not read SpecialName, so they get none.
                            item.SpecialName = null;

                            item.AppFolder = CommonSet.SlFolder + "/" + appFolder;
                            // Buttons beyond MaxBtnsCount (8) are dropped, but they still use up
                            // an id from iSgIndex. The count includes any items the caller's list
                            // already held.
                            if (bottomListDesktop.Count < BottomSet.MaxBtnsCount)
                            {
                                bottomListDesktop.Add(item);
                            }

                            iSgIndex += 1;
                            j += 1;
                            oXmlBtn.Close();
                        }
                        while (oXMLReader.ReadToNextSibling("AppButton"));
                    }
                }

                // The App section is parsed in the same way as Desktop, into listApp and
                // bottomListApp, and continues the same id counter.
                if (oXMLReader.ReadToFollowing("App") )
                {
                    oXMLReader.ReadToDescendant("Pages");
                    if (oXMLReader.ReadToDescendant("Page"))
                    {
                        do
                        {
                            ItemsPage page1 = new ItemsPage();
                            listApp.Add(page1);

                            XmlReader oXmlSubPage = oXMLReader.ReadSubtree();
                            if (!oXmlSubPage.ReadToDescendant("AppButton"))
                            {
                                i += 1;
                                continue;
                            }
                            int j = 0;
                            do // 按钮
                            {
                                strTmp = null;
                                AppInfo appInfo = new AppInfo();
                                XmlReader oXmlBtn = oXmlSubPage.ReadSubtree();
                                oXmlBtn.ReadToFollowing("BtnName");
                                string strName = oXmlBtn.ReadElementContentAsString();
                                oXmlBtn.ReadToFollowing("BindAppFolder");

                                string appFolder = oXmlBtn.ReadElementContentAsString();
                                appFolder = appFolder.Replace("\\", "/");

                                bool canDel = true;
                                if (oXmlBtn.ReadToFollowing("CanDel"))
                                {
                                    canDel = !(oXmlBtn.ReadElementContentAsInt() == 0);
                                }

                                if (oXmlBtn.ReadToFollowing("SpecialName"))
                                {
                                    strTmp = oXmlBtn.ReadElementContentAsString();
                                }

                                //获取文件路径
                                string sRetInfo = UtilAPI.SendCommandToMfc2("SLGetAppInfo", appFolder);
                                AnalyzeAppInfo(sRetInfo, ref appInfo);
                                appInfo.iconPath = appFolder + ".png";

                                ButtonItem item = new ButtonItem(iSgIndex, strName, j, i, canDel, appInfo);
                                if (PelrevoSettings.ListItemWidth == 0)
                                {
                                    PelrevoSettings.ListItemWidth = item.Width;
                                    PelrevoSettings.ListItemHeight = item.Height;
                                }

                                page1.ListItems.Add(item);
                                page1.Children.Add(item);

                                item.SpecialName = strTmp;
                                if (item.SpecialName == "Calendar")
                                {
                                    CalendarBtn = item;
                                    CalendarImageSrc = item.OrgBmpImage;
                                }

                                item.AppFolder = CommonSet.SlFolder + "/" + appFolder;

                                iSgIndex += 1;
                                j += 1;
                                oXmlBtn.Close();
                            }
                            while (oXmlSubPage.ReadToNextSibling("AppButton"));
                            i += 1;
                        }
                        while (oXMLReader.ReadToNextSibling("Page"));
                    }

                    // Guarantees at least one app page when the App section exists.
                    if (listApp.Count == 0)
                    {
                        ItemsPage page1 = new ItemsPage();
                        listApp.Add(page1);
                    }

                    oXMLReader.ReadToFollowing("BottomBar");
                    bool b1 = oXMLReader.ReadToDescendant("AppButton");
                    if (b1)
                    {
                        int j = 0;
                        do // 按钮
                        {

                            AppInfo appInfo = new AppInfo();
                            
                            XmlReader oXmlBtn = oXMLReader.ReadSubtree();
                            
                            oXmlBtn.ReadToFollowing("BtnName");
                            string strName = oXmlBtn.ReadElementContentAsString();
                            oXmlBtn.ReadToFollowing("BindAppFolder");
                            string appFolder = oXmlBtn.ReadElementContentAsString();

                            //修改模拟盘路径标示
                            appFolder = appFolder.Replace("\\", "/");

                            bool canDel = true;
                            if (oXmlBtn.ReadToFollowing("CanDel"))
                            {
                                canDel = !(oXmlBtn.ReadElementContentAsInt() == 0);
                            }

                            //获取文件路径
                            string sRetInfo = UtilAPI.SendCommandToMfc2("SLGetAppInfo", appFolder);
                            AnalyzeAppInfo(sRetInfo, ref appInfo);
                            appInfo.iconPath = appFolder + ".png";

                            ButtonItem item = new ButtonItem(iSgIndex, strName, j, 0, canDel, appInfo);
                            if (PelrevoSettings.ListItemWidth == 0)
                            {
                                PelrevoSettings.ListItemWidth = item.Width;
                                PelrevoSettings.ListItemHeight = item.Height;
                            }

                            item.SpecialName = null;

                            item.AppFolder = CommonSet.SlFolder + "/" + appFolder;
                            if (bottomListApp.Count < BottomSet.MaxBtnsCount)
                            {
                                bottomListApp.Add(item);
                            }


                            iSgIndex += 1;
                            j += 1;
                            oXmlBtn.Close();
                        }
                        while (oXMLReader.ReadToNextSibling("AppButton"));
                    }
                }
            }

            // The saved StartPageIndex is overwritten by the current page index of the shown
            // mode, then clamped to the last page. For example, index 5 with 3 pages becomes 2.
            // Clamping only happens at the top, so a negative index stays unchanged.
            CommonSet.StartPageIndex = IsInAppMode ? 
                CommonSet.AppCurrentPageIndex : CommonSet.DesktopCurrentPageIndex;
            // The shown mode is the IsInAppMode property, which also checks IsDragonInstalled.
            int countPages = listDesktop.Count;
            // For example, app mode with 4 app pages and 9 desktop pages clamps against 4,
            // whatever the desktop count is.
            if (IsInAppMode) countPages = listApp.Count;
            if (CommonSet.StartPageIndex >= countPages)
            {
                CommonSet.StartPageIndex = countPages-1;
            }
            return true;
        }

        /// <summary>
        /// Draws the calendar button's original image on a canvas, with the current culture's
        /// weekday name in small white text and the day of the month in large dark text below it,
        /// then renders the canvas into a bitmap. Returns null when no button with SpecialName
        /// "Calendar" was loaded.
        /// </summary>
        public static WriteableBitmap MakeCalendarImageSRC()
        {
            ButtonItem btn = CalendarBtn;
            if (btn == null) return null;
            Image img = new Image();
            // The canvas and text take their size from the button's bound image, so the result
            // matches the icon it replaces.
            double width = btn.BindImage.Width;
            double height = btn.BindImage.Height;

            img.Width = width;
            img.Height = height;

            img.Source = CalendarImageSrc;

            //create text block object
            Canvas cvtmp = new Canvas();
            cvtmp.Width = width;
            cvtmp.Height = height;
            RowDefinition row1 = new RowDefinition();
            row1.Height = new GridLength(1, GridUnitType.Star);
            RowDefinition row2 = new RowDefinition();
            row2.Height = new GridLength(1, GridUnitType.Star);

            TextBlock txtblk2 = new TextBlock();
            txtblk2.Width = width;
            txtblk2.TextWrapping = TextWrapping.Wrap;
            txtblk2.TextAlignment = TextAlignment.Center;
            txtblk2.FontFamily = new FontFamily("Trebuchet MS");
            txtblk2.FontSize = 12;
            txtblk2.Margin = new Thickness(0, 3, 0, 0);
            txtblk2.Foreground = new SolidColorBrush(Colors.White);

            TextBlock txtblk = new TextBlock();
            txtblk.Width = width;
            txtblk.TextWrapping = TextWrapping.Wrap;
            txtblk.TextAlignment = TextAlignment.Center;
            txtblk.FontWeight = FontWeights.ExtraBold;
            txtblk.FontSize = 48;
            txtblk.Foreground = new SolidColorBrush(Color.FromArgb(255, 60, 60, 60));


            cvtmp.Children.Add(img);
            cvtmp.Children.Add(txtblk2);
            cvtmp.Children.Add(txtblk);

            int num = DateTime.Now.Day;
            string dayOfWeek;
            // DayOfWeek counts from Sunday as 0, which matches the order of DayNames. For example,
            // on a Wednesday the index is 3 and the name is in the current culture's language.
            dayOfWeek = CultureInfo.CurrentCulture.DateTimeFormat.DayNames[(int)DateTime.Now.DayOfWeek];

            txtblk.Text = num.ToString();
            txtblk2.Text = dayOfWeek;
            // Shifts the day number down by the weekday text's current ActualHeight minus 4, so
            // the two lines sit close together.
            txtblk.Margin = new Thickness(0, txtblk2.ActualHeight - 4, 0, 0);
            // WriteableBitmap renders the canvas together with its image and both text blocks.
            // Passing null as the transform renders them without any scaling or offset.
            WriteableBitmap wtBmp = new WriteableBitmap(cvtmp, null);

            return wtBmp;



        }


    }
}
