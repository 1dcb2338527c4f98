using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;
using CALVAVO.Common.WPF.Drag;
using System.ComponentModel;

namespace CALVAVO.Adorners
{
    /// <summary>
    /// It adorn at the centre of the adorned element a line to the current drag position.
    /// </summary>
    public class DragLineAdorner : Adorner, IDisposable
    {
        /// <summary>
        /// Same switch as in DragFunctionalElementAdorner: true installs one line adorner per
        /// element, false removes it.
        /// </summary>
        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.RegisterAttached("IsActive", typeof(bool), typeof(DragLineAdorner), new UIPropertyMetadata(false, IsActiveChanged));
        private static readonly DependencyPropertyDescriptor DragOffsetPropertyDescriptor = DependencyPropertyDescriptor.FromProperty(DragDropProperties.DragOffsetProperty, typeof(FrameworkElement));
        private static readonly DependencyPropertyDescriptor ActualHeightDescriptor = DependencyPropertyDescriptor.FromProperty(FrameworkElement.ActualHeightProperty, typeof(FrameworkElement));
        private static readonly DependencyPropertyDescriptor ActualWidthDescriptor = DependencyPropertyDescriptor.FromProperty(FrameworkElement.ActualWidthProperty, typeof(FrameworkElement));
        private Line _line;
        private EventHandler _evDraggedElement_SizeOrOffsetChange;
        private FrameworkElement _adornedElement;
        private bool _hasDisposed = false;

        private static void IsActiveChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement element = (FrameworkElement)d;
            bool value = (bool)e.NewValue;
            if (value)
            {
                element.IsVisibleChanged += element_IsVisibleChanged;
                element.Loaded += element_Loaded;
                element.Unloaded += element_Unloaded;
            }
            else
            {
                element.IsVisibleChanged -= element_IsVisibleChanged;
                element.Loaded -= element_Loaded;
                element.Unloaded -= element_Unloaded;
            }
            // Applies the new value immediately for an element that is already loaded and visible.
            CreateOrDestroy(element);
        }

        static void element_Unloaded(object sender, RoutedEventArgs e)
        {
            CreateOrDestroy(sender as FrameworkElement);
        }

        static void element_Loaded(object sender, RoutedEventArgs e)
        {
            CreateOrDestroy(sender as FrameworkElement);
        }

        static void element_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            CreateOrDestroy(sender as FrameworkElement);
        }

        /// <summary>
        /// At most one live line adorner per element, present only while IsActive, IsLoaded and
        /// IsVisible all hold; a null element or missing adorner layer means no change.
        /// </summary>
        static void CreateOrDestroy(FrameworkElement element)
        {
            if (element == null)
                return;
            AdornerLayer layer = AdornerLayer.GetAdornerLayer(element);
            if (layer == null)
                return;
            if (GetIsActive(element) && element.IsLoaded && element.IsVisible)
            {
                Adorner[] adorners = layer.GetAdorners(element);
                if (adorners != null)
                {
                    foreach (var a in adorners)
                    {
                        if (a is DragLineAdorner)
                        {
                            var adorner = (DragLineAdorner)a;
                            // A self-disposed adorner left over after Unloaded is dropped so a new
                            // one with attached handlers is created.
                            if (adorner.HasDisposed)
                            {
                                layer.Remove(adorner);
                            }
                            else
                            {
                                return;  // <-- we already got the adorner installed
                            }
                        }
                    }
                }
                // we didn't find any existing adorner
                var newAdorner = new DragLineAdorner(element);
                layer.Add(newAdorner);
            }
            else
            {
                // we want to delete the adorner - if there is one
                Adorner[] adorners = layer.GetAdorners(element);
                if (adorners != null)
                {
                    foreach (var a in adorners)
                    {
                        if (a is DragLineAdorner)
                        {
                            (a as DragLineAdorner).Dispose();
                            // Handlers are detached before removal from the layer.
                            layer.Remove(a);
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

        /// <summary>
        /// Initializes a new instance of the <see cref="DragLineAdorner"/> class.
        /// </summary>
        /// <param name="adornedElement">The adorned element.</param>
        public DragLineAdorner(FrameworkElement adornedElement)
            : base(adornedElement)
        {
            _evDraggedElement_SizeOrOffsetChange = new EventHandler(DraggedElement_SizeOrOffsetChange);
            this._adornedElement = adornedElement;
            // installeer een eventhandler als de Offset, Actualheight of ActualWidth van het adornedElement veranderd
            DragOffsetPropertyDescriptor.AddValueChanged(adornedElement, _evDraggedElement_SizeOrOffsetChange);
            ActualHeightDescriptor.AddValueChanged(adornedElement, _evDraggedElement_SizeOrOffsetChange);
            ActualWidthDescriptor.AddValueChanged(adornedElement, _evDraggedElement_SizeOrOffsetChange);
            adornedElement.Unloaded += adornedElement_Unloaded;
            _line = new Line();
            _line.Stroke = new SolidColorBrush(Colors.Black);
            _line.StrokeThickness = 1;
            AddVisualChild(_line);
        }

        private void adornedElement_Unloaded(object sender, RoutedEventArgs e)
        {
            this.Dispose();
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // Makes a second call harmless, since Unloaded and CreateOrDestroy can both dispose.
            if (!_hasDisposed)
            {
                Dispose(true);
                _hasDisposed = true;
            }
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes the specified disposing.
        /// </summary>
        /// <param name="disposing">if set to <see langword="true"/> the unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                DragOffsetPropertyDescriptor.RemoveValueChanged((AdornedElement as FrameworkElement), _evDraggedElement_SizeOrOffsetChange);
                ActualHeightDescriptor.RemoveValueChanged((AdornedElement as FrameworkElement), _evDraggedElement_SizeOrOffsetChange);
                ActualWidthDescriptor.RemoveValueChanged((AdornedElement as FrameworkElement), _evDraggedElement_SizeOrOffsetChange);
                (AdornedElement as FrameworkElement).Unloaded -= adornedElement_Unloaded;
            }
        }

        public bool HasDisposed
        {
            get { return _hasDisposed; }
        }

        /// <summary>
        /// Draggeds the element_ size or offset change.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void DraggedElement_SizeOrOffsetChange(object sender, EventArgs e)
        {
            // We only want to show it when we are either 'IsDraggingProperty'
            bool isDragging = DragDropProperties.GetIsDragging(_adornedElement);
            if (isDragging)
            {
                Vector currentDragOffsetVector = DragDropProperties.GetDragOffset(_adornedElement);
                // The line starts at the element's centre, for example (60, 20) for a 120 by 40
                // block.
                _line.X1 = _adornedElement.ActualWidth / 2;
                _line.Y1 = _adornedElement.ActualHeight / 2;
                // The line ends where the mouse is: with offset (30, -10) and centre (60, 20) it
                // runs to (90, 10).
                _line.X2 = _line.X1 + currentDragOffsetVector.X;
                _line.Y2 = _line.Y1 + currentDragOffsetVector.Y;
                _line.Visibility = Visibility.Visible;
            }
            else
                _line.Visibility = Visibility.Hidden;

        }

        /// <summary>
        /// Gets the desired transform.
        /// </summary>
        /// <param name="transform">The transform.</param>
        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            // The zero translation adds no movement, so the line stays fixed to the element and
            // does not follow the drag offset.
            return new GeneralTransformGroup
            {
                Children = {
                              base.GetDesiredTransform(transform)
                                 , new TranslateTransform(0, 0) 
                          }
            };

        }

        /// <summary>
        /// When overridden in a derived class, represents the adorner's desired size.
        /// </summary>
        /// <param name="constraint">The size that this element computes for the positioning of elements.</param>
        protected override Size MeasureOverride(Size constraint)
        {
            _line.Measure(constraint);
            return _line.DesiredSize;
        }

        /// <summary>
        /// When overridden in a derived class, positions child elements and determines a size for a <see cref="T:System.Windows.FrameworkElement"/> derived class.
        /// </summary>
        /// <param name="finalSize">The final area within the parent that this object should use to arrange itself and its children.</param>
        /// <returns>The actual size that is used after the element is arranged in layout.</returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            _line.Arrange(new Rect(finalSize));

            return finalSize;
        }

        /// <summary>
        /// When implemented in a derived class, returns class-specific <see cref="T:System.Windows.Media.Visual"/> child at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the requested child in the collection.</param>
        /// <returns>
        /// The requested <see cref="T:System.Windows.Media.Visual"/> child at the specified index.
        /// </returns>
        protected override Visual GetVisualChild(int index)
        {
            // Only one child exists, so the index is not checked.
            return this._line;
        }

        /// <summary>
        /// When overridden in a derived class, gets a value that represents the number of visual child elements for this UIElement.
        /// </summary>
        /// <returns>
        /// The number of child <see cref="T:System.Windows.Media.Visual"/> elements for this element.
        /// </returns>
        protected override Int32 VisualChildrenCount
        {
            get
            {
                return 1;
            }
        }
    }
}
