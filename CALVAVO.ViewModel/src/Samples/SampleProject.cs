/*
 * Lists the sample projects embedded as manifest resources in this assembly and opens one as the
 * current model. Each resource name is split on dots into NameParts, which give a project's
 * display name, its parent SampleProjectFolder and its chain of ancestor folders. The static
 * project and folder lists are built on first call and then kept. Resources whose names contain
 * "sc10samples" form a separate SC10 list, and the other resources under this namespace form the
 * normal list; each list has its own folder list. OpenCommand runs OnOpen, which may first ask to
 * save, then parses the resource into a Project and hands it to RootVM.
 */
using System;

using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using CALVAVO.Language;
using CALVAVO.Model;
using CALVAVO.Model.Interfaces;
using CALVAVO.Model.Services;
using CALVAVO.ViewModel.Command;
using CALVAVO.ViewModel.Dialogs;

namespace CALVAVO.ViewModel.Samples
{
    public class SampleProject : ViewModelBase
    {

        private readonly System.Reflection.Assembly _assembly;
        /// <summary>
        /// The full manifest resource name, including its dots and extension; every name-derived
        /// property is worked out from it again on each access.
        /// </summary>
        private readonly String _resourceName;
        private StandardCommand<object> _openCommand;

        /// <summary>
        /// Each cache is filled by the first call to its matching static method and is never reset.
        /// </summary>
        private static IEnumerable<SampleProject> _sampleApplications;
        private static IEnumerable<SampleProject> _sampleApplicationsSc10;
        private static IEnumerable<SampleProjectFolder> _sampleFolders;
        private static IEnumerable<SampleProjectFolder> _sampleFoldersSc10;

        public SampleProject(System.Reflection.Assembly assembly, String resourceName)
        {
            _assembly = assembly;
            _resourceName = resourceName;
        }

        public String Name
        {
            get
            {
                // For the resource "CALVAVO.ViewModel.Samples.Basic.My-Demo.xsc" the last part is
                // "My-Demo", which shows as "My Demo"; as the second project in its folder it
                // becomes "2. My Demo".
                String name = this.NameParts.Last().Replace("-", " ");
                int index = 0;
                // The position comes from the SC10 child list when the parent folder's last name
                // part contains "SC10" (case-sensitive), and otherwise from the normal list; only
                // projects are counted, so subfolders do not shift the numbering.
                if (this.ParentFolder.Name.Contains("SC10"))
                {
                    index = this.ParentFolder.ChildrenSc10.OfType<SampleProject>().ToList().IndexOf(this);
                }
                else
                {
                    index = this.ParentFolder.Children.OfType<SampleProject>().ToList().IndexOf(this);
                }

                return String.Format("{0}. {1}", index + 1, name);
            }
        }

        public String[] NameParts
        {
            get
            {
                String[] chars = new String[] { "." };
                // Parts equal to "xsc" in any letter case are dropped wherever they appear, and
                // doubled dots leave no empty parts.
                return _resourceName.Split(chars, StringSplitOptions.RemoveEmptyEntries).Where(s => s.ToLower() != "xsc").ToArray();
            }
        }

        public override string ToString()
        {
            // Removes the namespace prefix, so the example resource prints as "Basic.My-Demo.xsc".
            String prefix = typeof(SampleProject).Namespace;
            return _resourceName.Replace(prefix + ".", "");
        }

        public StandardCommand<object> OpenCommand
        {
            get
            {
                // Created once on first access; the command can execute only while RootVM is not
                // in simulation mode.
                if (_openCommand == null)
                {
                    _openCommand = new StandardCommand<object>(OnOpen, o => !this.RootVM.IsSimulationMode);
                }

                return _openCommand;
            }
        }



        private void OnOpen(object o)
        {
            // Unsaved work prompts first; Cancel stops the open, and so does a Save that wrote
            // nothing, while a Save that wrote stores the current model before it is replaced.
            if (!this.RootVM.ModelIsSaved)
            {
                SaveCancelResult saveResult = this.RootVM.DialogProvider.AskSaveDontCancel();

                switch (saveResult)
                {
                    case SaveCancelResult.CANCEL:
                        // Nothing to do
                        return;
                    case SaveCancelResult.SAVE:
                        if (!this.RootVM.OnSave())
                        {
                            return;
                        }
                        break;
                    case SaveCancelResult.DONT_SAVE:
                        // Nothing to do
                        break;
                }
            }

            XmlProject xmlDesign;
            // The resource stream is disposed as soon as XmlProject has read it; the Project is
            // built afterwards from the parsed XML.
            using (var stream = OpenStream())
            {
                xmlDesign = new XmlProject(stream);
            }
            Project model = xmlDesign.ToProject(new XMLConfigurationReader());
            // RootVM receives a display path, the new model, an SC10 flag taken from the model's
            // MasterId, and a null ModelFile.
            this.RootVM.SampleProjectPath = GetSampleProjectResourceDisplayPath();
            this.RootVM.Model = model;
            this.RootVM.IsSC10 = (this.RootVM.Model.MasterId == Communication.ReadModelInformationService.SC10_MASTER_ID);
            this.RootVM.ModelFile = null;

        }

        private String GetSampleProjectResourceDisplayPath()
        {
            // Leaves out the "CALVAVO" and "ViewModel" parts and joins the rest with backslashes,
            // so the example gives "Samples\Basic\My-Demo".
            return String.Join("\\", NameParts.Where(s => s != "CALVAVO" && s != "ViewModel"));
        }

        /// <summary>
        /// The caller owns the returned stream and must dispose it; an unknown resource name yields
        /// null.
        /// </summary>
        public Stream OpenStream()
        {
            return _assembly.GetManifestResourceStream(_resourceName);
        }

        /// <summary>
        /// A project is a leaf of the sample tree, so it reports null for its children.
        /// </summary>
        public IEnumerable<ViewModelBase> Children
        {
            get
            {
                return null;
            }
        }

        public SampleProjectFolder ParentFolder
        {
            get
            {
                // The parent is every part but the last, which is the project's own name (NameParts
                // leaves out the extension).
                String path = String.Join(".", NameParts.Take(NameParts.Length - 1).ToArray());
                if (path == "")
                {
                    return null;
                }

                if (path == null)
                {
                    return null;
                }

                // A new folder object is made on every access; folders compare by full name, so it
                // still matches the folders in the cached lists.
                return new SampleProjectFolder(path);
            }
        }

        public IEnumerable<SampleProjectFolder> ParentFolders
        {
            get
            {
                SampleProjectFolder parent = this.ParentFolder;

                List<SampleProjectFolder> parents = new List<SampleProjectFolder>();
                // Walks up one dotted part at a time until a one-part name, whose parent is null;
                // the example yields "CALVAVO.ViewModel.Samples.Basic",
                // "CALVAVO.ViewModel.Samples", "CALVAVO.ViewModel" and then "CALVAVO", nearest
                // first.
                while (parent != null)
                {
                    parents.Add(parent);
                    parent = parent.ParentFolder;
                }

                return parents.ToArray();
            }
        }

        public static IEnumerable<SampleProject> SampleApplications()
        {
            if (_sampleApplications == null)
            {
                List<SampleProject> sampleProjects = new List<SampleProject>();
                Assembly assembly = Assembly.GetExecutingAssembly();
                foreach (String resource in assembly.GetManifestResourceNames())
                {
                    String nameSpace = typeof(SampleProject).Namespace;
                    // Matches the namespace prefix without regard to case and skips any name
                    // containing "sc10samples", because those resources go to the SC10 list.
                    if (resource.ToLower().StartsWith(nameSpace.ToLower()) && !resource.ToLower().Contains("sc10samples"))
                    {
                        sampleProjects.Add(new SampleProject(assembly, resource));
                    }
                }

                // The cached value is a deferred OrderBy over a fixed list, so it sorts again on
                // each enumeration but always yields the same SampleProject instances.
                _sampleApplications = sampleProjects.OrderBy(o => o._resourceName);
            }

            return _sampleApplications;
        }

        public static IEnumerable<SampleProject> SampleApplicationsSc10()
        {
            if (_sampleApplicationsSc10 == null)
            {
                List<SampleProject> sampleProjects = new List<SampleProject>();
                Assembly assembly = Assembly.GetExecutingAssembly();
                foreach (String resource in assembly.GetManifestResourceNames())
                {
                    // Any resource whose name contains "sc10samples" is taken, with no namespace
                    // check.
                    if (resource.ToLower().Contains("sc10samples"))
                    {
                        sampleProjects.Add(new SampleProject(assembly, resource));
                    }
                }

                _sampleApplicationsSc10 = sampleProjects.OrderBy(o => o._resourceName);
            }

            return _sampleApplicationsSc10;
        }


        public static IEnumerable<SampleProjectFolder> SampleFolders()
        {
            if (_sampleFolders == null)
            {
                // Collects every ancestor of every project, removes duplicates by full name
                // through SampleProjectFolder.Equals, and sorts by last name part. The query is
                // deferred, so each enumeration calls ParentFolders again and yields new folder
                // instances.
                _sampleFolders = SampleApplications().SelectMany(s => s.ParentFolders).Distinct().OrderBy(s => s.Name) ;
            }

            return _sampleFolders;
        }

        public static IEnumerable<SampleProjectFolder> SampleFoldersSc10()
        {
            if (_sampleFoldersSc10 == null)
            {
                _sampleFoldersSc10 = SampleApplicationsSc10().SelectMany(s => s.ParentFolders).Distinct().OrderBy(s => s.Name);
            }

            return _sampleFoldersSc10;
        }

        public static SampleProjectFolder RootFolder
        {
            get
            {
                // Returns a new folder for this namespace on each call; it equals any other folder
                // that has the same full name.
                return new SampleProjectFolder(typeof(SampleProject).Namespace);
            }
        }
    }
}
