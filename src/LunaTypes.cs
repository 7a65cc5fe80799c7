/*
 * Gathers the shared enumerations that label app kinds, UI states, menu choices, list item kinds,
 * reorder moves and themes, plus an internal interface that UI panels implement for resizing,
 * restoring and marking items.
 */
namespace zalsafen {

    public enum AppType {
        WindowsApp 
        , AddNewApp
        , DragonApp
        , DummyDragonApp
        , OpenDragon
    }
    public enum ButtonState { 
        Out
        ,In
        ,Pressed}
    public enum ItemMenuId {
        EachOtherFollow, MyFollow, FollowMe, WhoInstall, Remove
    }
    public enum ListItemType {
        PageItem,
        BottomItem,
        Other
    }
    public enum MainMenuId { 
        IM
        ,Refresh
        ,AddApp
        ,Config
        ,Email
    }
    /// <summary>
    /// Unknown is the first member, so it has value zero and a new MainState field starts as
    /// Unknown.
    /// </summary>
    public enum MainState {
        Unknown
        ,Idle
        ,Bussing
        ,DisplayApp
    }
    public enum ResortType {
        Unknown,
        CrossPageToNext,
        CrossPageToPre,
        PageToBottomBar,
        BottomBarToPage,
        InPage,
        InBottomBar
        
    }

    internal interface ILunaUiPanel {
        void DoResize(double cx, double cy);
        /// <summary>
        /// When a caller leaves out dru, it is 300.
        /// </summary>
        void RestoreItem(int itemIndex, double dru = 300);

        bool IsFull();

        bool CanNotify { get; set; }
        void Mark();
        void Mark(System.Windows.Media.Color clr) ;
        System.Windows.Controls.Panel UiPenel { get; }
    }

    public enum ThemeIds {
        Normal,
        Win8,
        Light
    }
}
