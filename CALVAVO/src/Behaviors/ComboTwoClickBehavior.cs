using System;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace CALVAVO.Behaviors
{
    /// <summary>
    /// Represents a behavior that allows a ComboBox to be selected with a double click (and not just a single click).  This was put in place because traditional Gala Edit
    /// is configured to select a line when a single click occurs, but ComboBoxes normally need a double click.  This would trigger the before row selected event and a prompt to
    /// save or discard changes, even if no changes were made.  This funcationality should only be applied to single (non-bitmask) ComboBoxes.  Since the source document
    /// (http://www.codeproject.com/Articles/639002/The-Delightful-Case-of-Egde-Triggering-Behaviours-i)
    /// 
    /// only describes how to revert the ComboBox selection, it doesn't sort out the resulting weirdness that occurs when a user decides to discard changes.
    /// For this to all work well, the ComboBoxes and/or ComboBox DataGridTemplateColumns need to be in any prompt skipping list, or have a Tag = NoEditWarningPrompt
    /// since the SelectionChanged event gets triggered when a user selects the new value on their second click as well as other things we do through navigation, etc.
    /// </summary>
    public class ComboTwoClickBehavior : Behavior<ComboBox>
    {
        /// <summary>
        /// True only between a preview mouse-down and the next preview mouse-up on the ComboBox.
        /// </summary>
        private bool _comboMouseDown = false;
        private bool _comboSelectionDisabled = false;

        protected override void OnAttached()
        {
            base.OnAttached();
           
            AssociatedObject.PreviewMouseUp   += AssociatedObject_PreviewMouseUp;
            AssociatedObject.PreviewMouseDown += AssociatedObject_PreviewMouseDown;
            AssociatedObject.DropDownOpened   += AssociatedObject_DropDownOpened;
        }
 
        /// <summary>
        /// Unhooking all three handlers keeps the ComboBox from calling into a detached behavior.
        /// </summary>
        protected override void OnDetaching()
        {
            base.OnDetaching();
           
            AssociatedObject.PreviewMouseUp   -= AssociatedObject_PreviewMouseUp;
            AssociatedObject.PreviewMouseDown -= AssociatedObject_PreviewMouseDown;
            AssociatedObject.DropDownOpened   -= AssociatedObject_DropDownOpened;
        }

        /// <summary>
        /// Suppression is armed only when the list opened during a mouse press, so a list opened
        /// from the keyboard selects normally.
        /// </summary>
        private void AssociatedObject_DropDownOpened(object sender, EventArgs e)
        {
            //If the ComboBox DataGridTemplate was clicked to drop the list
            if (_comboMouseDown)
            {
                //Set the behavior to run when the mousebutton is released to disable selection and some required extra processing
                //Since the EditingElement is the same for each cell in this column, this ensures it happens when
                //the list is in focus and not when the next DataGridCell in the same column is clicked.
                _comboSelectionDisabled = true;
            }
        }

        /// <summary>
        /// Any mouse button sets this, not just the left one.
        /// </summary>
        private void AssociatedObject_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            _comboMouseDown = true;
        }

        /// <summary>
        /// When armed, the release of the click that opened the list is marked handled so it does
        /// not pick an item. The flag is then cleared, so the second click selects as usual. The
        /// mouse-down flag is cleared on every release.
        /// </summary>
        private void AssociatedObject_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (_comboSelectionDisabled)
            {
                e.Handled = true;
                _comboSelectionDisabled = false;
            }

            _comboMouseDown = false;
        }
    }
}
