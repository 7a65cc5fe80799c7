/*
 * Plain settings holding the bottom bar's button limit and the spacing between buttons.
 */
namespace zalsafen
{
    public class BottomSettings
    {
        public int MaxBtnsCount { get; set; }
        public double BtnInterval { get; set; }
    }
}
