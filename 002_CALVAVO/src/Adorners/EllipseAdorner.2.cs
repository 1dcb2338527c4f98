using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;

namespace CALVAVO.Adorners
{
    /// <summary>
    /// Draws a white-filled ellipse with a 2-pixel dark grey outline over the adorned element,
    /// switched on and off by the IsActive attached property.
    /// </summary>
    public class EllipseAdorner : Adorner
    {
        public static readonly DependencyProperty IsActiveProperty =
            DependencyProperty.RegisterAttached("IsActive", typeof(bool), typeof(EllipseAdorner),
                                                new UIPropertyMetadata(false, IsActiveChanged));

        private static readonly DependencyPropertyDescriptor ActualHeightDescriptor = DependencyPropertyDescriptor.FromProperty(FrameworkElement.ActualHeightProperty, typeof (FrameworkElement));
        private static readonly DependencyPropertyDescriptor ActualWidthDescriptor = DependencyPropertyDescriptor.FromProperty(FrameworkElement.ActualWidthProperty, typeof(FrameworkElement));

        private Ellipse _child;
        private readonly FrameworkElement _adornedElement;

        private static void IsActiveChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (FrameworkElement)d;
            var value = (bool)e.NewValue;

            // With no adorner layer yet, applying waits for the element's next visibility change.
            // The handler then reads the current IsActive value.
            var layer = AdornerLayer.GetAdornerLayer(element);
            if (layer != null)
            {
                SetValueOnAdorner(element, layer, value);
            }
            else
            {
                element.IsVisibleChanged += element_IsVisibleChanged;
            }
        }

        static void element_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var element = (FrameworkElement)sender;
            var layer = AdornerLayer.GetAdornerLayer(element);
            if (layer != null)
            {
                var isActive = GetIsActive(element);
                SetValueOnAdorner(element, layer, isActive);
                element.IsVisibleChanged -= element_IsVisibleChanged;
            }
        }

        static void SetValueOnAdorner(FrameworkElement element, AdornerLayer layer, bool isActiveValue)
        {
            // When an EllipseAdorner already exists nothing is added, so setting true repeatedly
            // still gives one ellipse.
            if (isActiveValue)
            {
                var existingAdorners = layer.GetAdorners(element);
                if (existingAdorners != null)
                {
                    foreach (var existingLeftAdorner in existingAdorners)
                    {
                        if (existingLeftAdorner is EllipseAdorner)
                        {
                            return;
                        }
                    }
                }

                var adorner = new EllipseAdorner(element);
                layer.Add(adorner);
            }
            else
            {
                // False removes every EllipseAdorner on the element.
                var existingAdorners = layer.GetAdorners(element);
                if (existingAdorners != null)
                {
                    foreach (var existingLeftAdorner in existingAdorners)
                    {
                        if (existingLeftAdorner is EllipseAdorner)
                        {
                            layer.Remove(existingLeftAdorner);
                        }
                    }
                }
            }
        }

        public static bool GetIsActive(UIElement target)
        {
            return (bool)target.GetValue(IsActiveProperty);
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
            _child.Stroke = new SolidColorBrush(Color.FromRgb(0x44, 0x44, 0x44));
            _child.StrokeThickness = 2;
            // The ellipse keeps the element's size at the moment the adorner is created and does
            // not follow later resizes.
            _child.Height = _adornedElement.ActualHeight;
            _child.Width = _adornedElement.ActualWidth;
            // The fill is opaque, so the element's content is covered inside the ellipse.
            _child.Fill = new SolidColorBrush(Colors.White);
        }

        ~EllipseAdorner()
        {
        }

        /// <summary>
        /// Only the base transform is used, so the ellipse sits on the element's top-left corner
        /// with no offset.
        /// </summary>
        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            return new GeneralTransformGroup
            {
                Children =
                    {
                        base.GetDesiredTransform(transform)
                    }
            };
        }

        protected override Size MeasureOverride(Size constraint)
        {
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
            return _child;
        }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }
    }
}
