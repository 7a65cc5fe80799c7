/*
 * Every property is static, so these window and behavior options form one shared set for the whole
 * program rather than one set per instance.
 */
namespace zalsafen
{
    public class SysSettings
    {
        public static int StartWidth { get; set; }
        public static int StartHeight { get; set; }
        public static bool IsFullScreenMode { get; set; }
        public static bool IsSyncWindowsPaper { get; set; }
        public static bool IsUseOwnExploer { get; set; }
        public static bool UseRClickAsShowMenu { get; set; }
    }
}
