using System.Collections.Generic;
using System.IO;
using CALVAVO.Model;
using CALVAVO.ViewModel;
using CALVAVO.ViewModel.Dialogs;
using CALVAVO.ViewModel.Text;
using Xunit;

namespace CALVAVO.Tests.ViewModel
{
    /// <summary>
    /// The topic choice only: showing it goes through WinForms Help, and the tab choice reads a WPF
    /// element (RootVM.CurrentTabSelection), neither of which runs here.
    /// </summary>
    [Collection("RootVM")]
    public class HelpTests
    {
        [Fact]
        public void AnElementTypeOpensItsTopicAndTheSC10OnesTheirOwn()
        {
            var root = new RootVM(new TestSettings(), new TestDialogs());
            try
            {
                var help = new HelpProvider(root);
                Assert.Equal(HelpTopic.EMERGENCY_STOP_PUSH_BUTTONS, help.GetHelpTopic(ElementType.EStop));
                Assert.Equal(HelpTopic.SAFETY_RELAY_OUTPUTS, help.GetHelpTopic(ElementType.RNSOutput));
                Assert.Equal(HelpTopic.INTERFACE_MODULES, help.GetHelpTopic(ElementType.AddOn));
                Assert.Equal(HelpTopic.ABOUT_THIS_DOCUMENT, help.GetHelpTopic(ElementType.BarMat));

                root.IsSC10 = true;
                Assert.Equal(HelpTopic.SC10_2_SAFETY_RELAY_OUTPUTS, help.GetHelpTopic(ElementType.RNSOutput));
                Assert.Equal(HelpTopic.SC10_2_AUTOMATIC_TERMINAL_OPTIMIZATION_ATO_FEATURE_WITH_EXTERNAL_TERMINAL_BLOCKS_ETB, help.GetHelpTopic(ElementType.AddOn));
                Assert.Equal(HelpTopic.SOLID_STATE_SAFETY_OUTPUTS, help.GetHelpTopic(ElementType.OSSD));
            }
            finally
            {
                root.Dispose();
            }
        }

        private sealed class TestSettings : ISettingsProvider
        {
            public void RecordFile(FileInfo savedFile) { }
            public IEnumerable<FileInfo> RecentFiles() { return new FileInfo[0]; }
            public void Persist() { }
            public DirectoryInfo LastDirectory { get; set; }
            public string Language { get; set; }
            public bool ShowAboutOnStartup { get; set; }
            public bool ShowResponseTimeDifferenceAlert { get; set; }
            public bool EuroIcons { get; set; }
            public string LastEthernetProtocol { get; set; }
        }

        private sealed class TestDialogs : IDialogProvider
        {
            public FileInfo GetSaveFileConfirmed(DirectoryInfo directoryInfo, string fileName) { return null; }
            public FileInfo GetSaveFile(DirectoryInfo directoryInfo, string fileName, string filter = null) { return null; }
            public FileInfo GetOpenFile(DirectoryInfo directoryInfo) { return null; }
            public FileInfo GetOpenFile(DirectoryInfo directoryInfo, string filter) { return null; }
            public SaveCancelResult AskSaveDontCancel() { return SaveCancelResult.CANCEL; }
            public SaveCancelResult AskChangeCveLve() { return SaveCancelResult.CANCEL; }
            public SaveCancelResult AskSaveConfirmedConfiguration() { return SaveCancelResult.CANCEL; }
            public ContinueFixCancelResult AskSecureNetworkPasswordWriteConfigAttempt() { return ContinueFixCancelResult.CANCEL; }
            public bool BannerMessageBoxShow(string mainText, string titleText, string buttonText) { return true; }
            public SaveCancelResult AskCountChanged() { return SaveCancelResult.CANCEL; }
            public void ShowLanguageEditor(LanguageEditorVM editor) { }
            public TextVM AskGenericQuestion(IEnumerable<TextVM> choices, TextVM questionText, TextVM header) { return null; }
        }
    }
}
