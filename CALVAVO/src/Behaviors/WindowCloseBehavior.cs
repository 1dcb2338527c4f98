using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace CALVAVO.Behaviors
{
    /// <summary>
    /// Lets the view model veto or react to the host window closing.
    /// </summary>
    public class WindowCloseBehavior : Behavior<UserControl>
    {
        public static DependencyProperty CloseCommandProperty = DependencyProperty.Register("CloseCommand", typeof(ICommand), typeof(WindowCloseBehavior), new PropertyMetadata(null));
        public ICommand CloseCommand
        {
            get { return (ICommand)GetValue(CloseCommandProperty); }
            set { SetValue(CloseCommandProperty, value); }
        }

        public static DependencyProperty CloseFailCommandProperty = DependencyProperty.Register("CloseFailCommand", typeof(ICommand), typeof(WindowCloseBehavior), new PropertyMetadata(null));
        public ICommand CloseFailCommand
        {
            get { return (ICommand)GetValue(CloseFailCommandProperty); }
            set { SetValue(CloseFailCommandProperty, value); }
        }

        private Window window;
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Loaded += AssociatedObject_Loaded;
        }

        protected override void OnDetaching()
        {
            // Unhooking from the window stops it from keeping this behavior and its commands
            // alive.
            AssociatedObject.Loaded -= AssociatedObject_Loaded;
            
            if (window != null)
            {
                window.Closing -= Window_Closing;
                window.Closed -= Window_Closed;
                window = null;
            }

            base.OnDetaching();
        }

        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            // The window can only be found after Loaded, once the control sits in a window. A
            // control hosted outside a Window leaves this null and nothing is hooked.
            window = Window.GetWindow(this.AssociatedObject);

            if (window != null)
            {
                window.Closing += Window_Closing;
                window.Closed += Window_Closed;
            }
        }

        /// <summary>
        /// Reached only when Closing was not cancelled, so CloseCommand runs without another
        /// CanExecute check.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            if(CloseCommand != null)
            {
                //Just in case the UserControl isn't disposed on user window close, make sure PropertyChanged handlers and system hooks are disposed
                CloseCommand.Execute(null);
            }
        }

        /// <summary>
        /// Closing is cancelled whenever CloseCommand.CanExecute returns false, and
        /// CloseFailCommand then runs, e.g. to tell the user why. With no CloseCommand the window
        /// always closes.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            bool stopClosing = false;

            if (CloseCommand != null)
            {
                // We need to know if we should stop closing.
                // Only the CanExecute function tells us that info, and it normally
                // prevents if from executing by default.  So negate it to see if we should prevent closing.
                stopClosing = !CloseCommand.CanExecute(null);
            }

            if (stopClosing && CloseFailCommand != null)
            {
                CloseFailCommand.Execute(null);
            }

            e.Cancel = stopClosing;
        }
    }
}
