/*
 * In-memory implementations of the settings and dialog providers that RootVM takes. TestSettings
 * keeps recent files in a list with the newest first and writes nothing to disk. TestDialogs
 * returns answers the test sets beforehand and counts the save questions and save-file requests,
 * so a test can check how often RootVM asked.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CALVAVO.ViewModel;
using CALVAVO.ViewModel.Dialogs;
using CALVAVO.ViewModel.Text;

namespace CALVAVO.Tests.ViewModel
{
    /// <summary>Keeps the recent files and settings in memory, as RecentFileProvider does until Persist.</summary>
    internal sealed class TestSettings : ISettingsProvider
    {
        /// <summary>
        /// Newest first, with no limit on length.
        /// </summary>
        private readonly List<FileInfo> _files = new List<FileInfo>();

        public void RecordFile(FileInfo savedFile)
        {
            // Removing by full path before inserting keeps one entry per path and moves a file
            // saved again to the front: [b, a] after recording a becomes [a, b].
            _files.RemoveAll(f => f.FullName == savedFile.FullName);
            _files.Insert(0, savedFile);
        }

        /// <summary>
        /// Lists only files that still exist on disk; ToList returns a snapshot that later
        /// RecordFile calls do not change.
        /// </summary>
        public IEnumerable<FileInfo> RecentFiles() { return _files.Where(f => File.Exists(f.FullName)).ToList(); }
        /// <summary>
        /// Nothing is persisted; the list lives only as long as the instance.
        /// </summary>
        public void Persist() { }
        public DirectoryInfo LastDirectory { get; set; }
        public string Language { get; set; }
        public bool ShowAboutOnStartup { get; set; }
        public bool ShowResponseTimeDifferenceAlert { get; set; }
        public bool EuroIcons { get; set; }
        public string LastEthernetProtocol { get; set; }
    }

    /// <summary>A user who chooses the files given, answers the save and password questions with SaveAnswer and PasswordAnswer and cancels the rest.</summary>
    internal sealed class TestDialogs : IDialogProvider
    {
        public FileInfo OpenFile { get; set; }
        public FileInfo SaveFile { get; set; }
        /// <summary>
        /// Defaults to CANCEL, so a test that sets no answer cancels every save question.
        /// </summary>
        public SaveCancelResult SaveAnswer { get; set; } = SaveCancelResult.CANCEL;
        /// <summary>
        /// Defaults to CANCEL, like SaveAnswer.
        /// </summary>
        public ContinueFixCancelResult PasswordAnswer { get; set; } = ContinueFixCancelResult.CANCEL;
        /// <summary>
        /// Counts AskSaveDontCancel calls only.
        /// </summary>
        public int SaveQuestions { get; private set; }
        /// <summary>
        /// Counts GetSaveFile calls; GetSaveFileConfirmed is not counted.
        /// </summary>
        public int SaveFileQuestions { get; private set; }
        /// <summary>The filter of the last GetSaveFile.</summary>
        public string SaveFilter { get; private set; }

        /// <summary>
        /// Returns SaveFile without counting the call or recording a filter.
        /// </summary>
        public FileInfo GetSaveFileConfirmed(DirectoryInfo directoryInfo, string fileName) { return SaveFile; }

        public FileInfo GetSaveFile(DirectoryInfo directoryInfo, string fileName, string filter = null)
        {
            SaveFileQuestions++;
            SaveFilter = filter;
            return SaveFile;
        }

        public FileInfo GetOpenFile(DirectoryInfo directoryInfo) { return OpenFile; }
        /// <summary>
        /// The overload that takes a filter always answers null, whatever OpenFile holds.
        /// </summary>
        public FileInfo GetOpenFile(DirectoryInfo directoryInfo, string filter) { return null; }

        public SaveCancelResult AskSaveDontCancel()
        {
            SaveQuestions++;
            return SaveAnswer;
        }

        /// <summary>
        /// The remaining questions cancel, the banner reports true, and the generic question gives
        /// null.
        /// </summary>
        public SaveCancelResult AskChangeCveLve() { return SaveCancelResult.CANCEL; }
        public SaveCancelResult AskSaveConfirmedConfiguration() { return SaveCancelResult.CANCEL; }
        public ContinueFixCancelResult AskSecureNetworkPasswordWriteConfigAttempt() { return PasswordAnswer; }
        public bool BannerMessageBoxShow(string mainText, string titleText, string buttonText) { return true; }
        public SaveCancelResult AskCountChanged() { return SaveCancelResult.CANCEL; }
        public void ShowLanguageEditor(LanguageEditorVM editor) { }
        public TextVM AskGenericQuestion(IEnumerable<TextVM> choices, TextVM questionText, TextVM header) { return null; }
    }
}
