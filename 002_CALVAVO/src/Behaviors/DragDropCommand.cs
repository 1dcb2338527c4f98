using System;
using System.Windows;
using System.Windows.Input;

namespace CALVAVO.Behaviors
{
    /// <summary>
    /// Drag and drop through view-model commands. An element with Data starts dragging that object
    /// when the mouse moves over it with the left button down; an element with Command accepts a
    /// dropped object that the command can execute with, and executes it (the drop points of the
    /// equipment tab).
    /// </summary>
    public static class DragDropCommand
    {
        public static readonly DependencyProperty DataProperty = DependencyProperty.RegisterAttached(
            "Data", typeof(object), typeof(DragDropCommand), new PropertyMetadata(null, OnDataChanged));

        public static readonly DependencyProperty CommandProperty = DependencyProperty.RegisterAttached(
            "Command", typeof(ICommand), typeof(DragDropCommand), new PropertyMetadata(null, OnCommandChanged));

        public static object GetData(DependencyObject element) { return element.GetValue(DataProperty); }

        public static void SetData(DependencyObject element, object value) { element.SetValue(DataProperty, value); }

        public static ICommand GetCommand(DependencyObject element) { return (ICommand)element.GetValue(CommandProperty); }

        public static void SetCommand(DependencyObject element, ICommand value) { element.SetValue(CommandProperty, value); }

        private static void OnDataChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (UIElement)d;
            element.MouseMove -= Source_MouseMove;
            element.MouseMove += Source_MouseMove;
        }

        private static void OnCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (UIElement)d;
            element.AllowDrop = true;
            element.DragOver -= Target_DragOver;
            element.DragOver += Target_DragOver;
            element.Drop -= Target_Drop;
            element.Drop += Target_Drop;
        }

        private static void Source_MouseMove(object sender, MouseEventArgs e)
        {
            var element = (DependencyObject)sender;
            if (e.LeftButton == MouseButtonState.Pressed && GetData(element) != null)
            {
                DragDrop.DoDragDrop(element, GetData(element), DragDropEffects.Copy);
            }
        }

        private static void Target_DragOver(object sender, DragEventArgs e)
        {
            e.Effects = Accepts((DependencyObject)sender, e) ? DragDropEffects.Copy : DragDropEffects.None;
            e.Handled = true;
        }

        private static void Target_Drop(object sender, DragEventArgs e)
        {
            if (Accepts((DependencyObject)sender, e))
            {
                GetCommand((DependencyObject)sender).Execute(Dropped(e));
            }
            e.Handled = true;
        }

        /// <summary>Whether the command takes the dropped object; an object of another type is refused.</summary>
        private static bool Accepts(DependencyObject target, DragEventArgs e)
        {
            ICommand command = GetCommand(target);
            try
            {
                return command != null && command.CanExecute(Dropped(e));
            }
            catch (InvalidCastException)
            {
                return false;
            }
        }

        private static object Dropped(DragEventArgs e)
        {
            string[] formats = e.Data.GetFormats();
            return formats.Length > 0 ? e.Data.GetData(formats[0]) : null;
        }
    }
}
