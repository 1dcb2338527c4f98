/*
 * Drives file handling on a RootVM whose TestDialogs are primed with the file to open or save and
 * the answer to give when asked to save, and which count each question asked. xUnit makes a new
 * instance per test, so each test gets its own folder under the temp path, made in the constructor
 * and deleted in Dispose. RecentFileProvider reads and writes two files in the user's
 * ApplicationData folder, so the constructor copies any that exist and Dispose writes those back
 * or deletes the ones a test created. The helpers build a sample project, write it to an .xsc in
 * the folder and read a project name back from a file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CALVAVO.Device;
using CALVAVO.Language;
using CALVAVO.Model;
using CALVAVO.Model.Services;
using CALVAVO.Networking;
using CALVAVO.Tests.Model;
using CALVAVO.ViewModel;
using CALVAVO.ViewModel.Dialogs;
using CALVAVO.ViewModel.Text;
using Xunit;

namespace CALVAVO.Tests.ViewModel
{
    /// <summary>
    /// New, open, save and the question before changes are lost, through RootVM with a user who
    /// answers as each test says; and RecentFileProvider, which keeps its files in %APPDATA% (the
    /// files there before are put back after each test).
    /// </summary>
    [Collection("RootVM")]
    public class FileJobsTests : IDisposable
    {
        private static readonly string AppData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        /// <summary>
        /// Only these two provider files are saved before a test and restored after it.
        /// </summary>
        private static readonly string[] ProviderFiles = { "BSCXRecentFiles.xml", "BSCXSettings.xml" };

        /// <summary>
        /// A Guid in "N" format, 32 hex digits with no separators, gives each test instance a
        /// folder no other run uses.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "calvavo-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// A name is missing from this map when its file did not exist before the test, and Dispose
        /// then deletes the file rather than restoring it.
        /// </summary>
        private readonly Dictionary<string, byte[]> _providerFilesBefore = new Dictionary<string, byte[]>();

        public FileJobsTests()
        {
            Directory.CreateDirectory(_folder);
            // CreateDirectory does nothing when the folder exists; here it makes sure the provider
            // has a folder to write to.
            Directory.CreateDirectory(AppData);
            foreach (string name in ProviderFiles)
            {
                string path = Path.Combine(AppData, name);
                if (File.Exists(path))
                {
                    _providerFilesBefore[name] = File.ReadAllBytes(path);
                }
            }
        }

        public void Dispose()
        {
            // The recursive delete removes every file the test wrote in its folder.
            Directory.Delete(_folder, true);
            foreach (string name in ProviderFiles)
            {
                string path = Path.Combine(AppData, name);
                byte[] before;
                // Files that existed before get their old bytes back; files a test created are
                // deleted, so the next test starts from the same provider state.
                if (_providerFilesBefore.TryGetValue(name, out before))
                {
                    File.WriteAllBytes(path, before);
                }
                else if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
        }

        /// <summary>
        /// One input ES1 on terminals 1 and 2, connected to both safety outputs; comparing against
        /// a second call gives the element names expected after a file round trip.
        /// </summary>
        private static Project SampleProject(string name)
        {
            Project project = ProjectFactory.NewProject(ModuleType.SC26_2de);
            project.ProjectName = name;
            var input = ProjectFactory.AddInput(project, project.Modules[0], "ES1", 1, 2);
            ProjectFactory.Connect(project, input, project.SafetyOutputs[0]);
            ProjectFactory.Connect(project, input, project.SafetyOutputs[1]);
            return project;
        }

        private FileInfo WriteXsc(Project project, string name)
        {
            var file = new FileInfo(Path.Combine(_folder, name));
            // The using block closes the file before any test reads it back.
            using (FileStream stream = File.Create(file.FullName))
            {
                new XmlProject(project).CopyToStream(stream);
            }
            return file;
        }

        private static string ProjectNameIn(FileInfo xsc)
        {
            // The project is read again from disk by path, so the check sees what was written and
            // not the one in memory.
            return new XmlProject(new FileInfo(xsc.FullName)).ToProject().ProjectName;
        }

        [Fact]
        public void NewThenSaveAsPutsTheFileOnDiskAndInTheRecentFiles()
        {
            var settings = new TestSettings();
            var dialogs = new TestDialogs { SaveFile = new FileInfo(Path.Combine(_folder, "line 4.xsc")) };
            var root = new RootVM(settings, dialogs);
            try
            {
                // The start-up project has MasterId 2; OnNewProject(true) replaces it with one
                // whose MasterId is 4 and for which IsSC10 holds.
                Assert.Equal(2, root.Model.MasterId);
                root.OnNewProject(true);
                Assert.Equal(4, root.Model.MasterId);
                Assert.True(root.IsSC10);

                // NewFileCommand gives an SC26_2 controller with two safety outputs and no file,
                // and it asks no save question here, since nothing was changed since the previous
                // new project.
                root.NewFileCommand.Execute(null);
                Assert.Equal(ModuleType.SC26_2, root.Model.Modules[0].ModuleType);
                Assert.Equal(2, root.Model.SafetyOutputs.Count);
                Assert.Null(root.ModelFile);
                Assert.Equal(0, dialogs.SaveQuestions);

                root.Model.ProjectName = "Line 4";
                // Any change to the model, here the project name, clears ModelIsSaved.
                Assert.False(root.ModelIsSaved);
                root.SaveFileAsCommand.Execute(null);
                Assert.Null(dialogs.SaveFilter);

                // Save as writes the file TestDialogs names, marks the model saved, makes that
                // file the ModelFile, records it as the only recent file and stores its folder as
                // the last directory.
                Assert.True(File.Exists(dialogs.SaveFile.FullName));
                Assert.Equal("Line 4", ProjectNameIn(dialogs.SaveFile));
                Assert.True(root.ModelIsSaved);
                Assert.Equal(dialogs.SaveFile.FullName, root.ModelFile.FullName);
                Assert.Equal(new[] { dialogs.SaveFile.FullName }, root.RecentFiles.Select(f => f.FullName));
                Assert.Equal(new DirectoryInfo(_folder).FullName, settings.LastDirectory.FullName);

                // Once it has a file, Save writes there without asking for one.
                root.Model.SafetyOutputs.RemoveAt(1);
                Assert.False(root.ModelIsSaved);
                root.SaveFileCommand.Execute(null);
                // The count stays at the one question from save as: Save writes to ModelFile.
                Assert.Equal(1, dialogs.SaveFileQuestions);
                Assert.True(root.ModelIsSaved);
                // Reading the file back shows the removed output was written.
                Assert.Single(new XmlProject(new FileInfo(dialogs.SaveFile.FullName)).ToProject().SafetyOutputs);
            }
            finally
            {
                root.Dispose();
            }
        }

        [Fact]
        public void OpeningAnXscGivesItsProjectAndAnXccItsConfirmedConfigurationToo()
        {
            FileInfo xsc = WriteXsc(SampleProject("Press line"), "press.xsc");
            // The IP address is changed in the binary form only, so the test can tell whether the
            // network settings came from the .xcc or from the project.
            BinaryProject binary = BinaryProject.CreateFromXml(new XmlProject(new FileInfo(xsc.FullName)));
            binary.EthernetProperties.EthernetSettings.IPAddress = new IPv4Address(10, 0, 0, 7);
            var xcc = new FileInfo(Path.Combine(_folder, "press.xcc"));
            using (FileStream stream = File.Create(xcc.FullName))
            {
                binary.WriteToStream(stream);
            }

            var settings = new TestSettings();
            var dialogs = new TestDialogs { OpenFile = xsc, SaveFile = new FileInfo(Path.Combine(_folder, "from xcc.xsc")) };
            var root = new RootVM(settings, dialogs);
            try
            {
                // OpenFileCommand opens the file TestDialogs gives as OpenFile; an .xsc gives no
                // confirmed configuration and leaves the model saved.
                root.OpenFileCommand.Execute(null);
                Assert.Equal("Press line", root.Model.ProjectName);
                Assert.Equal(xsc.FullName, root.ModelFile.FullName);
                Assert.Null(root.ModelConfirmed);
                Assert.True(root.ModelIsSaved);

                root.OnOpenFile(xcc, false);
                // The confirmed configuration's CRC matches the binary just written, and the
                // project's name and elements are those of the sample.
                Assert.Equal(binary.ConfigurationCRC, root.ModelConfirmed.ConfigurationCRC);
                Assert.Equal("Press line", root.Model.ProjectName);
                Assert.Equal(SampleProject("x").Elements.Select(e => e.FullName), root.Model.Elements.Select(e => e.FullName));
                // The network settings are those the .xcc keeps.
                Assert.Equal("10.0.0.7", root.Model.EthernetProperties.EthernetSettings.IPAddress.Text);
                Assert.Equal(xcc.FullName, root.ModelFile.FullName);
                // GetFileName gives the file's name without its extension.
                Assert.Equal("press", root.GetFileName());
                // Recent files run most recent first, so the .xcc comes before the .xsc opened
                // earlier.
                Assert.Equal(new[] { xcc.FullName, xsc.FullName }, root.RecentFiles.Select(f => f.FullName));

                // The .xcc holds the confirmed configuration, not the project: saving asks for an .xsc.
                root.SaveFileCommand.Execute(null);
                // The save asks for a file once, writes the project to the .xsc TestDialogs names,
                // and that file becomes ModelFile.
                Assert.Equal(1, dialogs.SaveFileQuestions);
                Assert.Null(dialogs.SaveFilter);
                Assert.Equal("Press line", ProjectNameIn(dialogs.SaveFile));
                Assert.Equal(dialogs.SaveFile.FullName, root.ModelFile.FullName);

                // A project from an .xsc has no confirmed configuration.
                root.OnOpenFile(xsc, false);
                Assert.Null(root.ModelConfirmed);
            }
            finally
            {
                root.Dispose();
            }
        }

        [Fact]
        public void UnsavedChangesAreAskedAboutBeforeTheProjectIsReplaced()
        {
            FileInfo xsc = WriteXsc(SampleProject("Original"), "line.xsc");
            var dialogs = new TestDialogs();
            var root = new RootVM(new TestSettings(), dialogs);
            try
            {
                root.OnOpenFile(xsc, false);
                root.Model.ProjectName = "Changed";

                // With CANCEL the question is counted, but the project, its name and its unsaved
                // state are kept.
                dialogs.SaveAnswer = SaveCancelResult.CANCEL;
                root.OnNewProject(false);
                Assert.Equal(1, dialogs.SaveQuestions);
                Assert.Equal("Changed", root.Model.ProjectName);
                Assert.False(root.ModelIsSaved);

                dialogs.SaveAnswer = SaveCancelResult.SAVE;
                // With SAVE the changed name is written to the open .xsc without a file chooser,
                // since a ModelFile exists; then an empty, unnamed and saved project replaces it.
                root.OnNewProject(false);
                Assert.Equal(2, dialogs.SaveQuestions);
                Assert.Equal("Changed", ProjectNameIn(xsc));
                Assert.Equal(string.Empty, root.Model.ProjectName);
                Assert.Null(root.ModelFile);
                Assert.True(root.ModelIsSaved);

                // A dropped file asks; the change made to the new project is dropped.
                root.Model.ProjectName = "Dropped";
                // DONT_SAVE drops the new project's change and opens the file, whose name is the
                // one saved above; no file chooser is shown.
                dialogs.SaveAnswer = SaveCancelResult.DONT_SAVE;
                root.OnOpenFile(xsc, true);
                Assert.Equal(3, dialogs.SaveQuestions);
                Assert.Equal("Changed", root.Model.ProjectName);
                Assert.Equal(0, dialogs.SaveFileQuestions);

                // The file named on the command line is opened without a question.
                root.Model.Inputs.Clear();
                Assert.False(root.ModelIsSaved);
                root.OnOpenFile(xsc, false);
                Assert.Equal(3, dialogs.SaveQuestions);
                Assert.Single(root.Model.Inputs);

                // Save, then the file chooser cancelled: nothing is written and the project stays.
                root.ModelFile = null;
                root.Model.ProjectName = "Unsaved";
                dialogs.SaveAnswer = SaveCancelResult.SAVE;
                root.OnNewProject(false);
                Assert.Equal("Unsaved", root.Model.ProjectName);
            }
            finally
            {
                root.Dispose();
            }
        }

        [Fact]
        public void AFileThatCannotBeOpenedLeavesTheProjectAndSaysWhy()
        {
            FileInfo xsc = WriteXsc(SampleProject("Kept"), "kept.xsc");
            var notXcc = new FileInfo(Path.Combine(_folder, "broken.xcc"));
            // A hundred zero bytes stand in the place of an .xcc.
            File.WriteAllBytes(notXcc.FullName, new byte[100]);
            var notXsc = new FileInfo(Path.Combine(_folder, "broken.xsc"));
            // An unclosed Project element makes an .xsc that does not parse.
            File.WriteAllText(notXsc.FullName, "<Project>");
            // This path is never created, so opening it finds no file.
            var gone = new FileInfo(Path.Combine(_folder, "gone.xsc"));

            var root = new RootVM(new TestSettings(), new TestDialogs());
            try
            {
                root.OnOpenFile(xsc, false);
                Project kept = root.Model;

                root.OnOpenFile(notXcc, false);
                root.OnOpenFile(notXsc, false);
                root.OnOpenFile(gone, false);

                // After the three failed opens the same Project instance, its file and the one
                // recent file remain: failed opens are not recorded.
                Assert.Same(kept, root.Model);
                Assert.Equal(xsc.FullName, root.ModelFile.FullName);
                Assert.Equal(new[] { xsc.FullName }, root.RecentFiles.Select(f => f.FullName));
                // Each failure pushes one dialog, in the order of the opens: a format alert for
                // the .xcc, an exception dialog for the bad XML and a file-deleted alert for the
                // missing file.
                Assert.Equal(3, root.DialogStack.Count);
                Assert.Equal(TextKey.ALERT_INCORRECT_FILE_FORMAT, ((KeyTextVM)((AlertVM)root.DialogStack[0]).MessageText).TextKey);
                Assert.IsType<ExceptionDialogVM>(root.DialogStack[1]);
                Assert.Equal(TextKey.ALERT_FILE_DELETED, ((KeyTextVM)((AlertVM)root.DialogStack[2]).MessageText).TextKey);
            }
            finally
            {
                root.Dispose();
            }
        }

        [Fact]
        public void RecentFileProviderKeepsTenExistingFilesAndItsSettingsAcrossRuns()
        {
            // Twelve files, p1 to p12, each given content so that it exists on disk.
            string[] paths = Enumerable.Range(1, 12).Select(i => Path.Combine(_folder, "p" + i + ".xsc")).ToArray();
            foreach (string path in paths)
            {
                File.WriteAllText(path, "x");
            }

            var provider = new RecentFileProvider();
            foreach (string path in paths)
            {
                provider.RecordFile(new FileInfo(path));
            }
            // Recording p6 a second time moves it to the front instead of listing it twice.
            provider.RecordFile(new FileInfo(paths[5]));
            File.Delete(paths[10]);

            // Most recent first, ten kept (p1 and p2 dropped), each once, the deleted one left out.
            string[] expected = { paths[5], paths[11], paths[9], paths[8], paths[7], paths[6], paths[4], paths[3], paths[2] };
            Assert.Equal(expected, provider.RecentFiles().Select(f => f.FullName));

            provider.LastDirectory = new DirectoryInfo(_folder);
            provider.Language = "de";
            provider.ShowAboutOnStartup = false;
            provider.ShowResponseTimeDifferenceAlert = false;
            provider.EuroIcons = true;
            provider.LastEthernetProtocol = "Modbus";
            // Persist writes both provider files, and the new provider below reads them back.
            provider.Persist();

            var next = new RecentFileProvider();
            Assert.Equal(expected, next.RecentFiles().Select(f => f.FullName));
            Assert.Equal(new DirectoryInfo(_folder).FullName, next.LastDirectory.FullName);
            Assert.Equal("de", next.Language);
            Assert.False(next.ShowAboutOnStartup);
            Assert.False(next.ShowResponseTimeDifferenceAlert);
            Assert.True(next.EuroIcons);
            Assert.Equal("Modbus", next.LastEthernetProtocol);

            // The deleted file is still listed: it shows again once it is back.
            File.WriteAllText(paths[10], "x");
            // Index 2 falls between p12 and p10, where p11 was kept in the list while its file was
            // gone.
            Assert.Equal(paths[10], next.RecentFiles().ElementAt(2).FullName);
        }

        [Fact]
        public void ACorruptSettingsFileGivesTheDefaultsAndKeepsTheRecentFiles()
        {
            string path = Path.Combine(_folder, "kept.xsc");
            File.WriteAllText(path, "x");
            var provider = new RecentFileProvider();
            provider.RecordFile(new FileInfo(path));
            provider.LastDirectory = new DirectoryInfo(_folder);
            provider.EuroIcons = true;
            provider.Persist();
            // After Persist, the settings file is overwritten with XML cut off midway, while the
            // recent files file stays whole.
            File.WriteAllText(Path.Combine(AppData, "BSCXSettings.xml"), "<dictionary><item><key>");

            var next = new RecentFileProvider();
            // The recent files come from their own file, so they survive the bad settings file.
            Assert.Equal(new[] { path }, next.RecentFiles().Select(f => f.FullName));
            // The last directory falls back to the Personal folder; a trailing separator is
            // trimmed so that the two paths compare equal.
            Assert.Equal(Environment.GetFolderPath(Environment.SpecialFolder.Personal), next.LastDirectory.FullName.TrimEnd(Path.DirectorySeparatorChar));
            Assert.Null(next.Language);
            Assert.True(next.ShowAboutOnStartup);
            Assert.True(next.ShowResponseTimeDifferenceAlert);
            Assert.False(next.EuroIcons);
        }
    }
}
