/*
 * UpperBar is a BaseGrid subclass that adds nothing of its own, and its constructor is empty.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

using System.Windows.Browser;

namespace zalsafen
{
    public class UpperBar : BaseGrid
    {
        public UpperBar()
        {
        }
    }
}
