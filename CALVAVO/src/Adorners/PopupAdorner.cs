/*
 * Shows a PopupView as an adorner over any element whose attached PopupText is set, and places it
 * next to that element. Setting PopupText replaces any popup adorners already on the element, and
 * a null value only removes them. If the element has no adorner layer yet, the work waits until
 * its visibility first changes while a layer exists. The optional PageView value names an ancestor
 * that the popup should stay inside. Layout asks for the offset again each time through
 * GetDesiredTransform.
 */
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using CALVAVO.ViewModel.Text;

namespace CALVAVO.Adorners
{
    public class PopupAdorner : Adorner
    {
        /// <summary>
        /// The popup view is the adorner's only visual child, and it is the one measured, arranged
        /// and returned by the visual-child overrides.
        /// </summary>
        private readonly PopupView _help;
        private readonly TextVM _label;
        
        public static readonly DependencyProperty PageViewProperty =
            DependencyProperty.RegisterAttached("PageView", typeof(FrameworkElement), typeof(PopupAdorner), new UIPropertyMetadata(null));

        public static FrameworkElement GetPageView(UIElement target) => (FrameworkElement)target.GetValue(PageViewProperty);
        public static void SetPageView(UIElement target, FrameworkElement value) => target.SetValue(PageViewProperty, value);

        public static readonly DependencyProperty PopupTextProperty =
            DependencyProperty.RegisterAttached("PopupText", typeof(TextVM), typeof(PopupAdorner), new UIPropertyMetadata(null, PopupTextChanged));

        private static void PopupTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement uiElement = (FrameworkElement)d;
            TextVM label = (TextVM)e.NewValue;

            // The layer is null while the element is not yet under an adorner decorator, for
            // example before it is loaded into a window.
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(uiElement);
            if (layer != null)
                SetValueOnAdorner(uiElement, layer, label);
            else
                uiElement.IsVisibleChanged += element_IsVisibleChanged;
        }

        private static void element_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement uiElement = (FrameworkElement)sender;
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(uiElement);
            
            if (layer != null)
            {
                // The current attached value is read here instead of the one from the change
                // event, so the newest PopupText wins.
                TextVM label = GetPopupText(uiElement);
                SetValueOnAdorner(uiElement, layer, label);
                // The handler unsubscribes once the adorner is placed, so later visibility changes
                // do not add more adorners.
                uiElement.IsVisibleChanged -= element_IsVisibleChanged;
            }
        }

        private static void SetValueOnAdorner(FrameworkElement element, AdornerLayer layer, TextVM labelVM)
        {
            // Materialised into an array before removing, so the loop does not enumerate a
            // collection it is changing.
            var old = layer.GetAdorners(element)?.OfType<PopupAdorner>().ToArray();
            if (old != null)
                foreach (var adorner in old)
                    layer.Remove(adorner);

            if (labelVM != null)
            {
                PopupAdorner adorner = new PopupAdorner(element, labelVM);

                // Copying Language keeps culture-dependent text formatting in the popup the same
                // as in the layer.
                adorner.Language = layer.Language;

                layer.Add(adorner);
            }
        }

        public static TextVM GetPopupText(UIElement target) => (TextVM)target.GetValue(PopupTextProperty);
        public static void SetPopupText(UIElement target, TextVM value) => target.SetValue(PopupTextProperty, value);

        public PopupAdorner(FrameworkElement adornedElement, TextVM label) : base(adornedElement)
        {
            _label = label;

            _help = new PopupView();
            _help.DataContext = _label;
            _help.Language = adornedElement.Language;
            AddVisualChild(_help);

            // hide manual info for certain texts
            if (label is KeyTextVM keyTextVM)
            {
                var textKey = keyTextVM.TextKey;
                // For these two text keys, the popup is shown without its manual info part.
                if (textKey == CALVAVO.Language.TextKey.InfoTproPopup || textKey == CALVAVO.Language.TextKey.InfoFilterPopup)
                    _help.ShowManualInfo = false;
            }
        }

        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            var result = new GeneralTransformGroup();

            // The base transform is kept and the popup offset is added after it, so the offset is
            // in the adorned element's coordinates.
            result.Children.Add(base.GetDesiredTransform(transform));

            Point point = RelativeLocation();

            result.Children.Add(new TranslateTransform(point.X, point.Y));

            return result;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            this._help.Measure(constraint);
            return this._help.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            this._help.Arrange(new Rect(finalSize));
            return finalSize;
        }

        protected override Visual GetVisualChild(int index)
        {
            return this._help;
        }

        protected override int VisualChildrenCount => 1;

        private Point RelativeLocation()
        {
            var page = GetPageView(AdornedElement);
            // ActualWidth and ActualHeight are zero before the popup's first arrange, so early
            // passes use smaller offsets.
            var helpTextSize = new Size(_help.ActualWidth, _help.ActualHeight);

            // standard offset is centered above the target
            var standardOffset = new Point(-(helpTextSize.Width / 2), -(helpTextSize.Height + 5));
            
            // the standard offset is not quite right when resizing the MainWindow
            // so I need to check the target and page element dimensions
            if (page == null || !AdornedElement.IsDescendantOf(page))
                return standardOffset;
            
            // The page size is the allowed area, and candidate positions are tested against it in
            // page coordinates.
            var pageSize = new Size(page.ActualWidth, page.ActualHeight);

            // the standard offset leaves the page
            // in which case we try different offsets
            var yOffsets = new List<double>
            {
                -(helpTextSize.Height + 5),
                0,
                15,
            };

            var xOffsets = new List<double>
            {
                -(helpTextSize.Width + 15),
                0,
                15,
            };

            // Three y values times three x values give nine points, minus (0,0), which leaves
            // eight. They are tried row by row. For a 100x40 popup the first is (-115,-45), then
            // (0,-45), (15,-45), (-115,0) and so on. Centered-above is not among them and is used
            // only as the fallback.
            var offsets = (from y in yOffsets
                           from x in xOffsets
                           select new Point(x, y))
               .Where(p => p.X != 0 || p.Y != 0)
               .ToArray();

            // the target is laid out relative to the page
            foreach (var offset in offsets)
            {
                // TranslatePoint maps the offset from the element to the page, and the popup
                // rectangle at that point must fit inside the page.
                if (ElementInBounds(pageSize, AdornedElement.TranslatePoint(offset, page), helpTextSize))
                    return offset;
            }

            // If no candidate fits, for example because the popup is larger than the page, it goes
            // back to centered above, even if that leaves the page.
            return standardOffset;
        }

        /// <summary>
        /// All four corners must lie inside the page. Edges count as inside.
        /// </summary>
        private bool ElementInBounds(Size pageSize, Point location, Size elementSize)
        {
            return
                PointInBounds(pageSize, location) &&
                PointInBounds(pageSize, location, elementSize.Width, 0) &&
                PointInBounds(pageSize, location, elementSize.Width, elementSize.Height) &&
                PointInBounds(pageSize, location, 0, elementSize.Height);
        }

        private bool PointInBounds(Size pageSize, Point location, double xOffset, double yOffset)
        {
            return PointInBounds(pageSize, location + new Vector(xOffset, yOffset));
        }

        private bool PointInBounds(Size pageSize, Point location)
        {
            return location.X >= 0 && location.Y >= 0 && location.X <= pageSize.Width && location.Y <= pageSize.Height;
        }
    }
}
