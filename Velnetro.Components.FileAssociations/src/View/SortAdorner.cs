/*
 * Draws a small black triangle near the right edge of the adorned element as a sort marker,
 * pointing up for Ascending and down for Descending. Direction is fixed when the adorner is
 * created.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace Velnetro.Components.FileAssociations.View
{
  // An adorner class to render the arrows (up / down)
  class SortAdorner : Adorner
  {
    private static Geometry ascGeometry =
      Geometry.Parse("M 0 4 L 3.5 0 L 7 4 Z");

    private static Geometry descGeometry =
      Geometry.Parse("M 0 0 L 3.5 4 L 7 0 Z");

    public ListSortDirection Direction { get; }

    public SortAdorner(UIElement element, ListSortDirection dir)
      : base(element)
    {
      this.Direction = dir;
    }

    protected override void OnRender(DrawingContext drawingContext)
    {
      base.OnRender(drawingContext);

      // Elements narrower than 20 units get no arrow, so the marker never crowds a narrow column.
      if (AdornedElement.RenderSize.Width < 20)
        return;

      // Puts the 7-by-4 triangle 15 units left of the right edge and centres it vertically, e.g. a
      // 100x25 element gives an offset of (85, 10).
      TranslateTransform transform = new TranslateTransform
          (
            AdornedElement.RenderSize.Width - 15,
            (AdornedElement.RenderSize.Height - 5) / 2
          );
      drawingContext.PushTransform(transform);

      Geometry geometry = ascGeometry;
      if (this.Direction == ListSortDirection.Descending)
        geometry = descGeometry;
      drawingContext.DrawGeometry(Brushes.Black, null, geometry);

      drawingContext.Pop();
    }
  }
}
