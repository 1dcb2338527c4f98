/*
 * UserControl exposing a visibility flag, a label and an integer value as dependency properties,
 * plus an ItemsControl that wraps each item in a ContentControl. The constructor points the
 * DataContext of the control's root content at the control itself, so the XAML can bind to these
 * properties by name. The UserControl's own DataContext stays inherited from its parent.
 */
using GalaSoft.MvvmLight;
using System.Windows;
using System.Windows.Controls;

namespace CALVAVO.Controls
{
    /// <summary>
    /// Interaction logic for TimerControl.xaml
    /// </summary>
    public partial class TimerControl : UserControl
    {
        public static readonly DependencyProperty IsTimerVisibleProperty =
            DependencyProperty.Register(nameof(IsTimerVisible), typeof(bool), typeof(TimerControl));

        public static readonly DependencyProperty TimerLabelProperty =
            DependencyProperty.Register(nameof(TimerLabel), typeof(string), typeof(TimerControl));

        public static readonly DependencyProperty TimerValueProperty =
            DependencyProperty.Register(nameof(TimerValue), typeof(int), typeof(TimerControl));

        public TimerControl()
        {
            // Content is created by InitializeComponent, so the DataContext assignment that
            // follows depends on running after this call.
            InitializeComponent();
            (Content as FrameworkElement).DataContext = this;
        }

        public bool IsTimerVisible
        {
            get { return (bool)GetValue(IsTimerVisibleProperty); }
            set { SetValue(IsTimerVisibleProperty, value); }
        }

        public string TimerLabel
        {
            get { return (string)GetValue(TimerLabelProperty); }
            set { SetValue(TimerLabelProperty, value); }
        }

        public int TimerValue
        {
            get { return (int)GetValue(TimerValueProperty); }
            set { SetValue(TimerValueProperty, value); }
        }
    }

    public class WrapperItemsControls : ItemsControl
    {
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new ContentControl();
        }

        /// <summary>
        /// Returning false for every item, even one that is already a UIElement, makes each item
        /// get a new ContentControl from GetContainerForItemOverride.
        /// </summary>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return false;
        }
    }
}
