using System.Windows;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace CALVAVO.Common.WPF.Drag
{
    /// <summary>
    /// Attached properties that let an element be dragged with the left mouse button
    /// (IsDragSource). While the mouse is held down and has moved a few pixels, the element is
    /// IsDragging and DragOffset is how far the mouse has moved from where it was pressed; the
    /// drag adorners follow both. On release the element's DropCommand runs with the DropTarget of
    /// the element dropped on, when there is one and the command is set; otherwise its MoveCommand
    /// runs with the offset (a CALVAVO.Common.Geometry.Point). A DropTarget that is a command runs
    /// instead, with the dragged element's DataContext, when it takes that (the equipment tab's drop
    /// points). A drag source inside another one drags alone.
    /// </summary>
    public static class DragDropProperties
    {
        /// <summary>How far the mouse must move before a press becomes a drag.</summary>
        private const double DragThreshold = 4;

        public static readonly DependencyProperty IsDragSourceProperty = DependencyProperty.RegisterAttached(
            "IsDragSource", typeof(bool), typeof(DragDropProperties), new UIPropertyMetadata(false, IsDragSourceChanged));

        public static readonly DependencyProperty MoveCommandProperty = DependencyProperty.RegisterAttached(
            "MoveCommand", typeof(ICommand), typeof(DragDropProperties), new UIPropertyMetadata(null));

        public static readonly DependencyProperty DropCommandProperty = DependencyProperty.RegisterAttached(
            "DropCommand", typeof(ICommand), typeof(DragDropProperties), new UIPropertyMetadata(null));

        public static readonly DependencyProperty DropTargetProperty = DependencyProperty.RegisterAttached(
            "DropTarget", typeof(object), typeof(DragDropProperties), new UIPropertyMetadata(null));

        /// <summary>Arranging again on a change lets the adorner layer move the drag adorners.</summary>
        public static readonly DependencyProperty DragOffsetProperty = DependencyProperty.RegisterAttached(
            "DragOffset", typeof(Vector), typeof(DragDropProperties), new FrameworkPropertyMetadata(new Vector(), FrameworkPropertyMetadataOptions.AffectsArrange));

        public static readonly DependencyProperty IsDraggingProperty = DependencyProperty.RegisterAttached(
            "IsDragging", typeof(bool), typeof(DragDropProperties), new UIPropertyMetadata(false));

        /// <summary>Where the mouse was pressed on the element (a Point), while it is held down.</summary>
        private static readonly DependencyProperty PressPointProperty = DependencyProperty.RegisterAttached(
            "PressPoint", typeof(Point?), typeof(DragDropProperties), new UIPropertyMetadata(null));

        #region Accessors

        public static bool GetIsDragSource(UIElement target)
        {
            return (bool)target.GetValue(IsDragSourceProperty);
        }

        public static void SetIsDragSource(UIElement target, bool value)
        {
            target.SetValue(IsDragSourceProperty, value);
        }

        public static ICommand GetMoveCommand(UIElement target)
        {
            return (ICommand)target.GetValue(MoveCommandProperty);
        }

        public static void SetMoveCommand(UIElement target, ICommand value)
        {
            target.SetValue(MoveCommandProperty, value);
        }

        public static ICommand GetDropCommand(UIElement target)
        {
            return (ICommand)target.GetValue(DropCommandProperty);
        }

        public static void SetDropCommand(UIElement target, ICommand value)
        {
            target.SetValue(DropCommandProperty, value);
        }

        public static object GetDropTarget(DependencyObject target)
        {
            return target.GetValue(DropTargetProperty);
        }

        public static void SetDropTarget(DependencyObject target, object value)
        {
            target.SetValue(DropTargetProperty, value);
        }

        public static Vector GetDragOffset(UIElement target)
        {
            return (Vector)target.GetValue(DragOffsetProperty);
        }

        /// <summary>Whether the element is being dragged.</summary>
        public static bool GetIsDragging(UIElement target)
        {
            return (bool)target.GetValue(IsDraggingProperty);
        }

        #endregion Accessors

        #region Mouse handling

        private static void IsDragSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (UIElement)d;
            if ((bool)e.NewValue)
            {
                // Handled presses count too: a mouse binding on the element may have taken it.
                element.AddHandler(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(Element_MouseLeftButtonDown), true);
                element.MouseMove += Element_MouseMove;
                element.MouseLeftButtonUp += Element_MouseLeftButtonUp;
                element.LostMouseCapture += Element_LostMouseCapture;
            }
            else
            {
                element.RemoveHandler(UIElement.MouseLeftButtonDownEvent, new MouseButtonEventHandler(Element_MouseLeftButtonDown));
                element.MouseMove -= Element_MouseMove;
                element.MouseLeftButtonUp -= Element_MouseLeftButtonUp;
                element.LostMouseCapture -= Element_LostMouseCapture;
            }
        }

        private static void Element_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var element = (UIElement)sender;
            if (InnermostDragSource(e.OriginalSource as DependencyObject) == element)
            {
                element.SetValue(PressPointProperty, e.GetPosition(element));
            }
        }

        private static void Element_MouseMove(object sender, MouseEventArgs e)
        {
            var element = (UIElement)sender;
            var pressPoint = (Point?)element.GetValue(PressPointProperty);
            if (pressPoint == null)
            {
                return;
            }
            if (e.LeftButton != MouseButtonState.Pressed)
            {
                EndDrag(element);
                return;
            }

            Vector offset = e.GetPosition(element) - pressPoint.Value;
            if (!GetIsDragging(element))
            {
                if (offset.Length < DragThreshold)
                {
                    return;
                }
                element.SetValue(IsDraggingProperty, true);
                element.CaptureMouse();
            }
            element.SetValue(DragOffsetProperty, offset);
        }

        private static void Element_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            var element = (UIElement)sender;
            if (!GetIsDragging(element))
            {
                element.ClearValue(PressPointProperty);
                return;
            }

            Vector offset = GetDragOffset(element);
            object target = FindDropTarget(element, e);
            EndDrag(element);
            e.Handled = true;

            ICommand dropCommand = GetDropCommand(element);
            ICommand moveCommand = GetMoveCommand(element);
            var targetCommand = target as ICommand;
            if (targetCommand != null)
            {
                object data = ((FrameworkElement)element).DataContext;
                if (Takes(targetCommand, data))
                {
                    targetCommand.Execute(data);
                }
            }
            else if (dropCommand != null && target != null)
            {
                if (dropCommand.CanExecute(target))
                {
                    dropCommand.Execute(target);
                }
            }
            else if (moveCommand != null)
            {
                var parameter = new CALVAVO.Common.Geometry.Point(offset.X, offset.Y);
                if (moveCommand.CanExecute(parameter))
                {
                    moveCommand.Execute(parameter);
                }
            }
        }

        /// <summary>Whether the command takes the data; data of another type is refused.</summary>
        private static bool Takes(ICommand command, object data)
        {
            try
            {
                return command.CanExecute(data);
            }
            catch (System.InvalidCastException)
            {
                return false;
            }
        }

        private static void Element_LostMouseCapture(object sender, MouseEventArgs e)
        {
            EndDrag((UIElement)sender);
        }

        private static void EndDrag(UIElement element)
        {
            element.ClearValue(PressPointProperty);
            if (GetIsDragging(element))
            {
                element.SetValue(IsDraggingProperty, false);
                element.SetValue(DragOffsetProperty, new Vector());
                element.ReleaseMouseCapture();
            }
        }

        /// <summary>The first drag source at or above the element pressed.</summary>
        private static UIElement InnermostDragSource(DependencyObject pressed)
        {
            for (DependencyObject current = pressed; current != null; current = Parent(current))
            {
                var element = current as UIElement;
                if (element != null && GetIsDragSource(element))
                {
                    return element;
                }
            }
            return null;
        }

        /// <summary>
        /// The DropTarget of the element under the mouse or the nearest one above it that has
        /// one; adorners (the drag's own pictures) are looked through.
        /// </summary>
        private static object FindDropTarget(UIElement source, MouseEventArgs e)
        {
            var root = Window.GetWindow(source) as Visual ?? PresentationSource.FromVisual(source)?.RootVisual;
            if (root == null)
            {
                return null;
            }

            DependencyObject hit = null;
            VisualTreeHelper.HitTest(root,
                candidate => candidate is Adorner ? HitTestFilterBehavior.ContinueSkipSelfAndChildren : HitTestFilterBehavior.Continue,
                result =>
                {
                    hit = result.VisualHit;
                    return HitTestResultBehavior.Stop;
                },
                new PointHitTestParameters(e.GetPosition((IInputElement)root)));

            for (DependencyObject current = hit; current != null; current = Parent(current))
            {
                object target = GetDropTarget(current);
                if (target != null)
                {
                    return target;
                }
            }
            return null;
        }

        private static DependencyObject Parent(DependencyObject child)
        {
            return child is Visual || child is System.Windows.Media.Media3D.Visual3D
                ? VisualTreeHelper.GetParent(child)
                : LogicalTreeHelper.GetParent(child);
        }

        #endregion Mouse handling
    }
}
