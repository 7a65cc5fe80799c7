/*
 * Checks how the main page starts from the settings and app files that a Session places in its
 * folder, and how it saves them again. The optional callback passed to Session edits those files
 * before start, mostly through Replace, and an optional second argument gives the start size in
 * the same form as the DoResize argument. Session.Layout prints a page manager as button names,
 * with " | " between pages and "; bar:" before the bottom bar, so whole layouts are compared as
 * strings. The last test saves through NeedSaveData and feeds the reply into a new Session to
 * prove the round trip.
 */
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using Xunit;

namespace zalsafen.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartShowsPagesBottomBarCounterAndCalendarAsTheSettingsSay()
        {
            using (Session session = new Session())
            {
                // Desktop: six buttons on page 0, three on page 1, and three on the bottom bar.
                Assert.Equal("Notepad Calculator Paint Calendar Explorer Mail | Music Photos Games ; bar: Browser Settings Help",
                    Session.Layout(MainPage.pageMgrDesktop));
                Assert.Equal("Chess Weather News Maps ; bar: Store Camera", Session.Layout(MainPage.pageMgrApp));
                Assert.Same(MainPage.pageMgrDesktop, MainPage.UiPageManager);
                // At start the desktop is shown and the app manager stays collapsed.
                Assert.Equal(Visibility.Collapsed, MainPage.pageMgrApp.Visibility);
                // Two desktop pages give two counter cells, with the first one lit.
                Assert.Equal(2, MainPage.UiPageCounter.CellCount);
                Assert.Equal(0, MainPage.UiPageCounter.CurrentIndex);
                // Calendar's image is a WriteableBitmap, not an image file.
                Assert.IsType<WriteableBitmap>(Session.Button("Calendar").BindImage.Source);

                string screen = session.Run("show");
                Assert.Contains("Canvas background wallpapers/desktop.png (found) at 0,0 size 1024x768", screen);
                Assert.Contains("Image apps/notepad.png (found) at 128,20.5 size 48x48", screen);
                Assert.Contains("TextBlock \"Browser\" #FF282828", screen);
                Assert.Contains("CircleProgress", screen);
                // Every asset named in the settings must exist in the folder, so nothing is
                // reported as missing.
                Assert.DoesNotContain("missing", screen);
                // Chess lives only in the hidden app manager, so the visible screen must not list
                // it.
                Assert.DoesNotContain("Chess", screen);
            }
        }

        [Fact]
        public void StartOpensTheShownModeOnItsSavedPage()
        {
            // Saved page 5 is past the two desktop pages, so start is expected to clamp it to page
            // 1, the last one.
            using (Session session = new Session(folder => Replace(folder, "<DesktopCurrentPageIndex>0", "<DesktopCurrentPageIndex>5")))
            {
                // Past the last page, so the last page.
                Assert.Equal(1, MainPage.UiPageManager.CurrentPageIndex);
                Assert.Equal(1, MainPage.UiPageCounter.CurrentIndex);
                Assert.Contains("ItemsPage at -1024,0", session.Run("show"));
            }
            // App mode saved without Dragon installed: the desktop shows, on its own saved page.
            using (Session session = new Session(folder =>
            {
                Replace(folder, "<IsInAppMode>0", "<IsInAppMode>1");
                // With IsInAppMode set but IsDragonInstalled cleared, the desktop must show
                // instead of app mode.
                Replace(folder, "<IsDragonInstalled>1", "<IsDragonInstalled>0");
                Replace(folder, "<DesktopCurrentPageIndex>0", "<DesktopCurrentPageIndex>1");
            }))
            {
                Assert.Same(MainPage.pageMgrDesktop, MainPage.UiPageManager);
                Assert.Equal(1, MainPage.UiPageManager.CurrentPageIndex);
            }
        }

        [Fact]
        public void APageWithoutButtonsLoadsAsAnEmptyPage()
        {
            // Two empty Page elements are inserted before the existing ones. Each loads as a page
            // with no names, which gives the leading " |  | ".
            using (Session session = new Session(folder => Replace(folder, "<Pages>", "<Pages><Page></Page><Page />")))
            {
                Assert.Equal(" |  | Notepad Calculator Paint Calendar Explorer Mail | Music Photos Games ; bar: Browser Settings Help",
                    Session.Layout(MainPage.pageMgrDesktop));
                Assert.Equal(" |  | Chess Weather News Maps ; bar: Store Camera", Session.Layout(MainPage.pageMgrApp));
            }
        }

        [Fact]
        public void DoResizePutsButtonsThatNoLongerFitOnNewPages()
        {
            using (Session session = new Session())
            {
                // At 400x400 four buttons fit per page, so the nine desktop buttons split 4, 4 and
                // 1 into three pages, and the bar is unchanged.
                session.Run("MfcCommand2 DoResize 400.400");

                Assert.Equal("Notepad Calculator Paint Calendar | Explorer Mail Music Photos | Games ; bar: Browser Settings Help",
                    Session.Layout(MainPage.pageMgrDesktop));
                Assert.Equal(3, MainPage.UiPageCounter.CellCount);
                // The pages must be renumbered in order, 0 to 2.
                Assert.Equal(new[] { 0, 1, 2 }, MainPage.pageMgrDesktop.PageContainer.Children.Cast<ItemsPage>().Select(p => p.PageIndex));
                Assert.Contains("MainPage at 0,0 size 400x400", session.Run("show"));
            }
        }

        [Fact]
        public void NeedSaveDataReturnsWhatLoadsBackToTheSameLayout()
        {
            string saved, desktop, app;
            using (Session session = new Session())
            {
                // Resize, remove Notepad and switch to app mode, so the saved data has to carry
                // all three changes.
                session.Run("MfcCommand2 DoResize 400.400", "MfcCommand3 RemoveSlItem C:\\Windows\\notepad.exe 0", "MfcCommand SwitchMode");
                desktop = Session.Layout(MainPage.pageMgrDesktop);
                app = Session.Layout(MainPage.pageMgrApp);
                string reply = session.Run("MfcCommand NeedSaveData");
                // The reply text starts with "reply: "; only the part after it is the settings
                // document.
                saved = reply.Substring("reply: ".Length);
                // NeedSaveData returns the data without writing it through SaveSettings.
                Assert.DoesNotContain("SaveSettings", reply);
            }
            // The saved text replaces settings.xml, and the new Session starts at the same 400x400
            // size, so the layouts can match.
            using (Session session = new Session(folder => File.WriteAllText(Path.Combine(folder, "settings.xml"), saved), "400.400"))
            {
                Assert.Equal(desktop, Session.Layout(MainPage.pageMgrDesktop));
                Assert.Equal(app, Session.Layout(MainPage.pageMgrApp));
                // App mode is remembered, so the app manager is current after the reload.
                Assert.Same(MainPage.pageMgrApp, MainPage.UiPageManager);
                // Settings stays non-deletable and Calendar keeps its generated image after the
                // round trip.
                Assert.False(Session.Button("Settings").CanDelete);
                Assert.IsType<WriteableBitmap>(Session.Button("Calendar").BindImage.Source);
            }
        }

        /// <summary>
        /// Replaces every occurrence of from with to in settings.xml. If from is not found, the
        /// file is written back unchanged and no error is raised.
        /// </summary>
        internal static void Replace(string folder, string from, string to)
        {
            string file = Path.Combine(folder, "settings.xml");
            File.WriteAllText(file, File.ReadAllText(file).Replace(from, to));
        }
    }
}
