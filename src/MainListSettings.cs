/*
 * Shake settings; AnimationsHelper.Init uses ShakeSpeed as the shake storyboard's duration in
 * milliseconds.
 */
namespace zalsafen
{
    public class MainListSettings
    {
        public double ShakeSpeed { get; set; }
        public double ShakeDegree { get; set; }
        public double PressShakeDelay { get; set; }
    }
}
