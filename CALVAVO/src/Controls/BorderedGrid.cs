/*
 * Draws a one-unit black grid line at the top of each row and the left of each column, plus
 * closing lines at the bottom and right edges, before the grid's own rendering.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
namespace CALVAVO.Controls
{
    public class BorderedGrid : Grid
    {
        protected override void OnRender(DrawingContext dc)
        {
            double x = 0;
            double y = 0;

            var pen = new Pen(Brushes.Black, 1);
            pen.Freeze();

            foreach (var rowDefinition in RowDefinitions)
            {
                dc.DrawLine(pen, new Point(0, y), new Point(ActualWidth, y));
                y += rowDefinition.ActualHeight;
            }
            // Closes the last row; with no row definitions y is still 0, so only the top edge is
            // drawn.
            dc.DrawLine(pen, new Point(0, y), new Point(ActualWidth, y));

            foreach (var colDefinition in ColumnDefinitions)
            {
                dc.DrawLine(pen, new Point(x, 0), new Point(x, ActualHeight));
                x += colDefinition.ActualWidth;
            }

            dc.DrawLine(pen, new Point(x, 0), new Point(x, ActualHeight));

            base.OnRender(dc);
        }
    }
}
