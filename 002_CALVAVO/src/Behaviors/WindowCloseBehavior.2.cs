using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace CALVAVO.Behaviors
{
    /// <summary>
    /// Attaches to a UserControl but works on its hosting window. It hooks that window on Loaded
    /// because Window.GetWindow finds no window until the control is placed in one.
    /// </summary>
    public class WindowCloseBehavior : Behavior<UserControl>
    {
        public static DependencyProperty CloseCommandProperty = DependencyProperty.Register("CloseCommand", typeof(ICommand), typeof(WindowCloseBehavior), new PropertyMetadata(null));
        public static DependencyProperty CloseFailCommandProperty = DependencyProperty.Register("CloseFailCommand", typeof(ICommand), typeof(WindowCloseBehavior), new PropertyMetadata(null));

        private Window window;

        public ICommand CloseCommand
        {
            get
            {
                return (ICommand)this.GetValue(CloseCommandProperty);
            }
            set
            {
                SetValue(CloseCommandProperty, value);
            }
        }
        public ICommand CloseFailCommand
        {
            get
            {
                return (ICommand)this.GetValue(CloseFailCommandProperty);
            }
            set
            {
                SetValue(CloseFailCommandProperty, value);
            }
        }
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.Loaded += new RoutedEventHandler(AssociatedObject_Loaded);
        }
        protected override void OnDetaching()
        {
            // Unhooks the window as well as Loaded, so a detached behavior no longer vetoes
            // closes.
            AssociatedObject.Loaded -= new RoutedEventHandler(AssociatedObject_Loaded);
            if (window != null)
            {
                window.Closing -= Window_Closing;
                window.Closed -= Window_Closed;
                window = null;
            }
            base.OnDetaching();
        }


        void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            window = Window.GetWindow(this.AssociatedObject);
            if (window != null)
            {
                window.Closing += Window_Closing;
                window.Closed += Window_Closed;
            }
        }

        /// <summary>
        /// Execute runs only after the close went through, so CanExecute acts as the veto and
        /// Execute as the follow-up.
        /// </summary>
        void Window_Closed(object sender, System.EventArgs e)
        {
            if (CloseCommand != null)
            {
                CloseCommand.Execute(null);
            }
        }

        /// <summary>
        /// A close is refused only when CloseCommand exists and its CanExecute(null) returns false.
        /// CloseFailCommand runs only on a refusal. With no CloseCommand, the window always closes.
        /// </summary>
        void Window_Closing(object sender, CancelEventArgs e)
        {
            bool error = false;
            if (CloseCommand!=null)
            {
                error = !CloseCommand.CanExecute(null);
            }
            if (error&&CloseFailCommand!=null)
            {
                CloseFailCommand.Execute(null);
            }
            e.Cancel = error;
        }
    }
}
