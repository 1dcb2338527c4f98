/*
 * Checks that each of the two sample lists holds exactly one sample, and that opening a sample
 * replaces RootVM's project, its SC10 flag and its sample path. It also checks that a pending
 * change whose save question is cancelled stops the sample from opening. Each test builds a RootVM
 * from the in-memory TestSettings and TestDialogs and disposes it in finally.
 */
using System.IO;
using System.Linq;
using CALVAVO.Model;
using CALVAVO.ViewModel;
using CALVAVO.ViewModel.Samples;
using Xunit;

namespace CALVAVO.Tests.ViewModel
{
    /// <summary>
    /// xUnit never runs tests of one collection in parallel, so these tests run one after another
    /// with the other classes in the RootVM collection.
    /// </summary>
    [Collection("RootVM")]
    public class SamplesTests
    {
        [Fact]
        public void EachListFindsItsSampleAndOpeningOneGivesItsProject()
        {
            // Assert.Single fails when the list has no sample or several, and otherwise returns
            // the one sample.
            SampleProject general = Assert.Single(SampleProject.SampleApplications());
            SampleProject sc10 = Assert.Single(SampleProject.SampleApplicationsSc10());
            Assert.Equal("General.Emergency-Stop.xsc", general.ToString());
            Assert.Equal("SC10Samples.Emergency-Stop.xsc", sc10.ToString());
            Assert.Equal("1. Emergency Stop", general.Name);
            Assert.Equal("1. Emergency Stop", sc10.Name);
            // Each list has one folder under the shared root: General for the ordinary samples and
            // SC10Samples for the SC10 ones.
            Assert.Equal(new[] { "General" }, SampleProject.RootFolder.Children.OfType<SampleProjectFolder>().Select(f => f.Name));
            Assert.Equal(new[] { "SC10Samples" }, SampleProject.RootFolder.ChildrenSc10.OfType<SampleProjectFolder>().Select(f => f.Name));

            var root = new RootVM(new TestSettings(), new TestDialogs());
            try
            {
                // A file is set first so the test can show that opening a sample clears it rather
                // than keeping the earlier file.
                root.ModelFile = new FileInfo("earlier.xsc");
                sc10.OpenCommand.Execute(null);

                Assert.Equal("SC10-2 emergency stop", root.Model.ProjectName);
                Assert.Equal(4, root.Model.MasterId);
                Assert.True(root.IsSC10);
                Assert.Null(root.ModelFile);
                Assert.Equal(@"Samples\SC10Samples\Emergency-Stop", root.SampleProjectPath);

                // Opening the general sample after the SC10 one sets IsSC10 back to false, so the
                // flag follows the last sample opened.
                general.OpenCommand.Execute(null);
                Assert.Equal("SC26-2 emergency stop", root.Model.ProjectName);
                Assert.False(root.IsSC10);
                Assert.Single(root.Model.Inputs);
            }
            finally
            {
                root.Dispose();
            }
        }

        [Fact]
        public void CancellingTheSaveQuestionKeepsTheChangedProject()
        {
            var dialogs = new TestDialogs();
            var root = new RootVM(new TestSettings(), dialogs);
            try
            {
                Project project = root.Model;
                project.Author = "Ada";
                // The author change leaves the model unsaved, so opening a sample must ask the
                // save question first.
                Assert.False(root.ModelIsSaved);

                SampleProject.SampleApplications().Single().OpenCommand.Execute(null);

                // SaveAnswer still has its default of CANCEL, so the question is asked once and
                // the changed project stays.
                Assert.Equal(1, dialogs.SaveQuestions);
                Assert.Same(project, root.Model);

                // Save with the file chooser cancelled keeps it too.
                dialogs.SaveAnswer = SaveCancelResult.SAVE;
                // SaveFile was never set, so the TestDialogs file chooser answers null.
                SampleProject.SampleApplications().Single().OpenCommand.Execute(null);
                Assert.Same(project, root.Model);
            }
            finally
            {
                root.Dispose();
            }
        }
    }
}
