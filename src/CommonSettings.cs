/*
 * Plain bag of general settings: double-click behavior, start and current page indexes for the
 * desktop and app views, folder and wallpaper paths, app mode, an install flag and a theme id.
 */
namespace zalsafen
{
    public class CommonSettings
    {
        public bool DbClickAsHome { get; set; }
        public int StartPageIndex { get; set; }
        public int DesktopCurrentPageIndex { get; set; }
        public int AppCurrentPageIndex { get; set; }
        public string SlFolder { get; set; }

        public string Wallpaper { get; set; }
        public string WallpaperApp { get; set; }

        public bool IsInAppMode { get; set; }
        public bool IsDragonInstalled { get; set; }
        public int ThemeId { get; set; }
    }
}
