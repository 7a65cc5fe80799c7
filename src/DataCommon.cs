/*
 * Holds three shared bitmap infos, each loaded from an application resource at a fixed size. They
 * stay null until InitDefault is called, so that call must come before any read.
 */
namespace zalsafen
{
    public class DataCommon
    {
        public static BIInfo InfoRemove { get; set; }
        public static BIInfo InfoListItemShadow { get; set; }
        public static BIInfo InfoBtnDownShadow { get; set; }
        public static void InitDefault()
        {
            InfoRemove = UtilAPI.GetBIInfoFromRes("/zalsafen;component/theme_normal/remove.png", 28, 28);
            InfoListItemShadow = UtilAPI.GetBIInfoFromRes("/zalsafen;component/btnShadow.png", 110, 110);
            InfoBtnDownShadow = UtilAPI.GetBIInfoFromRes("/zalsafen;component/shadowdown.png", 60, 30);
        }
    }
}
