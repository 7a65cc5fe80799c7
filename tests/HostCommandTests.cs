using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Xunit;

namespace zalsafen.Tests
{
    /// <summary>The commands of the host's page script (PelrevoScriptableManagedType).</summary>
    public class HostCommandTests
    {
        /// <summary>
        /// Writes an app file with only Type and Path and an empty Command. The tests give Type 0
        /// to apps that belong on desktop pages and 2 to one that belongs on the app pages.
        /// </summary>
        private static void WriteApp(string folder, string name, int type, string path)
        {
            File.WriteAllText(Path.Combine(folder, "apps", name + ".xml"),
                "<AppInfo><Type>" + type + "</Type><Path>" + path + "</Path><Command></Command></AppInfo>");
        }

        [Fact]
        public void AddNewSlItemPutsADesktopAppOnTheDesktopAndAnotherOnTheAppPages()
        {
            using (Session session = new Session(folder =>
            {
                WriteApp(folder, "editor", 0, "C:\\Tools\\editor.exe");
                WriteApp(folder, "radio", 2, "com.example.radio");
                // Ends the first app page before News, so News opens a second app page and the
                // first page keeps room for a new button.
                Edit(folder, "<AppButton>\\s*<BtnName>News", "</Page><Page><AppButton><BtnName>News");
            }))
            {
                // The app added again replaces its button on the app page that holds it.
                session.Run("MfcCommand2 AddNewSlItem Editor?apps/editor?0?1", "MfcCommand2 AddNewSlItem Radio?apps/radio?0?1",
                    "MfcCommand2 AddNewSlItem Atlas?apps/maps?0?1", "wait 1000");

                // Editor (type 0) lands on the desktop as the seventh button, cell 6. Radio (type
                // 2) fills the first app page. Atlas points at the existing maps app file, so it
                // takes over Maps' button on the second app page instead of adding one.
                Assert.Equal("Notepad Calculator Paint Calendar Explorer Mail Editor | Music Photos Games ; bar: Browser Settings Help",
                    Session.Layout(MainPage.pageMgrDesktop));
                Assert.Equal("Chess Weather Radio | News Atlas ; bar: Store Camera", Session.Layout(MainPage.pageMgrApp));
                Assert.Equal(0, MainPage.UiPageCounter.CurrentIndex);
                ItemsPage page = MainPage.pageMgrDesktop.CurrentPageItems;
                Assert.Equal(page.ListCells[6].PtItemTopLeft, UtilAPI.GetElmTopLeftToParent(Session.Button("Editor")));
            }
            // One button a page, and fewer desktop pages than app pages: the app pages' own count
            // says when a page is added, and the app counter gets its dot.
            using (Session session = new Session(folder =>
            {
                WriteApp(folder, "radio", 2, "com.example.radio");
                // The lazy match keeps the first Page of the first Pages list with only its first
                // button and drops the rest of that list, which leaves a single desktop page.
                Edit(folder, "(<Page>.*?</AppButton>).*?</Pages>", "$1</Page></Pages>");
            }, "300.300"))
            {
                session.Run("MfcCommand2 AddNewSlItem Radio?apps/radio?0?1");

                // At this size each app page holds one button, so Radio opens a fifth app page and
                // the app counter grows to five cells. The shown counter keeps the single desktop
                // page.
                Assert.Equal("Chess | Weather | News | Maps | Radio ; bar: Store Camera", Session.Layout(MainPage.pageMgrApp));
                Assert.Equal(1, MainPage.UiPageCounter.CellCount);
                Assert.Equal(5, MainPage.pageMgrApp.BindCounter.CellCount);
            }
        }

        /// <summary>The first match of the pattern in settings.xml, which may span lines, is replaced.</summary>
        private static void Edit(string folder, string pattern, string replacement)
        {
            string file = Path.Combine(folder, "settings.xml");
            File.WriteAllText(file, new Regex(pattern, RegexOptions.Singleline).Replace(File.ReadAllText(file), replacement, 1));
        }

        [Fact]
        public void AddNewSlItemListFillsTheShownPagesAndAddsPagesForTheRest()
        {
            using (Session session = new Session(ieSize: "400.400"))
            {
                // At this size a page holds four buttons. The nine existing buttons refill pages
                // of four, A to C fill page three, and D opens page four, which gives four counter
                // cells.
                session.Run("MfcCommand2 AddNewSlItemList A?apps/a?0?1*B?apps/b?0?1*C?apps/c?0?1*D?apps/d?0?1");

                Assert.Equal("Notepad Calculator Paint Calendar | Explorer Mail Music Photos | Games A B C | D ; bar: Browser Settings Help",
                    Session.Layout(MainPage.pageMgrDesktop));
                Assert.Equal(4, MainPage.UiPageCounter.CellCount);
            }
        }

        [Fact]
        public void AddNewItemsCheckingExistingOnesReplacesThemAndAddsTheRest()
        {
            using (Session session = new Session(folder =>
            {
                WriteApp(folder, "x", 0, "C:\\Tools\\x.exe");
                WriteApp(folder, "y", 0, "C:\\Tools\\y.exe");
            }))
            {
                // With true as the second argument, an item whose app file already has a button
                // replaces it in place: Web takes Browser's bar cell and Sketch takes Paint's
                // cell. Xeno and Yak are new type-0 apps, so they go to the end of page one,
                // making eight buttons there.
                MainPage.pageMgrDesktop.AddNewItems(UtilAPI.GetItemListFromCommand(
                    "Web?apps/browser?0?1*Xeno?apps/x?0?1*Sketch?apps/paint?0?1*Yak?apps/y?0?1"), true);

                Assert.Equal("Notepad Calculator Sketch Calendar Explorer Mail Xeno Yak | Music Photos Games ; bar: Web Settings Help",
                    Session.Layout(MainPage.pageMgrDesktop));
            }
        }

        [Fact]
        public void RemoveSlItemRemovesTheButtonOfThatPathAndAnEmptiedPage()
        {
            using (Session session = new Session())
            {
                // The arguments are the app path and a type, and a path with spaces is quoted.
                // Removing Notepad and the store app, then all three of page two's buttons,
                // empties page two, which is dropped, so the counter falls to one cell.
                session.Run("MfcCommand3 RemoveSlItem C:\\Windows\\notepad.exe 0", "MfcCommand3 RemoveSlItem com.example.store 2");
                foreach (string game in new[] { "Music", "Photos", "Games" })
                {
                    session.Run("MfcCommand3 RemoveSlItem \"C:\\Program Files\\" + game + "\\" + game.ToLower() + ".exe\" 0");
                }

                Assert.Equal("Calculator Paint Calendar Explorer Mail ; bar: Browser Settings Help", Session.Layout(MainPage.pageMgrDesktop));
                Assert.Equal("Chess Weather News Maps ; bar: Camera", Session.Layout(MainPage.pageMgrApp));
                Assert.Equal(1, MainPage.UiPageCounter.CellCount);
            }
        }

        [Fact]
        public void RenameSlItemRenamesTheButtonAndTellsTheHost()
        {
            using (Session session = new Session())
            {
                // The arguments are the old path, the new path and the new title. The host gets
                // UpdateAppInfo with the button's app file and the new path, and that file is
                // rewritten as well.
                string output = session.Run("MfcCommand4 RenameSlItem C:\\Windows\\notepad.exe C:\\Tools\\edit.exe Editor");

                Assert.Contains("UpdateAppInfo ./apps/notepad.xml C:\\Tools\\edit.exe", output);
                Assert.Equal("C:\\Tools\\edit.exe", Session.Button("Editor").BindAppInfo.appPath);
                Assert.Contains("<Path>C:\\Tools\\edit.exe</Path>", File.ReadAllText(Path.Combine(session.Folder, "apps", "notepad.xml")));
                Assert.Contains("TextBlock \"Editor\"", session.Run("show"));
            }
        }

        [Fact]
        public void SwitchModeAndTheRotateButtonFlipTheShownMode()
        {
            using (Session session = new Session().Loaded())
            {
                // SwitchMode makes the app pages current: the desktop bar is hidden, the app
                // wallpaper is drawn, and only app titles are shown.
                session.Run("MfcCommand SwitchMode");

                Assert.Same(MainPage.pageMgrApp, MainPage.UiPageManager);
                Assert.Equal(Visibility.Collapsed, MainPage.pageMgrDesktop.BindBottomBar.Visibility);
                string screen = session.Run("show");
                Assert.Contains("background wallpapers/app.png", screen);
                Assert.Contains("TextBlock \"Chess\"", screen);
                Assert.DoesNotContain("TextBlock \"Notepad\"", screen);

                // A click at 1002,653 hits the rotate button, which switches back to the desktop
                // and leaves the state Idle.
                session.Run("down 1002 653", "up 1002 653");

                Assert.Same(MainPage.pageMgrDesktop, MainPage.UiPageManager);
                Assert.Equal(Visibility.Visible, MainPage.pageMgrDesktop.BindBottomBar.Visibility);
                Assert.Equal(MainState.Idle, MainPage.State);
            }
        }

        [Fact]
        public void WithoutDragonInstalledSwitchModeStaysOnTheDesktop()
        {
            using (Session session = new Session(folder => StartTests.Replace(folder, "<IsDragonInstalled>1", "<IsDragonInstalled>0")))
            {
                // With IsDragonInstalled set to 0 in settings.xml, SwitchMode keeps the desktop
                // shown and the app pages collapsed.
                session.Run("MfcCommand SwitchMode");

                Assert.Same(MainPage.pageMgrDesktop, MainPage.UiPageManager);
                Assert.Equal(Visibility.Collapsed, MainPage.pageMgrApp.Visibility);
            }
        }

        [Fact]
        public void KeyUpWithAHomeKeyCodeBringsTheFirstPageAndOtherKeysDoNothing()
        {
            using (Session session = new Session(folder => StartTests.Replace(folder, "<DesktopCurrentPageIndex>0", "<DesktopCurrentPageIndex>1")))
            {
                // The session starts on page index 1. Key code 27 changes nothing, while 36 goes
                // to page 0 and moves the counter with it.
                session.Run("MfcCommand2 KeyUp 27", "wait 500");
                Assert.Equal(1, MainPage.UiPageManager.CurrentPageIndex);

                session.Run("MfcCommand2 KeyUp 36", "wait 500");
                Assert.Equal(0, MainPage.UiPageManager.CurrentPageIndex);
                Assert.Equal(0, MainPage.UiPageCounter.CurrentIndex);
            }
        }

        [Fact]
        public void LoadingShowsPercentAndPromptUntilHideLoading()
        {
            using (Session session = new Session())
            {
                // The percent arrives as a bare number and is shown with a % sign. The quotes keep
                // the prompt's two words together as one argument.
                session.Run("MfcCommand3 SetLoadingPersent 42", "MfcCommand3 SetLoadingPrompt \"Reading apps\"");
                string screen = session.Run("show");
                Assert.Contains("TextBlock \"42%\"", screen);
                Assert.Contains("TextBlock \"Reading apps\"", screen);
                Assert.All(MainPage.UiPrg.Children.OfType<TextBlock>(), text => Assert.Equal(TextAlignment.Center, text.TextAlignment));
                // While loading is shown the state is not Idle, and every text in the progress
                // element is centred.
                Assert.NotEqual(MainState.Idle, MainPage.State);

                // HideLoading takes the progress circle away. After the wait the state is Idle and
                // Notepad sits in the first cell.
                session.Run("MfcCommand3 HideLoading", "wait 1000");

                Assert.DoesNotContain("CircleProgress", session.Run("show"));
                Assert.Equal(MainState.Idle, MainPage.State);
                Assert.Equal(MainPage.UiPageManager.CurrentPageItems.ListCells[0].PtItemTopLeft, UtilAPI.GetElmTopLeftToParent(Session.Button("Notepad")));
            }
        }

        [Fact]
        public void AsyncWallPaperAndSetDefaultPaperPaintTheBackground()
        {
            using (Session session = new Session())
            {
                // Backslashes in the paths come back as forward slashes. The first argument is
                // stored as Wallpaper and the second as WallpaperApp, and the shown background is
                // Wallpaper's file.
                session.Run("MfcCommand3 AsyncWallPaper wallpapers\\app.png wallpapers\\desktop.png");
                Assert.Equal("wallpapers/app.png", PelrevoSettings.CommonSet.Wallpaper);
                Assert.Equal("wallpapers/desktop.png", PelrevoSettings.CommonSet.WallpaperApp);
                Assert.Contains("Canvas background wallpapers/app.png (found)", session.Run("show"));

                // SetDefaultPaper switches to the wallpaper built into the zalsafen assembly as a
                // component resource.
                session.Run("MfcCommand SetDefaultPaper");
                Assert.Contains("Canvas background /zalsafen;component/wallpaper_default.png (found)", session.Run("show"));
            }
        }

        [Fact]
        public void SetSlThemeRepaintsEveryTitleWithTheThemesColoursAndSaves()
        {
            using (Session session = new Session())
            {
                // Theme 1 is saved at once: SaveSettings is sent and ThemeId appears in the
                // settings text.
                string output = session.Run("MfcCommand2 SetSlTheme 1");

                Assert.Contains("SaveSettings", output);
                Assert.Contains("<ThemeId>1</ThemeId>", session.Settings);
                // App-page and bar titles take the theme's colours, as do desktop ones. The dump
                // prints a colour as #AARRGGBB, so 255,0,0,0 is #FF000000 and 255,200,200,0 is
                // #FFC8C800, 200 being C8.
                Assert.Equal(Color.FromArgb(255, 0, 0, 0), ((SolidColorBrush)Session.Button("Chess").TextTitle.Foreground).Color);
                Assert.Equal(Color.FromArgb(255, 200, 200, 0), ((SolidColorBrush)Session.Button("Camera").TextTitle.Foreground).Color);
                string screen = session.Run("show");
                Assert.Contains("TextBlock \"Notepad\" #FF000000", screen);
                Assert.Contains("TextBlock \"Browser\" #FFC8C800", screen);
            }
        }
    }
}
