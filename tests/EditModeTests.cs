/*
 * Checks edit mode end to end: each test starts a Session, feeds it scripted mouse input, waits
 * and host commands through its Drag, LongPress and Run helpers, then reads the result back.
 * Session.Layout sums up a page manager as each page's titles joined by " | ", then " ; bar:" and
 * the bottom bar's titles, so one string pins the whole order. The text that Run or Drag returns
 * is searched for host calls such as RunApp, RemoveItem and SaveSettings. AssertInSlot ties the
 * drawn place of each moved or shifted button to the cell that its ItemIndex names.
 */
using System.IO;
using System.Windows;
using System.Windows.Media;
using Xunit;

namespace zalsafen.Tests
{
    /// <summary>Edit mode: a long press, then dragging buttons or removing them through the badge.</summary>
    public class EditModeTests
    {
        /// <summary>
        /// A button sits either in an ItemsPage, whose ListCells are indexed by ItemIndex, or else
        /// in the bottom bar, whose GetCurCell gives the cell. A null parent makes the second
        /// branch throw NullReferenceException, and any other parent type throws
        /// InvalidCastException. The top-left must equal the cell's PtItemTopLeft exactly, so a
        /// move still under way fails.
        /// </summary>
        private static void AssertInSlot(ButtonItem item)
        {
            ItemsPage page = item.Parent as ItemsPage;
            Point slot = page != null ? page.ListCells[item.ItemIndex].PtItemTopLeft
                : ((BottomTaskbar)item.Parent).GetCurCell(item.ItemIndex).PtItemTopLeft;
            Assert.Equal(slot, UtilAPI.GetElmTopLeftToParent(item));
        }

        [Fact]
        public void DraggingAButtonWithinAPageReordersIt()
        {
            using (Session session = new Session().Loaded())
            {
                ButtonItem notepad = Session.Button("Notepad");
                // Notepad starts first on page one. Dropped at x 440 on the first row it takes
                // index 2, and Calculator and Paint each shift one cell left, which is why
                // Calculator's slot is checked too.
                string output = session.Drag(notepad, 440, 44.5);
                session.Run("wait 1000");

                // A drop must not launch the app, so no RunApp reaches the output, and edit mode
                // lasts past the drop, as IsShakingItems shows.
                Assert.DoesNotContain("RunApp", output);
                Assert.StartsWith("Calculator Paint Notepad Calendar Explorer Mail | Music Photos Games |  ; bar:", Session.Layout(MainPage.pageMgrDesktop));
                Assert.Equal(2, notepad.ItemIndex);
                AssertInSlot(notepad);
                AssertInSlot(Session.Button("Calculator"));
                Assert.True(AnimationsHelper.IsShakingItems);
            }
            // A window with a single row of buttons.
            using (Session session = new Session(ieSize: "1024.300").Loaded())
            {
                // In the single-row window the lower drop point, y 98.5, still falls on that row
                // and gives the same index 2.
                session.Drag(Session.Button("Notepad"), 440, 98.5);
                // Only stores the value. In Silverlight a higher ZIndex also draws a Canvas child
                // above its lower siblings.
                Assert.StartsWith("Calculator Paint Notepad Calendar", Session.Layout(MainPage.pageMgrDesktop));
            }
        }

        [Fact]
        public void DraggingAPageButtonOntoTheBottomBarMovesItThere()
        {
            using (Session session = new Session().Loaded())
            {
                ButtonItem notepad = Session.Button("Notepad");
                // The extra pair of numbers is a point the drag passes before its end, as in the
                // full-bar test below. Here it crosses the bar at x 152 and is dropped at x 440,
                // between Browser and Settings.
                session.Drag(notepad, 152, 680, 440, 680);
                session.Run("wait 1000");

                Assert.Equal("Calculator Paint Calendar Explorer Mail | Music Photos Games |  ; bar: Browser Notepad Settings Help",
                    Session.Layout(MainPage.pageMgrDesktop));
                AssertInSlot(notepad);
                // Joining the bar switches the title to the bottom bar's text colour.
                Assert.Equal(PelrevoSettings.ClrBottomItemText, ((SolidColorBrush)notepad.TextTitle.Foreground).Color);
            }
        }

        [Fact]
        public void AFullBottomBarTakesNoMoreButtons()
        {
            using (Session session = new Session().Loaded())
            {
                // The bar starts with Browser, Settings and Help, so these five make eight, which
                // IsFull reports as full.
                foreach (string title in new[] { "Notepad", "Calculator", "Paint", "Calendar", "Explorer" })
                {
                    session.Drag(Session.Button(title), 440, 680);
                }
                Assert.True(MainPage.UiBottomBar.IsFull());

                // Over the full bar and back onto the page, where it settles in its slot.
                ButtonItem mail = Session.Button("Mail");
                session.Drag(mail, 440, 680, 440, 300);
                session.Run("wait 1000");

                // Mail is the only button left on page one, and the bar still holds eight, so the
                // refused button went back to the page.
                Assert.StartsWith("Mail | Music Photos Games |  ; bar:", Session.Layout(MainPage.pageMgrDesktop));
                Assert.Equal(8, MainPage.UiBottomBar.ListItems.Count);
                AssertInSlot(mail);
            }
        }

        [Fact]
        public void DraggingABottomBarButtonOntoAPageMovesItThere()
        {
            using (Session session = new Session().Loaded())
            {
                ButtonItem browser = Session.Button("Browser");
                // Dropped below page one's last button, Browser is appended as the seventh button,
                // index 6. Settings moves up into Browser's old bar cell, and the title takes the
                // desktop text colour.
                session.Drag(browser, 440, 200);
                session.Run("wait 1000");

                Assert.Equal("Notepad Calculator Paint Calendar Explorer Mail Browser | Music Photos Games |  ; bar: Settings Help",
                    Session.Layout(MainPage.pageMgrDesktop));
                AssertInSlot(browser);
                AssertInSlot(Session.Button("Settings"));
                Assert.Equal(PelrevoSettings.ClrDesktopItemText, ((SolidColorBrush)browser.TextTitle.Foreground).Color);
            }
        }

        [Fact]
        public void DraggingAButtonToTheEdgeTakesItToTheNextPage()
        {
            using (Session session = new Session().Loaded())
            {
                ButtonItem notepad = Session.Button("Notepad");
                // Held at x 1004 by the right edge, the drag turns to page two, then drops at x
                // 440 on its first row. It lands at index 2, between Photos and Games, and the
                // page counter follows to index 1.
                session.Drag(notepad, 1004, 44.5, 440, 44.5);
                session.Run("wait 1000");

                Assert.StartsWith("Calculator Paint Calendar Explorer Mail | Music Photos Notepad Games |  ; bar:", Session.Layout(MainPage.pageMgrDesktop));
                AssertInSlot(notepad);
                Assert.Equal(1, MainPage.UiPageCounter.CurrentIndex);

                // On the first page the left edge has no page before it.
                session.Run("MfcCommand2 KeyUp 36", "MfcCommand2 KeyUp 36", "wait 500");
                ButtonItem calculator = Session.Button("Calculator");
                // x 20 is by the left edge. With no page before the first, the page index stays 0
                // and Calculator stays on page 0.
                session.Drag(calculator, 20, 44.5);
                Assert.Equal(0, MainPage.UiPageManager.CurrentPageIndex);
                Assert.Same(MainPage.UiPageManager.GetPage(0), calculator.Parent);
            }
        }

        [Fact]
        public void TheCloseBadgeRemovesTheButtonAndTellsTheHost()
        {
            using (Session session = new Session().Loaded())
            {
                ButtonItem calculator = Session.Button("Calculator");
                // A long press on Paint turns on edit mode. The point Session.At gives for offset
                // -21, -21 from Calculator is where its close badge is pressed.
                session.LongPress(Session.Button("Paint"));

                // Released away from the badge, the press removes nothing.
                string output = session.Run("down " + Session.At(calculator, -21, -21), "move 300 300", "up 300 300");
                Assert.DoesNotContain("RemoveItem", output);

                // Pressed and released on the badge, Calculator goes: the host gets RemoveItem
                // with ./apps/calc and 0, the button loses its parent, Paint shifts into index 0,
                // and the title leaves the screen dump.
                output = session.Run("down " + Session.At(calculator, -21, -21), "up " + Session.At(calculator, -21, -21), "wait 1000");

                Assert.Contains("RemoveItem ./apps/calc 0", output);
                Assert.StartsWith("Notepad Paint Calendar Explorer Mail |", Session.Layout(MainPage.pageMgrDesktop));
                Assert.Null(calculator.Parent);
                AssertInSlot(Session.Button("Paint"));
                Assert.DoesNotContain("\"Calculator\"", session.Run("show"));
            }
        }

        [Fact]
        public void LeavingEditModeSavesTheNewLayoutWhichANewStartShows()
        {
            string desktop, saved;
            using (Session session = new Session().Loaded())
            {
                // Notepad, dropped at x 1004 with no second point, goes to the end of page two.
                // Browser, dropped at 440,200 on the page now shown, follows it.
                session.Drag(Session.Button("Notepad"), 1004, 44.5);
                session.Drag(Session.Button("Browser"), 440, 200);
                // HomePressed leaves edit mode and sends SaveSettings. session.Settings keeps the
                // written text for the second start.
                string output = session.Run("MfcCommand HomePressed");

                Assert.Contains("SaveSettings", output);
                desktop = Session.Layout(MainPage.pageMgrDesktop);
                Assert.Equal("Calculator Paint Calendar Explorer Mail | Music Photos Games Notepad Browser ; bar: Settings Help", desktop);
                saved = session.Settings;
            }
            // The second Session writes the saved text into its own folder's settings.xml. The
            // matching layout and page index 1 show that both the order and the current page were
            // saved and read back.
            using (Session session = new Session(folder => File.WriteAllText(Path.Combine(folder, "settings.xml"), saved)))
            {
                Assert.Equal(desktop, Session.Layout(MainPage.pageMgrDesktop));
                Assert.Equal(1, MainPage.UiPageManager.CurrentPageIndex);
            }
        }

        [Fact]
        public void DoResetAllPutsADraggedButtonBack()
        {
            using (Session session = new Session().Loaded())
            {
                ButtonItem notepad = Session.Button("Notepad");
                // A 1000 wait after the press makes it a long press. The moves of 4 and then 12
                // pixels start the drag, which IsInDraging confirms.
                session.Run("down " + Session.At(notepad), "wait 1000", "move " + Session.At(notepad, 4, 4), "move " + Session.At(notepad, 12, 12));
                Assert.True(notepad.IsInDraging);

                // DoResetAll from the host ends the drag midway, and after the wait the button is
                // back in its cell.
                session.Run("MfcCommand DoResetAll", "wait 500");

                Assert.False(notepad.IsInDraging);
                AssertInSlot(notepad);
            }
        }
    }
}
