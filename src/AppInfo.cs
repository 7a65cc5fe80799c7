/*
 * Holds one app's type, icon path, app path and command, with the icon size defaulting to 48 by
 * 48.
 */
namespace zalsafen
{
    public class AppInfo
    {
        public AppType appType;
        public string iconPath;
        public string appPath;
        public string command;

        public double imgWidth;
        public double imgHeight;

        public AppInfo()
        {
            this.imgWidth = 48.0;
            this.imgHeight = 48.0;
        }
    }
}
