using System.Collections.Generic;
using System.IO;
using CALVAVO.ViewModel.Dialogs;
using CALVAVO.ViewModel.Text;

namespace CALVAVO.ViewModel
{
    /// <summary>
    /// The file choosers and modal questions a view model needs from the desktop; the program
    /// passes its implementation to RootVM. Each method blocks until the user answers.
    /// </summary>
    public interface IDialogProvider
    {
        /// <summary>
        /// Asks where to save a confirmed configuration (.xcc); null when cancelled.
        /// </summary>
        FileInfo GetSaveFileConfirmed(DirectoryInfo directoryInfo, string fileName);

        /// <summary>
        /// Asks where to save a file; the filter is of the form "description|pattern|...", null
        /// for the configuration file (.xsc). Returns null when cancelled.
        /// </summary>
        FileInfo GetSaveFile(DirectoryInfo directoryInfo, string fileName, string filter = null);

        /// <summary>
        /// Asks for a configuration file (.xsc or .xcc) to open; null when cancelled.
        /// </summary>
        FileInfo GetOpenFile(DirectoryInfo directoryInfo);

        /// <summary>
        /// Asks for a file to open, offering the filter's types; null when cancelled.
        /// </summary>
        FileInfo GetOpenFile(DirectoryInfo directoryInfo, string filter);

        SaveCancelResult AskSaveDontCancel();

        SaveCancelResult AskChangeCveLve();

        SaveCancelResult AskSaveConfirmedConfiguration();

        ContinueFixCancelResult AskSecureNetworkPasswordWriteConfigAttempt();

        /// <summary>
        /// Shows a message with a single button; returns true however it was closed.
        /// </summary>
        bool BannerMessageBoxShow(string mainText, string titleText, string buttonText);

        SaveCancelResult AskCountChanged();

        /// <summary>
        /// Shows the language editor beside the main window; returns at once.
        /// </summary>
        void ShowLanguageEditor(LanguageEditorVM editor);

        /// <summary>
        /// Asks a question with the given choices; returns the choice taken, or null when the
        /// question was closed without one.
        /// </summary>
        TextVM AskGenericQuestion(IEnumerable<TextVM> choices, TextVM questionText, TextVM header);
    }
}
