/*
 * Attaches a floating help box to a WPF element through the attached HelpText property. Setting it
 * to a TextVM replaces any help adorner already on that element with a new one, and setting it to
 * null removes it. If the element has no adorner layer yet, the work waits for the element's next
 * visibility change. The adorner hosts one HelpText control bound to the TextVM and shifts it
 * through a transform to a spot near the element. When an attached PageElement ancestor is set,
 * that spot is chosen so the box stays inside the page.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using CALVAVO.ViewModel.Text;

namespace CALVAVO.Adorners
{
    internal class HelpTextAdorner : Adorner
    {
        /// <summary>
        /// Optional bounding page for the help box; RelativeLocation uses it only when the adorned
        /// element is a descendant of it.
        /// </summary>
        public static readonly DependencyProperty PageElementProperty =
            DependencyProperty.RegisterAttached("PageElement", typeof(FrameworkElement), typeof(HelpTextAdorner),
                                                new UIPropertyMetadata(null));

        public static readonly DependencyProperty HelpTextProperty =
            DependencyProperty.RegisterAttached("HelpText", typeof(TextVM), typeof(HelpTextAdorner),
                                                new UIPropertyMetadata(null, HelpTextChanged));

        private readonly HelpText _help;
        private readonly TextVM _label;

        public static FrameworkElement GetPageElement(UIElement target)
        {
            return (FrameworkElement)target.GetValue(PageElementProperty);
        }

        public static void SetPageElement(UIElement target, FrameworkElement value)
        {
            target.SetValue(PageElementProperty, value);
        }

        /// <summary>
        /// An element outside a visual tree has no adorner layer yet, so in that case the rebuild
        /// is deferred to IsVisibleChanged.
        /// </summary>
        private static void HelpTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (FrameworkElement)d;
            var labelVM = (TextVM)e.NewValue;

            var layer = AdornerLayer.GetAdornerLayer(element);
            if (layer != null)
            {
                SetValueOnAdorner(element, layer, labelVM);
            }
            else
            {
                // The handler stays subscribed until a visibility change finds a layer.
                element.IsVisibleChanged += element_IsVisibleChanged;
            }
        }

        static void element_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var element = (FrameworkElement)sender;
            var layer = AdornerLayer.GetAdornerLayer(element);
            if (layer != null)
            {
                // This reads the current value, not the one from the original change, so a value
                // set while waiting is the one shown.
                var labelVM = GetHelpText(element);
                SetValueOnAdorner(element, layer, labelVM);
                // Unsubscribing here stops later visibility changes from rebuilding the adorner
                // again.
                element.IsVisibleChanged -= element_IsVisibleChanged;
            }
        }

        static void SetValueOnAdorner(FrameworkElement element, AdornerLayer layer, TextVM labelVM)
        {
            var existingAdorners = layer.GetAdorners(element);
            if (existingAdorners != null)
            {
                // ToArray copies the matches before removal starts. Only HelpTextAdorner instances
                // are removed, so other adorners on the element stay.
                foreach (var existingLeftAdorner in existingAdorners.OfType<HelpTextAdorner>().ToArray())
                {
                    layer.Remove(existingLeftAdorner);
                }
            }

            if (labelVM != null)
            {
                var adorner = new HelpTextAdorner(element, labelVM);
                adorner.Language = layer.Language;
                layer.Add(adorner);
            }
        }

        public static TextVM GetHelpText(UIElement target)
        {
            return (TextVM)target.GetValue(HelpTextProperty);
        }

        public static void SetHelpText(UIElement target, TextVM value)
        {
            target.SetValue(HelpTextProperty, value);
        }

        /// <summary>
        /// For KeyTextVM labels using either of the two loss-of-data-period help keys, the manual
        /// info part is hidden. Every other label keeps the HelpText control's default.
        /// </summary>
        public HelpTextAdorner(FrameworkElement adornedElement, TextVM label)
            : base(adornedElement)
        {
            _label = label;
            _help = new HelpText();
            _help.DataContext = _label;
            _help.Language = adornedElement.Language;

            if (label != null && label is KeyTextVM)
            {
                var key = (label as KeyTextVM).TextKey;

                if (key == CALVAVO.Language.TextKey.DataEntryLossOfDataPeriodsMissing_Help ||
                    key == CALVAVO.Language.TextKey.DataEntryLossOfDataPeriodsMissingReplaced_Help)
                {             
                    _help.ShowManualInfo = false;
                }
            }
        }

        /// <summary>
        /// Puts the offset from RelativeLocation on top of the layer's own transform, so the box
        /// follows the element. The offset is recomputed on each call from the help control's
        /// current actual size.
        /// </summary>
        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            var result = new GeneralTransformGroup();
            result.Children.Add(base.GetDesiredTransform(transform));
            var location = RelativeLocation();
            result.Children.Add(new TranslateTransform(location.X, location.Y));
            return result;
        }

        /// <summary>
        /// The adorner takes exactly the size the help control asks for.
        /// </summary>
        protected override Size MeasureOverride(Size constraint)
        {
            _help.Measure(constraint);
            var size = _help.DesiredSize;
            return size;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            _help.Arrange(new Rect(finalSize));
            return finalSize;
        }

        /// <summary>
        /// There is one visual child, so the index is ignored.
        /// </summary>
        protected override Visual GetVisualChild(int index)
        {
            return _help;
        }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        /// <summary>
        /// By default the box is centered horizontally over the element and sits 5 units above it.
        /// With a page, three y offsets and three x offsets give nine pairs; dropping (0,0) leaves
        /// eight candidates, tried row by row: above, then level, then 15 below; within each row
        /// left, aligned, then 15 right. For a 100 by 40 box the order starts (-115,-45), (0,-45),
        /// (15,-45), (-115,0). The first candidate whose box fits the page wins. If none fits, the
        /// default is returned.
        /// </summary>
        private Point RelativeLocation()
        {
            var pageElement = GetPageElement(AdornedElement);
            // ActualWidth and ActualHeight stay zero until the help control is first arranged, so
            // the first placement treats the box as a point.
            var helpSize = new Size(_help.ActualWidth, _help.ActualHeight);

            var defaultLocation = new Point(
                -(helpSize.Width / 2),
                -(helpSize.Height + 5)); //5 is padding

            if (pageElement != null && AdornedElement.IsDescendantOf(pageElement))
            {
                var pageSize = new Size(pageElement.ActualWidth, pageElement.ActualHeight);

                var yOffsets = new List<double>();
                yOffsets.Add(-(helpSize.Height + 5)); //try above first
                yOffsets.Add(0);
                yOffsets.Add(15);

                var xOffsets = new List<double>();
                xOffsets.Add(-(helpSize.Width + 15));
                xOffsets.Add(0);
                xOffsets.Add(15);

                var offsets =
                    (from p in yOffsets
                     from q in xOffsets
                     select new Point(q, p)).Where(p => p.X != 0 || p.Y != 0)
                    .ToArray();

                foreach (var offset in offsets)
                {
                    // TranslatePoint maps the offset from the element's coordinates into the
                    // page's coordinates, where the bounds test is done.
                    var transform = AdornedElement.TranslatePoint(offset, pageElement);
                    if (ElementInBounds(pageSize, transform, helpSize))
                    {
                        return offset;
                    }
                }
            }
            return defaultLocation;
        }

        /// <summary>
        /// Ensure the help box stays within the page
        /// </summary>
        private bool ElementInBounds(Size pageSize, Point location, Size elementSize)
        {
            // All four corners of the box are checked against the page.
            return PointInBounds(pageSize, location)
                   && PointInBounds(pageSize, location, elementSize.Width, 0)
                   && PointInBounds(pageSize, location, elementSize.Width, elementSize.Height)
                   && PointInBounds(pageSize, location, 0, elementSize.Height);
        }

        private bool PointInBounds(Size pageSize, Point location, double xOffset, double yOffset)
        {
            return PointInBounds(pageSize,
                                 new Point(location.X + xOffset, location.Y + yOffset));
        }

        private bool PointInBounds(Size pageSize, Point location)
        {
            // The bounds are inclusive, so a corner lying exactly on the page edge still counts as
            // inside.
            return location.X >= 0 && location.Y >= 0 &&
                   location.X <= pageSize.Width && location.Y <= pageSize.Height;
        }
    }
}
