/*
 * Implements the dialog interface with WPF and Win32 dialogs. The file dialogs return a FileInfo
 * for the chosen path, or null when the user cancels. Each modal window copies the main window's
 * Language and becomes its owned child. Any exception during that setup is swallowed, so the
 * window is still shown, just without an owner. The language editor is the only non-modal window.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Interop;
using Microsoft.Win32;
using CALVAVO.ViewModel;
using CALVAVO.ViewModel.Dialogs;
using CALVAVO.Windows;
using CALVAVO.ViewModel.Text;
using CALVAVO.Common;

namespace CALVAVO
{
    /// <summary>
    /// IDialogProviderのDesktop実装
    /// </summary>
    public class DialogProvider : IDialogProvider
    {
        public FileInfo GetSaveFileConfirmed(DirectoryInfo directoryInfo, string fileName)
        {
            // The .xcc entry comes first, so it is the filter the save dialog selects by default.
            return GetSaveFile(directoryInfo, fileName, "Controller Confirmed Configurations (*.xcc)|*.xcc|Controller Configuration Files (*.xsc)|*.xsc|All files (*.*)|*.*");
        }

        public FileInfo GetSaveFile(DirectoryInfo directoryInfo, string fileName, string filter = null)
        {

            SaveFileDialog dialog = new SaveFileDialog();
            // Each filter is pairs of description|pattern. With no filter given, the dialog offers
            // .xsc and all files.
            dialog.Filter = filter ?? "Controller Configuration Files (*.xsc)|*.xsc|All files (*.*)|*.*";

            // A null directory or file name leaves the dialog's own default in place.
            if (directoryInfo != null)
            {
            dialog.InitialDirectory = directoryInfo.FullName; 
            }

            if (fileName != null)
            {
            dialog.FileName = fileName; 
            }

            // ShowDialog returns true only when the user confirms. Both false and null fall
            // through to the null result.
            bool? result = dialog.ShowDialog();
            if (result.HasValue && result.Value)
            {
                return new FileInfo(dialog.FileName);
            }
            else 
            {
                return null;
            }
        }

        public FileInfo GetOpenFile(DirectoryInfo directoryInfo)
        {
            // The first entry joins both extensions with a semicolon, so by default the dialog
            // lists .xsc and .xcc files together.
            return GetOpenFile(directoryInfo, "All CALVAVO Files (*.xsc; *.xcc)|*.xsc;*.xcc|Controller Configuration Files (*.xsc)|*.xsc|Controller Confirmed Configurations (*.xcc)|*.xcc|All files (*.*)|*.*");
        }

        public FileInfo GetOpenFile(DirectoryInfo directoryInfo, string filter)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            // The caller's filter is used as given, with no fallback. A string that does not
            // follow the description|pattern format makes FileDialog.Filter throw.
            dialog.Filter = filter;


            if (directoryInfo != null)
            {
                dialog.InitialDirectory = directoryInfo.FullName; 
            }

            bool? result = dialog.ShowDialog();
            if (result.HasValue && result.Value)
            {
                return new FileInfo(dialog.FileName);
            }
            else
            {
                return null;
            }
        }


        public SaveCancelResult AskSaveDontCancel()
        {
            SaveCancel win = new SaveCancel();
            // Application.Current or MainWindow can be null, for example before the main window
            // exists. The catch lets the dialog open unowned instead of failing.
            try
            {
                // 親が暗転するようにする
                Window mainWindow = System.Windows.Application.Current.MainWindow;
                win.Language = mainWindow.Language;
                win.Owner = mainWindow;
            }
            catch (Exception)
            {
            }
            win.ShowDialog();
            // ReturnResult is read after ShowDialog returns, so it holds whatever the window set
            // before closing.
            return win.ReturnResult;
        }

        public SaveCancelResult AskChangeCveLve()
        {
            ChangeCveLve win = new ChangeCveLve();
            try
            {
                // 親が暗転するようにする
                Window mainWindow = System.Windows.Application.Current.MainWindow;

                win.Language = mainWindow.Language;
                win.Owner = mainWindow;
            }
            catch (Exception)
            {
            }
            win.ShowDialog();
            // As with the save prompt, the answer is read from the window after it closes.
            return win.ReturnResult;
        }

        public SaveCancelResult AskSaveConfirmedConfiguration()
        {
            SaveConfirmedConfig win = new SaveConfirmedConfig();
            try
            {
                // 親が暗転するようにする
                Window mainWindow = System.Windows.Application.Current.MainWindow;
                win.Language = mainWindow.Language;
                win.Owner = mainWindow;
            }
            catch (Exception)
            {
            }
            win.ShowDialog();
            // As with the save prompt, the answer is read from the window after it closes.
            return win.ReturnResult;
        }

        public ContinueFixCancelResult AskSecureNetworkPasswordWriteConfigAttempt()
        {
            SecureNetworkPasswordWnd win = new SecureNetworkPasswordWnd();
            try
            {
                // 親が暗転するようにする
                Window mainWindow = System.Windows.Application.Current.MainWindow;
                win.Language = mainWindow.Language;
                win.Owner = mainWindow;
            }
            catch (Exception)
            {
            }
            win.ShowDialog();
            // The window reports a continue, fix or cancel answer through ReturnResult once it
            // closes.
            return win.ReturnResult;
        }

        public bool BannerMessageBoxShow(string mainText, string titleText, string buttonText)
        {
            // メインテキスト表示
            BannerMessageBox banner = new BannerMessageBox();
            // The button caption, main text and title are filled before the window is shown, and
            // the font size is fixed at 14.
            banner.ButtonText.Text = buttonText;
            banner.MainText.Text = mainText;
            banner.Title = titleText;
            banner.FontSize = 14;
            try
            {
                // 親が暗転するようにする
                Window mainWindow = System.Windows.Application.Current.MainWindow;
                banner.Language = mainWindow.Language;
                banner.Owner = mainWindow;
            }
            catch (Exception)
            {
            }

            banner.ShowDialog();
            // Returns true however the banner was closed.
            return true;
        }

        public SaveCancelResult AskCountChanged()
        {
            
            CountChange win = new CountChange();
            try
            {
                // 親が暗転するようにする
                Window mainWindow = System.Windows.Application.Current.MainWindow;
                win.Language = mainWindow.Language;
                win.Owner = mainWindow;
            }
            catch (Exception)
            {
            }
            win.ShowDialog();
            // As with the save prompt, the answer is read from the window after it closes.
            return win.ReturnResult;
        }
        
        // LanguageEditor
        public void ShowLanguageEditor(LanguageEditorVM editor)
        {
            // 表示メソッドを用意する
            LanguageEditor window = new LanguageEditor();
            window.DataContext = editor;
            // Show() returns at once and sets no owner or language, so the editor stays open
            // alongside the main window.
            window.Show();
        }

        /// <summary>
        /// 一般的な質問ダイアログ表示
        /// </summary>
        /// <param name="choices">質問に対する選択肢</param>
        /// <param name="questionText">質問本文</param>
        /// <param name="header">見出し</param>
        /// <returns>選択した選択肢</returns>
        public TextVM AskGenericQuestion(IEnumerable<TextVM> choices, TextVM questionText, TextVM header)
        {
            GenericQuestion win = new GenericQuestion(choices, questionText, header);
            // The window is its own DataContext, so its bindings resolve against the choices and
            // texts passed to its constructor.
            win.DataContext = win;
            try
            {
                // 親が暗転するようにする
                Window mainWindow = System.Windows.Application.Current.MainWindow;
                win.Language = mainWindow.Language;
                win.Owner = mainWindow;
            }
            catch (Exception)
            {
            }
            win.ShowDialog();
            // Returns the TextVM the user picked from the choices.
            return win.ReturnResult;
        }
    }
}
