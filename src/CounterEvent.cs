/*
 * EventArgs that carries one integer cell index, set through the constructor.
 */
using System;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Threading;
namespace zalsafen
{
    public class CounterEvent:EventArgs
    {
        public int CellIndex { get; set; }
        public CounterEvent(int index)
        {
            CellIndex = index;
        }
    }
}
