/*
 * Drives the main page with scripted mouse steps (down, up, move, wait) through a Session and
 * checks what follows: a click runs an app, a swipe or a page-dot click changes page, a long press
 * starts edit mode, and an exception in a handler shows up as a page error. Each test owns one
 * Session in a using block, and most call Loaded() first, since clicks made before it produce no
 * RunApp. The assertions read static state on MainPage, AnimationsHelper and the buttons rather
 * than anything the Session returns.
 */
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Xunit;

namespace zalsafen.Tests
{
    /// <summary>The left mouse button as the host delivers it: clicks, swipes, page dots, long presses.</summary>
    public class MouseTests
    {
        [Fact]
        public void AClickRunsTheAppAndExitAppBringsTheButtonsBack()
        {
            using (Session session = new Session().Loaded())
            {
                ButtonItem mail = Session.Button("Mail");
                // The trailing wait lets timed steps finish, so State and the button position are
                // read after them.
                string output = session.Run("down " + Session.At(mail), "up " + Session.At(mail), "wait 1000");

                Assert.Contains("RunApp 00010" + "0030C:\\Program Files\\Mail\\mail.exe0004-new", output);
                Assert.Equal(MainState.DisplayApp, MainPage.State);
                // While the app is shown, Mail's Canvas.Left is expected to be non-zero.
                Assert.NotEqual(0.0, (double)mail.GetValue(Canvas.LeftProperty));

                session.Run("MfcCommand exitApp", "wait 1000");

                Assert.Equal(MainState.Idle, MainPage.State);
                // Mail is the sixth desktop button (Notepad Calculator Paint Calendar Explorer
                // Mail), so after exitApp it must sit exactly at cell index 5 of the current page.
                Assert.Equal(MainPage.UiPageManager.CurrentPageItems.ListCells[5].PtItemTopLeft, UtilAPI.GetElmTopLeftToParent(mail));
            }
        }

        [Fact]
        public void NoClickWhileLoadingOrAtTheEndOfASwipe()
        {
            using (Session session = new Session())
            {
                ButtonItem notepad = Session.Button("Notepad");
                // Before Loaded() a full down/up on a button must not launch anything.
                Assert.DoesNotContain("RunApp", session.Run("down " + Session.At(notepad), "up " + Session.At(notepad)));

                session.Loaded();
                // Moving between down and up, even by the -10 offset, ends a swipe rather than a
                // click, so no RunApp may follow.
                string output = session.Run("down " + Session.At(notepad), "move " + Session.At(notepad, -10), "up " + Session.At(notepad, -10));
                Assert.DoesNotContain("RunApp", output);
            }
        }

        [Fact]
        public void ASwipeAndAPageDotClickChangePage()
        {
            using (Session session = new Session().Loaded())
            {
                // A 500 px leftward drag (900 to 400) must land on page 1, and with a 1024 px wide
                // screen the page container then sits at -1 × 1024.
                session.Run("down 900 300", "move 880 300", "move 700 300", "move 400 300", "up 400 300", "wait 400");

                Assert.Equal(1, MainPage.UiPageManager.CurrentPageIndex);
                Assert.Equal(1, MainPage.UiPageCounter.CurrentIndex);
                Assert.Contains("ItemsPage at -1024,0", session.Run("show"));

                // Left of the lit dot goes back a page; past the last dot stays on the last page.
                session.Run("down 506 652", "up 506 652", "wait 400");
                Assert.Equal(0, MainPage.UiPageCounter.CurrentIndex);
                // Two clicks right of the lit dot: the first moves to page 1, and the second
                // cannot go further because there are only two pages.
                session.Run("down 530 652", "up 530 652", "wait 400", "down 530 652", "up 530 652", "wait 400");
                Assert.Equal(1, MainPage.UiPageManager.CurrentPageIndex);

                // With three pages, a click on the lit second dot (past the first dot and its gap)
                // stays.
                session.Run("MfcCommand2 DoResize 400.400", "down 202 285", "up 202 285", "wait 400");
                // At 400x400 the desktop splits into three pages, which moves the dots to new
                // coordinates.
                Assert.Equal(1, MainPage.UiPageManager.CurrentPageIndex);
            }
        }

        [Fact]
        public void ALongPressStartsEditModeAndHomePressedEndsItAndSaves()
        {
            using (Session session = new Session().Loaded())
            {
                // The long press is on Paint, yet the assertions read Notepad and Settings,
                // because edit mode affects every button.
                string output = session.LongPress(Session.Button("Paint"));

                Assert.DoesNotContain("RunApp", output);
                Assert.True(AnimationsHelper.IsShakingItems);
                Assert.Equal(Visibility.Visible, Session.Button("Notepad").ImageClose.Visibility);
                // Settings keeps its close image collapsed; it is also the button whose CanDelete
                // is false after a reload.
                Assert.Equal(Visibility.Collapsed, Session.Button("Settings").ImageClose.Visibility);
                // Edit mode shows one page more than the two at start, and the counter follows.
                Assert.Equal(3, MainPage.UiPageManager.PageCount);
                Assert.Equal(3, MainPage.UiPageCounter.CellCount);

                // The file is deleted first, so Settings can only read what HomePressed writes.
                File.Delete(Path.Combine(session.Folder, "settings.xml"));
                output = session.Run("MfcCommand HomePressed");

                Assert.Contains("SaveSettings", output);
                Assert.False(AnimationsHelper.IsShakingItems);
                Assert.Equal(Visibility.Collapsed, Session.Button("Notepad").ImageClose.Visibility);
                // Leaving edit mode drops the extra page again.
                Assert.Equal(2, MainPage.UiPageManager.PageCount);
                Assert.Equal(2, MainPage.UiPageCounter.CellCount);
                Assert.Contains("<BtnName>Games</BtnName>", session.Settings);
            }
        }

        [Fact]
        public void AnExceptionInAHandlerReachesThePageAsAnError()
        {
            // Without its info file the app has no path, so the click cannot make its command.
            using (Session session = new Session(folder => File.Delete(Path.Combine(folder, "apps", "notepad.xml"))).Loaded())
            {
                ButtonItem notepad = Session.Button("Notepad");
                string output = session.Run("down " + Session.At(notepad), "up " + Session.At(notepad));

                Assert.Contains("eval: throw new Error(\"Unhandled Error in Silverlight Application Object reference not set", output);
                Assert.DoesNotContain("RunApp", output);
                // The failed click leaves State at Idle instead of switching to the app display.
                Assert.Equal(MainState.Idle, MainPage.State);
            }
        }
    }
}
