using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace CALVAVO.Behaviors
{
    /// <summary>
    /// When a mouse press opens the drop-down, the matching release is swallowed. The press that
    /// opens the list then cannot also pick an item, so selecting takes a second click.
    /// </summary>
    public class ComboTwoClickBehavior : Behavior<ComboBox>
    {
        private bool _comboMouseDown;
        private bool _comboSelectionDisabled;

        protected override void OnAttached()
        {
            base.OnAttached();

			AssociatedObject.PreviewMouseUp += AssociatedObject_PreviewMouseUp;
            AssociatedObject.PreviewMouseDown += AssociatedObject_PreviewMouseDown;
            AssociatedObject.DropDownOpened += AssociatedObject_DropDownOpened;		
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
			AssociatedObject.PreviewMouseUp -= AssociatedObject_PreviewMouseUp;
            AssociatedObject.PreviewMouseDown -= AssociatedObject_PreviewMouseDown;
            AssociatedObject.DropDownOpened -= AssociatedObject_DropDownOpened;
        }

        private void AssociatedObject_DropDownOpened(object sender, EventArgs e)
        {
            // Only an opening during a mouse press arms the flag; keyboard openings do not.
            if (_comboMouseDown)
            {
                _comboSelectionDisabled = true;
            }
        }

        private void AssociatedObject_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            _comboMouseDown = true;
        }

        private void AssociatedObject_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (_comboSelectionDisabled)
            {
                // Only one release is swallowed before the flag clears.
                e.Handled = true;
                _comboSelectionDisabled = false;
            }
            _comboMouseDown = false;
        }
    }
}
