using System;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using CALVAVO.Common.WPF.Drag;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.ComponentModel;
using log4net;

namespace CALVAVO.Adorners
{
    /// <summary>
    /// It Adorn the function block when it is dragged
    /// </summary>
    public class DragFunctionalElementAdorner : Adorner, IDisposable
    {
        private static readonly ILog _log = LogManager.GetLogger(typeof(DragFunctionalElementAdorner));
        /// <summary>
        /// Attached to a block element; true installs one adorner of this type on the element's
        /// adorner layer, false removes it. Defaults to false.
        /// </summary>
        public static readonly DependencyProperty IsActiveProperty = DependencyProperty.RegisterAttached("IsActive", typeof(bool), typeof(DragFunctionalElementAdorner), new UIPropertyMetadata(false, IsActiveChanged));
        private Border _border;
        private bool _currentlyDragging;
        private static readonly SolidColorBrush _blueBrush = new SolidColorBrush(Colors.Blue);
        private EventHandler _evDraggedElement_SizeOrOffsetChange;
        private FrameworkElement _adornedElement;
        private bool _hasDisposed = false;
        private static readonly DependencyPropertyDescriptor DragOffsetPropertyDescriptor = DependencyPropertyDescriptor.FromProperty(DragDropProperties.DragOffsetProperty, typeof(FrameworkElement));
        private static readonly DependencyPropertyDescriptor ActualHeightDescriptor = DependencyPropertyDescriptor.FromProperty(FrameworkElement.ActualHeightProperty, typeof(FrameworkElement));
        private static readonly DependencyPropertyDescriptor ActualWidthDescriptor = DependencyPropertyDescriptor.FromProperty(FrameworkElement.ActualWidthProperty, typeof(FrameworkElement));

        static void IsActiveChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Throws if the property is set on something that is not a FrameworkElement.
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
            // Applies the new value at once, since the element may already be loaded and visible
            // and no further event would come.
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
        /// Keeps at most one live adorner per element: it exists only while IsActive, IsLoaded and
        /// IsVisible all hold. Does nothing on a null element or when no adorner layer is found
        /// above it, so activation before the element is in a layer takes effect on the later
        /// Loaded event.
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
                        if (a is DragFunctionalElementAdorner)
                        {
                            var adorner = (DragFunctionalElementAdorner)a;
                            // An adorner disposes itself on Unloaded but stays in the layer; such
                            // a stale one is removed here so a fresh one, with live handlers, can
                            // replace it on reload.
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
                var newAdorner = new DragFunctionalElementAdorner(element);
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
                        if (a is DragFunctionalElementAdorner)
                        {
                            (a as DragFunctionalElementAdorner).Dispose();
                            // Dispose first so the property-change handlers are detached before
                            // the adorner leaves the layer.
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
        /// Initializes a new instance of the <see cref="DragFunctionalElementAdorner"/> class.
        /// </summary>
        /// <param name="adornedElement">The adorned element.</param>
        public DragFunctionalElementAdorner(FrameworkElement adornedElement)
            : base(adornedElement)
        {
            _evDraggedElement_SizeOrOffsetChange = new EventHandler(DraggedElement_SizeOrOffsetChange);
            this._adornedElement = adornedElement;
            // installeer een eventhandler als de Offset, Actualheight of ActualWidth van het adornedElement veranderd
            DragOffsetPropertyDescriptor.AddValueChanged(adornedElement, _evDraggedElement_SizeOrOffsetChange);
            ActualHeightDescriptor.AddValueChanged(adornedElement, _evDraggedElement_SizeOrOffsetChange);
            ActualWidthDescriptor.AddValueChanged(adornedElement, _evDraggedElement_SizeOrOffsetChange);
            adornedElement.Unloaded += adornedElement_Unloaded;

            // The blue brush marks the idle state: the setter of CurrentlyDragging compares
            // against this shared instance to tell whether a snapshot is showing.
            _border = new Border();
            _border.Background = _blueBrush;
            AddVisualChild(_border);
            if (_log.IsDebugEnabled)
                _log.DebugFormat("Created");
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
            // Guards against a second detach when both Unloaded and CreateOrDestroy call Dispose.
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
                if (_log.IsDebugEnabled)
                    _log.DebugFormat("Disposed");
            }
        }

        public bool HasDisposed
        {
            get { return _hasDisposed; }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is currently dragging.
        /// </summary>
        /// <value>
        /// 	<c>true</c> if this instance is currently dragging; otherwise, <c>false</c>.
        /// </value>
        protected bool CurrentlyDragging
        {
            get
            {
                return _currentlyDragging;
            }
            set
            {
                _currentlyDragging = value;
                // Takes the snapshot only on the change from idle to dragging, so the image is
                // made once per drag and not on every offset change.
                if (_currentlyDragging && _border.Background == _blueBrush)
                {
                    _border.Width = _adornedElement.ActualWidth;
                    _border.Height = _adornedElement.ActualHeight;
                    // maak een background van het draggedElement
                    _border.Background = new ImageBrush(ConvertToBitmapSource(this._adornedElement));
                    this.Visibility = Visibility.Visible;
                    this._adornedElement.Opacity = 0.5;
                    if (_log.IsDebugEnabled)
                        _log.DebugFormat("CreateBackground");
                }
                else
                    if (! _currentlyDragging && _border.Background != _blueBrush)
                {
                    _border.Background = _blueBrush;
                    this.Visibility = Visibility.Hidden;
                    this._adornedElement.Opacity = 1;
                    if (_log.IsDebugEnabled)
                        _log.DebugFormat("HideBackground");
                }
            }
        }


        /// <summary>
        /// Converts to bitmap source.
        /// </summary>
        /// <param name="element">The element.</param>
        private BitmapSource ConvertToBitmapSource(UIElement element)
        {
            // Size is truncated to whole pixels at 96 dpi, for example 120.7 by 40.2 becomes a 120
            // by 40 bitmap; a zero size yields an empty image.
            var target = new RenderTargetBitmap((Int32)element.RenderSize.Width,
            (Int32)element.RenderSize.Height, 96, 96, PixelFormats.Pbgra32);

            var brush = new VisualBrush(element);

            var visual = new DrawingVisual();
            var drawingContext = visual.RenderOpen();

            drawingContext.DrawRectangle(brush, null,
              new Rect(new Point(0, 0),
              new Point(element.RenderSize.Width, element.RenderSize.Height)));
            drawingContext.Close();

            target.Render(visual);
            return target;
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
            Vector currentDragOffsetVector = DragDropProperties.GetDragOffset(_adornedElement);
            // A drag with zero offset in both axes counts as not dragging, so no snapshot appears
            // before the pointer has moved.
            CurrentlyDragging = isDragging && (currentDragOffsetVector.X != 0 || currentDragOffsetVector.Y != 0);
        }

        /// <summary>
        /// Gets the desired transform.
        /// </summary>
        /// <param name="transform">The transform.</param>
        public override GeneralTransform GetDesiredTransform(GeneralTransform transform)
        {
            Vector currentDragOffsetVector = DragDropProperties.GetDragOffset(_adornedElement);
            GeneralTransform baseTransformation = base.GetDesiredTransform(transform);

            GeneralTransformGroup childTransformations = new GeneralTransformGroup();
            // The drag offset is applied before the base transform, so the snapshot moves by the
            // offset in the element's own coordinates; an offset of (30, -10) draws it 30 right
            // and 10 up of the block.
            childTransformations.Children.Add(new TranslateTransform(currentDragOffsetVector.X, currentDragOffsetVector.Y));
            if (baseTransformation != null)
                // maak het completer, door ook de basis transformation toe te voegen
                childTransformations.Children.Add(baseTransformation);
            return childTransformations;
        }

        /// <summary>
        /// When overridden in a derived class, represents the adorner's desired size.
        /// </summary>
        /// <param name="constraint">The size that this element computes for the positioning of elements.</param>
        protected override Size MeasureOverride(Size constraint)
        {
            _border.Measure(constraint);
            return _border.DesiredSize;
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
            return this._border;
        }

        /// <summary>
        /// When overridden in a derived class, positions child elements and determines a size for a <see cref="T:System.Windows.FrameworkElement"/> derived class.
        /// </summary>
        /// <param name="finalSize">The final area within the parent that this object should use to arrange itself and its children.</param>
        /// <returns>The actual size that is used after the element is arranged in layout.</returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            _border.Arrange(new Rect(finalSize));
            return finalSize;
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
