/*
 * Draws an ellipse with a white fill and a 2-pixel stroke over any FrameworkElement whose attached
 * IsActive property is true, and takes it away when the property goes false. The property-changed
 * callback applies the value at once if the element already has an adorner layer. Otherwise it
 * subscribes to IsVisibleChanged and applies the value when a layer can be found.
 * SetValueOnAdorner keeps at most one EllipseAdorner per element. Each adorner hosts a single
 * Ellipse visual, sized from the element's actual size when it is built and arranged to fill the
 * adorner.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;


namespace CALVAVO.Adorners
{
    public class EllipseAdorner : Adorner
    {
        private Ellipse _child;
        private FrameworkElement _adornedElement;

        public static readonly DependencyProperty IsActiveProperty =
            DependencyProperty.RegisterAttached("IsActive", typeof(bool), typeof(EllipseAdorner),
                                                new UIPropertyMetadata(false, IsActiveChanged));
        private static readonly DependencyPropertyDescriptor ActualHeightDescriptor = DependencyPropertyDescriptor.FromProperty(FrameworkElement.ActualHeightProperty, typeof(FrameworkElement));
        private static readonly DependencyPropertyDescriptor ActualWidthDescriptor = DependencyPropertyDescriptor.FromProperty(FrameworkElement.ActualWidthProperty, typeof(FrameworkElement));


        private static void IsActiveChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The casts assume the property is only attached to FrameworkElements and holds a
            // bool; any other target throws InvalidCastException here.
            var element = (FrameworkElement)d;
            var newValue = (bool)e.NewValue;
            var layer = AdornerLayer.GetAdornerLayer(element);
            if (layer != null)
            {
                // element was already loaded, set value
                SetValueOnAdorner(element, layer, newValue);
            }
            else
            {
                // wait for the element to be loaded
                element.IsVisibleChanged += element_IsVisibleChanged;
            }
        }

        static void element_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The handler reads the current IsActive value rather than the value at subscription
            // time, so only the latest setting is applied once a layer exists.
            var element = (FrameworkElement)sender;
            var layer = AdornerLayer.GetAdornerLayer(element);
            if (layer != null)
            {
                var isActive = GetIsActive(element);
                SetValueOnAdorner(element, layer, isActive);
                // The handler unsubscribes only after a layer has been found. Visibility changes
                // that still find no layer leave it attached for the next change.
                element.IsVisibleChanged -= element_IsVisibleChanged;
            }
        }

        private static void SetValueOnAdorner(FrameworkElement element, AdornerLayer layer, bool isActiveValue)
        {
            // When adding, the method checks the element's existing adorners first, so setting
            // true twice still yields one ellipse.
            if (isActiveValue)
            {
                // look if the adorner is already set
                var adorners = layer.GetAdorners(element);
                if (adorners != null)
                {
                    foreach (var adorner in adorners)
                    {
                        if (adorner is EllipseAdorner)
                        {
                            // it is already set, do not add it twice
                            return;
                        }
                    }
                }
                var ellipseAdorner = new EllipseAdorner(element);
                layer.Add(ellipseAdorner);
            }
            else
            {
                // remove adorner
                var adorners = layer.GetAdorners(element);
                if (adorners != null)
                {
                    foreach (var adorner in adorners)
                    {
                        if (adorner is EllipseAdorner)
                        {
                            // Every EllipseAdorner on the element is removed, not only the first.
                            // A false value on an element without one does nothing.
                            layer.Remove(adorner);
                        }
                    }
                }
            }
        }

        public static bool GetIsActive(UIElement target)
        {
            return (bool)(target.GetValue(IsActiveProperty));
        }

        public static void SetIsActive(UIElement target, bool value)
        {
            target.SetValue(IsActiveProperty, value);
        }


        public EllipseAdorner(FrameworkElement adornedElement)
            : base(adornedElement)
        {
            _adornedElement = adornedElement;
            _child = new Ellipse();
            _child.Stroke = new SolidColorBrush(Color.FromRgb(68, 68, 68));
            _child.StrokeThickness = 2;
            // The size is copied once from ActualHeight/ActualWidth. These are zero if the element
            // has not been laid out yet.
            _child.Height = _adornedElement.ActualHeight;
            _child.Width = _adornedElement.ActualWidth;

            _child.Fill = new SolidColorBrush(Colors.White);
            AddVisualChild(_child);

        }

        ~EllipseAdorner()
        {
        }

        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            var result = new GeneralTransformGroup();
            // The base transform is wrapped in a group without any extra offset, so the ellipse
            // sits at the element's top-left.
            result.Children.Add(base.GetDesiredTransform(transform));
            return result;
        }


        protected override Size MeasureOverride(Size constraint)
        {
            // The adorner reports the ellipse's own desired size, which is capped by its fixed
            // Width and Height.
            _child.Measure(constraint);
            return _child.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            _child.Arrange(new Rect(finalSize));
            return finalSize;
        }

        protected override Visual GetVisualChild(int index)
        {
            // The index is ignored because there is exactly one visual child, matching
            // VisualChildrenCount.
            return _child;
        }

        protected override int VisualChildrenCount { get { return 1; } }
    }
}
