/*
 * Plain settings holding the counter's diameter and its offset from the top.
 */
namespace zalsafen
{
    public class CounterSettings
    {
        public double Deameter { get; set; }
        public double TopOffset { get; set; }
    }
}
