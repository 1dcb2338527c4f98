/*
 * Code-behind for the controller list, which is a DataGrid named Controllers. It lets a click on
 * the single selected row deselect it. It enables the Delete context-menu entry only for items the
 * view model reports as manual entries. A right-click with a key chord reveals a stream-type combo
 * box, and three menu items open Windows tools through the shell. The view model comes from
 * DataContext and is cast to AvailableControllersVM, which handles removal and the manual-entry
 * check.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using CALVAVO.Language;
using CALVAVO.Common;
using CALVAVO.ViewModel.Discovery;

namespace CALVAVO.Views.Discovery
{
    public partial class AvailableControllers : UserControl
    {
        public AvailableControllers()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// When exactly one row is selected and the pointer is over that row's container, the row
        /// is deselected, so a click on the selected row can clear it. With zero or several rows
        /// selected, or when the row has no generated container, nothing changes.
        /// </summary>
        private void Controllers_OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender != null)
            {
                DataGrid datagrid = sender as DataGrid;
                if (datagrid != null)
                {
                    if (datagrid.SelectedItems != null && datagrid.SelectedItems.Count == 1)
                    {
                        DataGridRow dgr = datagrid.ItemContainerGenerator.ContainerFromItem(datagrid.SelectedItem) as DataGridRow;
                        if (dgr != null && dgr.IsMouseOver)
                        {
                            dgr.IsSelected = false;
                        }
                    }
                }
            }
        }

        private void MenuItem_OnClick(object sender, RoutedEventArgs e)
        {
            // The cast assumes the selection is a ControllerInformation, and removal is left to
            // the view model.
            ControllerInformation itemToRemove = (ControllerInformation)Controllers.SelectedItem;
            ((AvailableControllersVM) DataContext).RemoveFromControllerList(itemToRemove);
        }

        private void CMenu_OnOpened(object sender, RoutedEventArgs e)
        {
            // Opening and opening-request events share ContextMenuSet, so the Delete item's state
            // is refreshed either way before the menu shows.
            e.Handled = ContextMenuSet();
        }

        private void CMenu_OnContextMenuOpening(object sender, RoutedEventArgs e)
        {
            e.Handled = ContextMenuSet();
        }

        /// <summary>
        /// Sets the Delete item from the current selection and returns the value for Handled. It
        /// returns false with Delete enabled for manual entries. Otherwise it returns true with the
        /// item disabled and its header changed to "Delete Not Available".
        /// </summary>
        private bool ContextMenuSet()
        {
            ControllerInformation itemToRemove = (ControllerInformation)Controllers.SelectedItem;
            if (((AvailableControllersVM) DataContext).IsItemManualEntryInControllerList(itemToRemove))
            {
                CMenuDelete.IsEnabled = true;
                CMenuDelete.Header = "Delete";
                return false;
            }
            CMenuDelete.IsEnabled = false;
            CMenuDelete.Header = "Delete Not Available";
            return true;
        }

        private void Title_OnMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The combo box becomes visible only while left Ctrl, left Alt and left Shift are all
            // held during the right-click; any other right-click on the title collapses it again.
            if (Keyboard.IsKeyDown(Key.LeftCtrl) && Keyboard.IsKeyDown(Key.LeftAlt) && Keyboard.IsKeyDown(Key.LeftShift))
            {
                TCPStreamTypeCombo.Visibility = Visibility.Visible;
            }
            else
            {
                TCPStreamTypeCombo.Visibility = Visibility.Collapsed;
            }
        }
        
        private void MenuItem_AdapterSetting_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                ProcessStartInfo info = new ProcessStartInfo("NCPA.cpl");
                // Shell execution lets Windows open the .cpl control-panel file by its association
                // rather than starting it as an executable.
                info.UseShellExecute = true;
                Process.Start(info);
            }
            catch (Exception)
            {
                // On any launch failure, the user sees a translated message plus a hint to start
                // the tool from the Run dialog.
                MessageBox.Show(ViewModel.ViewModelBase.GetTranslatedString(TextKey.CantFindNetworkAdapter) + "\n\n Try \"Windows-Key\"+R and run \"ncpa.cpl\"");
            }
        }

        private void MenuItem_FirewallSetting_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                ProcessStartInfo info = new ProcessStartInfo("firewall.cpl");
                info.UseShellExecute = true;
                Process.Start(info);
            }
            catch (Exception )
            {
                MessageBox.Show(ViewModel.ViewModelBase.GetTranslatedString(TextKey.CantFindNetworkAdapter) + "\n\n Try \"Windows-Key\"+R and run \"firewall.cpl\"");
            }
        }

        private void MenuItem_CommandPrompt_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                ProcessStartInfo info = new ProcessStartInfo("cmd.exe");
                info.UseShellExecute = true;
                Process.Start(info);
            }
            catch (Exception)
            {
                MessageBox.Show(ViewModel.ViewModelBase.GetTranslatedString(TextKey.CantFindNetworkAdapter) + "\n\n Try \"Windows-Key\"+R and run \"cmd\"");
            }
        }

        private void WarnUsbImg_OnMouseEnter(object sender, MouseEventArgs e)
        {
            // The cursor is overridden to an arrow for the whole application while over the image,
            // and the matching leave handler sets it back to null.
            Mouse.OverrideCursor = Cursors.Arrow;
        }

        private void WarnUsbImg_OnMouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = null;
        }

        private void ShortCutButton_OnMouseEnter(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Arrow;
        }

        private void ShortCutButton_OnMouseLeave(object sender, MouseEventArgs e)
        {
            Mouse.OverrideCursor = null;
        }
    }
}
