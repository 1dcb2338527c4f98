/*
 * Main window that restores its last position, size and maximized state from user settings when
 * built, and writes them back when closing. If the settings file cannot be read, the constructor
 * deletes that file and reloads settings, so the window opens with its XAML defaults. Key chords
 * switch the analog input feature or diagnostics mode on the RootVM found in DataContext. A file
 * dropped on the window is handed to that view model to open.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using CALVAVO.Common;
using CALVAVO.ViewModel;

namespace CALVAVO.Windows
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            try
            {
                InitializeComponent();
                // Stored coordinates that are NaN or infinite fall back to 150, and non-positive
                // sizes below leave the XAML size in place.
                Top = double.IsNaN(Properties.Settings.Default.WindowTop) || double.IsInfinity(Properties.Settings.Default.WindowTop) ? 150d : Properties.Settings.Default.WindowTop;
                Left = double.IsNaN(Properties.Settings.Default.WindowLeft) || double.IsInfinity(Properties.Settings.Default.WindowLeft) ? 150d : Properties.Settings.Default.WindowLeft;
                if (Properties.Settings.Default.WindowHeight > 0d)
                {
                    this.Height = Properties.Settings.Default.WindowHeight;
                }
                if (Properties.Settings.Default.WindowWidth > 0d)
                {
                    this.Width = Properties.Settings.Default.WindowWidth;
                }
                if (Properties.Settings.Default.WindowMax)
                {
                    WindowState = WindowState.Maximized;
                }
                Closing += new CancelEventHandler(MainWindow_Closing);
            }
            catch (ConfigurationErrorsException ex)
            {
                // The inner exception names the unreadable user config file; deleting it lets
                // Reload start from defaults, and the position and size steps above are skipped.
                string filename = ((ConfigurationErrorsException)ex.InnerException).Filename;
                if (!string.IsNullOrEmpty(filename) && File.Exists(filename))
                {
                    File.Delete(filename);
                }
                Properties.Settings.Default.Reload();
                // The window's place is still saved on closing, into the settings just reloaded.
                Closing += new CancelEventHandler(MainWindow_Closing);
            }
            catch (Exception)
            {
                throw;
            }
        }

        private void OnKeyUp(object sender, KeyEventArgs e)
        {
            // Ctrl+Alt+Shift is tested first because the Alt+Shift and Ctrl+Alt masks are subsets
            // of it; tested later, Ctrl+Alt+Shift+R would fall into the Alt+Shift branch.
            if ((Keyboard.Modifiers & (ModifierKeys.Alt | ModifierKeys.Control | ModifierKeys.Shift)) == (ModifierKeys.Alt | ModifierKeys.Control | ModifierKeys.Shift))
            {
                if (e.Key == Key.R)
                {
                    RootVM rootVM = this.DataContext as RootVM;
                    // Turns the analog input feature off and saves the settings, then starts a new
                    // project and refreshes the toolbar so the change shows at once.
                    rootVM.AnalogInputFeature = false;
                    ApplicationSettings.SaveInstance();
                    rootVM.OnNewProject(false);
                    rootVM.UpdateToolBarDisplay();
                }
            }
            else if ((Keyboard.Modifiers & (ModifierKeys.Alt | ModifierKeys.Shift)) == (ModifierKeys.Alt | ModifierKeys.Shift))
            {
                // With Alt held, WPF reports the key as Key.System and the real key in SystemKey,
                // which is why this branch reads SystemKey.
                if (e.SystemKey == Key.R)
                {
                    RootVM rootVM = this.DataContext as RootVM;
                    rootVM.AnalogInputFeature = true;
                    ApplicationSettings.SaveInstance();
                    rootVM.OnNewProject(false);
                    rootVM.UpdateToolBarDisplay();
                }
            }
            else if ((Keyboard.Modifiers & (ModifierKeys.Alt | ModifierKeys.Control)) == (ModifierKeys.Alt | ModifierKeys.Control))
            {
                // Ctrl+Alt+D turns diagnostics mode on and Ctrl+Alt+X turns it off.
                if (e.Key == Key.D)
                {
                    RootVM rootVM = this.DataContext as RootVM;
                    rootVM.IsDiagnosticsModeOn = true;
                }
                if (e.Key == Key.X)
                {
                    RootVM rootVM = this.DataContext as RootVM;
                    rootVM.IsDiagnosticsModeOn = false;
                }
            }
        }

        private void Window_Drop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
                // Only the first of several dropped files is opened.
                string file = files.FirstOrDefault();
                if (file == null)
                {
                    return;
                }
                RootVM rootVM = this.DataContext as RootVM;
                if (rootVM != null)
                {
                    rootVM.OnOpenFile(new FileInfo(file), true);
                }
            }
        }

        private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            // When maximized, RestoreBounds holds the normal-state bounds, so the saved size is
            // what un-maximizing restores rather than the full screen.
            if (WindowState == WindowState.Maximized)
            {
                Properties.Settings.Default.WindowTop = RestoreBounds.Top;
                Properties.Settings.Default.WindowLeft = RestoreBounds.Left;
                Properties.Settings.Default.WindowHeight = RestoreBounds.Height;
                Properties.Settings.Default.WindowWidth = RestoreBounds.Width;
                Properties.Settings.Default.WindowMax = true;
            }
            else
            {
                Properties.Settings.Default.WindowTop = Top;
                Properties.Settings.Default.WindowLeft = Left;
                Properties.Settings.Default.WindowHeight = this.Height;
                Properties.Settings.Default.WindowWidth = this.Width;
                Properties.Settings.Default.WindowMax = false;
            }
            Properties.Settings.Default.Save();
        }
    }
}
