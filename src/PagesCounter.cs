/*
 * Shows a row of page dots in a horizontal StackPanel whose width is kept equal to the cell widths
 * plus a 3-unit gap before every cell but the first. AddTail and RemoveTail grow and shrink the
 * row. CurrentIndex calls Dark(false) on the chosen cell and Dark(true) on the rest. A left-button
 * release becomes a request for the previous or next index, raised through CellClicked, and the
 * handler is left to set CurrentIndex. DoResize recomputes the row width after each cell is
 * resized to the new height.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace zalsafen
{
    public class PagesCounter:BaseGrid
    {
        public event EventHandler<CounterEvent> CellClicked;
        StackPanel stackContainer;
        int curIndex;
        int interval;
        public int CellCount
        {
            get
            {
                return stackContainer.Children.Count;
            }
        } 
        public double CellWidth
        {
            get {
                // Reads the first cell, so at least one cell must exist.
                CounterCell cell = stackContainer.Children[0] as CounterCell;
                return cell.Width;
            }
        }
        public int CurrentIndex
        {
            get
            {
                return curIndex;
            }
            set
            {
                // A value outside 0 to CellCount-1 darkens every cell but is still stored.
                CounterCell cell = null;
                for (int i = 0; i < stackContainer.Children.Count; i++)
                {
                    cell = stackContainer.Children[i] as CounterCell;
                    if (i == value)
                    {
                        cell.Dark(false);
                    }
                    else {
                        cell.Dark(true);
                    }
                }
                curIndex = value;
            }
        }
        public PagesCounter()
        {
            stackContainer = new StackPanel();
            stackContainer.Width = 0;
            stackContainer.Orientation = Orientation.Horizontal;
            Children.Add(stackContainer);
            curIndex = 0;
            interval = 3;
            MouseLeftButtonUp += new System.Windows.Input.MouseButtonEventHandler(PagesCounter_MouseLeftButtonUp);
        }

        void PagesCounter_MouseLeftButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Point downPoint = e.GetPosition(this);
            // Without a subscriber the click is ignored.
            if (CellClicked != null)
            {
                CounterCell cell = stackContainer.Children[0] as CounterCell;
                double pw = cell.Width;
                // The left edge of the row, which holds only if the row is centred in the control.
                double dx = (Width - stackContainer.Width) / 2;
                double dy = 5;
                // The current dot's hit span starts 5 past its left edge; each earlier dot takes
                // its width and a gap. With dx 30, cell width 10 and gap 3 at index 2, clicks under
                // 61 go back and clicks over 66 go forward.
                double xcur1 = dx + curIndex * (pw + interval) + dy;
                double xcur2 = dx + curIndex * (pw + interval) + pw;
                // The result can be -1 or CellCount. It is passed on unchecked.
                int counterIndex = curIndex;
                if (downPoint.X < xcur1)
                {
                    counterIndex = curIndex - 1;
                }
                else if (downPoint.X > xcur2)
                {
                    counterIndex = curIndex + 1;
                }
                if (counterIndex != curIndex)
                {
                    CounterEvent cevent = new CounterEvent(counterIndex);
                    CellClicked(this, cevent);
                }
            }
        }
        public void AddTail()
        {
            // Each new cell is built with false and the control's current Height.
            CounterCell cell = new CounterCell(false, Height);
            stackContainer.Children.Add(cell);
            stackContainer.Width += cell.Width;
            // Only cells after the first get a left gap. For example, three cells of width 10 give
            // 10+3+10+3+10 = 36.
            if (stackContainer.Children.Count > 1)
            {
                cell.Margin = new Thickness(interval, 0, 0, 0);
                stackContainer.Width += interval;
            }
        }
        public void RemoveTail()
        {
            // The width is read before removal because CellWidth needs the first cell, which is
            // gone once the last cell is removed.
            double cellWidth = CellWidth;
            stackContainer.Children.RemoveAt(stackContainer.Children.Count - 1);
            stackContainer.Width -= cellWidth;
            // When the last remaining cell is removed, it had no gap, so the width returns to 0.
            // Calling this with no cells throws.
            if (stackContainer.Children.Count >= 1)
            {
                stackContainer.Width -= interval;
            }
        }
        public override void DoResize(double cx, double cy)
        {
            base.DoResize(cx, cy);
            // The container width is summed again from the resized cells and their gaps.
            stackContainer.Width = 0;
            foreach (UIElement shadow in stackContainer.Children)
            {
                CounterCell cell = shadow as CounterCell;
                // Each cell is resized square to the new height. Margin.Left carries the gap (0
                // for the first cell), so the sum matches what AddTail builds.
                cell.DoResize(cy, cy);
                stackContainer.Width += cell.Width + cell.Margin.Left;
            }
        }
    }
}
