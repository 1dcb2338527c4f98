/*
 * Builds sample projects and view models for design-time display, and shows the application's file
 * and question dialogs through WPF. Project() builds a project with a Random seeded with 1: a
 * base, an X2one module, four modules drawn from the X2one/X2pure/X2relay set, elements on each
 * module, and an AND gate plus a muting block on the first functional page. Most other DesignData
 * methods call Project() again and wrap the new project, or a part of it, in a view model.
 * DialogProvider implements IDialogProvider with Microsoft.Win32 file dialogs, which return a
 * FileInfo or null on cancel, and with modal windows owned by the main window when one can be
 * found.
 */
using System;
using System.Linq;
using CALVAVO.Model;
using CALVAVO.Model.Query;
using CALVAVO.ViewModel;
using CALVAVO.ViewModel.Dialogs;
using CALVAVO.ViewModel.Dialogs.EditProperties;
using CALVAVO.ViewModel.Equipment;
using CALVAVO.ViewModel.Functional;
using CALVAVO.Model.Element;
using CALVAVO.ViewModel.Info;
using CALVAVO.ViewModel.Tree;
using CALVAVO.Common.Collections;
using CALVAVO.Common.Resources;
using CALVAVO.Common.Geometry;
using CALVAVO.ViewModel.ConfigurationSummary;
using CALVAVO.ViewModel.Text;
using CALVAVO.ViewModel.Functional.Block;

namespace CALVAVO
{
    /// <summary>
    /// Every factory builds its own Project, so view models returned by different methods share no
    /// model state.
    /// </summary>
    public class DesignData
    {
        public static TextVM TextVM()
        {
            return new StringTextVM("asdfasd asd fasd fasd fasd feagfasdgasg sad fas dfa sfd");
        }

        /// <summary>
        /// Modules are added before elements because the element queries run against each module in
        /// proj.Modules.
        /// </summary>
        public static Model.Project Project()
        {
            // keep this Random deterministic so that the designer instance is consistent
            System.Random rand = new System.Random(1);
            Model.Project proj = new Model.Project(Model.Project.DefaultProjectProperties, ModuleXS26Base.FamilyDescriptor.CreateDefaultProperties(), Model.Project.DefaultEthernetProperties, true);
            ResultSet<ModuleDescriptor> addableModules = proj.QueryAddableModules();

            // First throws if no addable X2one descriptor exists, so the base's defaults must
            // allow one.
            var cfModule = addableModules.First(res => res.Value.ModuleType == Device.ModuleType.X2one).Value;
            proj.AddNewEquipmentModule(cfModule, ModuleXS8si.FamilyDescriptor.CreateDefaultProperties());
            for (int moduleIndex = 0; moduleIndex < 4; moduleIndex++)
            {
                // addableModules is queried once, before any of these additions, so every pass
                // draws from the same list.
                var dig2Modules = addableModules.Where(r => new[] { Device.ModuleType.X2one, Device.ModuleType.X2pure, Device.ModuleType.X2relay }.Any(mt => mt == r.Value.ModuleType)).ToArray();
                // Next(0, n) yields an index from 0 to n-1; with seed 1 the same modules are
                // picked on every run.
                int dig2Index = rand.Next(0, dig2Modules.Count());
                proj.AddNewEquipmentModule(dig2Modules[dig2Index].Value, dig2Modules[dig2Index].Value.CreateDefaultProperties());
            }

            foreach (Module m in proj.Modules)
            {
                // The first module gets a fixed set and no random elements: two FSSE_DCS_Node
                // elements and two Inhibit_CH elements.
                if (m == proj.Modules[0])
                {
                    // First throws if no available element of this type is offered for the module.
                    var dcsElement = proj.QueryAddablePhysicalElements(m).Where(r => r.IsAvailable).Select(r => r.Value).First(r => r.ElementType == ElementType.FSSE_DCS_Node);
                    proj.AddNewEquipmentElement(dcsElement, proj.CreateDefaultElementProperties(m, dcsElement, null));
                    proj.AddNewEquipmentElement(dcsElement, proj.CreateDefaultElementProperties(m, dcsElement, null));
                    // The query is run again after the two DCS additions, so the Inhibit_CH lookup
                    // sees the module as it now stands.
                    var inhibitElement = proj.QueryAddablePhysicalElements(m).Where(r => r.IsAvailable).Select(r => r.Value).First(r => r.ElementType == ElementType.Inhibit_CH);
                    proj.AddNewEquipmentElement(inhibitElement, proj.CreateDefaultElementProperties(m, inhibitElement, null));
                    proj.AddNewEquipmentElement(inhibitElement, proj.CreateDefaultElementProperties(m, inhibitElement, null));

                    // Skips the random filling below for this module.
                    continue;
                }
                // random number of elements
                int numElements = rand.Next(1, 6);
                for (int i = 0; i < numElements; i++)
                {
                    // Queried again on every pass because each addition can change what is still
                    // available; when nothing is left the pass adds nothing, so a module can end
                    // up with fewer than numElements elements.
                    PhysicalElementDescriptor[] addableFsseDescriptors = proj.QueryAddablePhysicalElements(m).Where(r => r.IsAvailable).Select(r => r.Value).ToArray();
                    if (addableFsseDescriptors.Count() > 0)
                    {
                        // Uses the same seeded Random as the module picks, so changing any earlier
                        // draw shifts every later choice.
                        int index = rand.Next(0, addableFsseDescriptors.Count());
                        var addElementDescriptor = addableFsseDescriptors[index];

                        Model.Property.Owner addDefaultElementProperty = proj.CreateDefaultElementProperties(m, addElementDescriptor, null);
                        proj.AddNewEquipmentElement(addElementDescriptor, addDefaultElementProperty);
                    }
                }
            }

            var addableFunctionDescriptors = proj.QueryAddableFunctionalElements().Where(rs => rs.IsAvailable).Select(rs => rs.Value).ToArray();
            {
                // The AND gate goes on page 0 at row 0, column 1; the muting block below goes on
                // the same page at row 1, column 3, so the two do not overlap.
                Model.LogicBlock.AND.DescriptorANDGate andDescriptor = addableFunctionDescriptors.OfType<Model.LogicBlock.AND.DescriptorANDGate>().FirstOrDefault();
                Model.Property.Owner andProp = proj.CreateDefaultBlockProperties(andDescriptor, null);
                andProp.MasterLocation.Value.Page = proj.FunctionalPages[0];
                andProp.MasterLocation.Value.Row = 0;
                andProp.MasterLocation.Value.Column = 1;
                proj.AddNewFunctionalBlock(andDescriptor, andProp);

                // First throws if no muting descriptor is available.
                Model.FunctionBlock.Muting.Descriptor mutingDescriptor = addableFunctionDescriptors.OfType<Model.FunctionBlock.Muting.Descriptor>().First();
                Model.Property.Owner mutingProp = proj.CreateDefaultBlockProperties(mutingDescriptor, null);
                mutingProp.MasterLocation.Value.Page = proj.FunctionalPages[0];
                mutingProp.MasterLocation.Value.Row = 1;
                mutingProp.MasterLocation.Value.Column = 3;
                proj.AddNewFunctionalBlock(mutingDescriptor, mutingProp);
            }

            return proj;
        }

        public static RootVM RootVM()
        {
            // The model is assigned after construction through the object initializer.
            var root = new RootVM(new RecentFileProvider(), new DialogProvider()) { Model = Project() };
            return root;
        }

        public static ModuleLayoutThumbnailVM ModuleLayoutThumbnail()
        {
            var vm = new ModuleLayoutThumbnailVM(Project());
            return vm;
        }

        public static EquipmentVM EquipmentVM()
        {
            EquipmentVM eq = new EquipmentVM(Project());
            // Needs at least two module view models, and an input on the second, or the indexing
            // throws.
            eq.Modules[1].Inputs[0].IsSelectedItem = true;
            return eq;
        }

        public static FunctionalVM FunctionalVM()
        {
            var func = new FunctionalVM(Project(), null);
            return func;
        }

        public static AddModuleVM AddModuleVM()
        {
            var vm = new AddModuleVM(Project());
            return vm;
        }

        public static AddInputVM AddInputVM()
        {
            var proj = Project();
            // Targets the second module, the first one added after the base.
            var vm = new AddInputVM(proj, proj.Modules[1], null);
            return vm;
        }

        public static AddVSOVM AddVSOVM()
        {
            var proj = Project();
            // Both optional collaborators are passed as null for the designer.
            var vm = new AddVSOVM(proj, null, null);
            return vm;
        }

        public static TreeViewSummaryVM TreeViewSummaryVM()
        {
            var proj = Project();
            var vm = new TreeViewSummaryVM(proj);
            // Expands from each root node so the designer shows a partly opened tree instead of
            // only the roots.
            foreach (var rootNode in vm.RootNodes)
            {
                TreeViewSummaryVMExpandFirst(rootNode);
            }
            return vm;
        }

        /// <summary>
        /// Recurses through the whole subtree: at every node with children, only the first child is
        /// expanded, but all children are visited. For example, a root with children A and B
        /// expands A, then expands A's first child and B's first child. A node whose Children is
        /// null ends the recursion.
        /// </summary>
        private static void TreeViewSummaryVMExpandFirst(ITreeNodeVM tn)
        {
            if (tn.Children != null)
            {
                if (tn.Children.Count > 0)
                {
                    tn.Children[0].IsExpanded = true;
                }
                foreach (var child in tn.Children)
                {
                    TreeViewSummaryVMExpandFirst(child);
                }
            }
        }

        public static EditPropertiesVM EditPropertiesVM()
        {
            var proj = Project();
            var safetyInput = proj.Inputs.FirstOrDefault(fb => fb is SafetyInput);
            // The view model edits a copy, so the input's own properties stay as they were until
            // the copy is applied elsewhere.
            var prop = safetyInput.Properties.CreateCopy();
            var vm = new EditPropertiesVM(proj, prop, null, safetyInput);
            return vm;
        }

        public static InfoModuleVM InfoModuleVM()
        {
            var proj = Project();
            return new InfoModuleVM(proj.Modules[0], proj);
        }

        public static SafetyOutputVM SafetyOutputVM()
        {
            var proj = FunctionalVM();
            // Builds a full FunctionalVM and takes the first SafetyOutputVM on page 0; the result
            // is null if that page shows none.
            return proj.Pages[0].FunctionalLocationsVisible.OfType<SafetyOutputVM>().FirstOrDefault();
        }

        public static InputVM Functional_InputVM()
        {
            var proj = Project();
            var fb = proj.Inputs.OfType<Input>().First();
            var functionalProj = FunctionalVM();
            // Unlike SafetyOutputVM, this searches the visible locations of every page and returns
            // null if none holds an InputVM.
            var inputBlock = functionalProj.Pages.SelectMany(p => p.FunctionalLocationsVisible).OfType<InputVM>().FirstOrDefault();
            return inputBlock;
        }

        public static FunctionBlockVM Functional_FunctionBlockVM()
        {
            Model.Project proj = Project();
            // Builds a single page view model directly instead of a whole FunctionalVM, then takes
            // the first block whose model is a LogicBlock; First throws if none is visible.
            FunctionalPageVM fp = new FunctionalPageVM(proj, proj.FunctionalPages[0]);
            return fp.FunctionalLocationsVisible.OfType<FunctionBlockVM>().Where(b => b.FunctionBlock is Model.Element.LogicBlock).First();
        }

        public static InfoInputVM Info_InfoInputVM()
        {
            Model.Project proj = Project();
            Input fb = proj.Inputs.OfType<Input>().First();
            InfoInputVM iivm = new InfoInputVM(fb, proj);
            return iivm;
        }

        public static TerrainVM Functional_TerrainVM()
        {
            BulkObservableCollection<Rect> list = new BulkObservableCollection<Rect>();
            BulkObservableCollection<LineList> list2 = new BulkObservableCollection<LineList>();
            // The terrain gets the two collections by reference, which is why adding a Rect to
            // list after the view model exists still puts it on the terrain.
            Terrain t = new Terrain(list, list2, 200, 200, 5, (double d) => 0, (double d) => 0, (double d) => (int)d, 5);
            TerrainVM tvm = new TerrainVM(t);
            list.Add(new Rect(20, 20, 20, 20));

            return tvm;
        }

        public static FunctionalPageVM Functional_FunctionalPageVM()
        {
            // No model is assigned here, so the page comes from whatever project RootVM starts
            // with.
            var root = new RootVM(new RecentFileProvider(), new DialogProvider());
            return root.Functional.Pages[0];
        }

        public static AddFunctionalElementVM Dialogs_AddFunctionalElementVM()
        {
            var project = Project();
            return new AddFunctionalElementVM(project, project.FunctionalPages[0], 0, 0);
        }

        public static TableVM TableVM()
        {
            var tableVM = new TableVM();
            // The indexer takes row then column.
            tableVM[0, 0] = new StringTextVM("hello");
            tableVM[0, 1] = new StringTextVM("world");

            tableVM[1, 0] = new StringTextVM("hello2");
            tableVM[1, 1] = new StringTextVM("world2");

            // Row 2 is never filled, so the sample table has a gap before this row.
            tableVM[3, 0] = new StringTextVM("hello skipped");
            tableVM[3, 1] = new StringTextVM("world");
            return tableVM;
        }

        public static SummaryItemVM SummaryItemVM()
        {
            var proj = Project();
            var sivm = new SummaryItemVM(proj.Inputs[0], true);
            return sivm;
        }

        public static SafetyInputVM ConfigurationSummary_SafetyInputVM()
        {
            var proj = Project();
            var result = new SafetyInputVM(proj.Inputs.OfType<SafetyInput>().First(), true);
            return result;
        }

        public static ConfigurationSummaryVM ConfigurationSummaryVM()
        {
            var proj = Project();
            var vm = new ConfigurationSummaryVM(proj, false);
            return vm;
        }

        public static OffCauseVM OffCauseVM()
        {
            return null;
        }
    }

    public class DialogProvider : IDialogProvider
    {

        /// <summary>
        /// The confirmed-configuration pattern is listed first, so it is the filter the dialog
        /// starts with.
        /// </summary>
        public System.IO.FileInfo GetSaveFileConfirmed(System.IO.DirectoryInfo directoryInfo, string fileName)
        {
            // The filter string alternates descriptions and patterns separated by '|'.
            return (GetSaveFile(directoryInfo, fileName, "CALVAVO Confirmed Configurations (*.xcc)|*.xcc|CALVAVO Configuration Files (*.xsc)|*.xsc|All files (*.*)|*.*"));
        }

        public System.IO.FileInfo GetSaveFile(System.IO.DirectoryInfo directoryInfo, string fileName, string filter = null)
        {
            var sfd = new Microsoft.Win32.SaveFileDialog();
            // With no filter, only configuration files and all files are offered.
            if (filter == null)
            {
                sfd.Filter = "CALVAVO Configuration Files (*.xsc)|*.xsc|All files (*.*)|*.*";
            }
            else
            {
                sfd.Filter = filter;
            }

            // A null directory or file name leaves the dialog's own defaults in place.
            if (directoryInfo != null)
            {
                sfd.InitialDirectory = directoryInfo.FullName;
            }
            if (fileName != null)
            {
                sfd.FileName = fileName;
            }
            var result = sfd.ShowDialog();
            // ShowDialog returns a bool?; only an explicit true yields a FileInfo, while false or
            // null (cancel or close) returns null.
            if (result.HasValue && result == true)
            {
                string filename = sfd.FileName;
                var fileInfo = new System.IO.FileInfo(filename);
                return fileInfo;
            }
            return null;
        }

        /// <summary>
        /// Offers both extensions together as the first filter, then each one on its own.
        /// </summary>
        public System.IO.FileInfo GetOpenFile(System.IO.DirectoryInfo directoryInfo)
        {
            return GetOpenFile(directoryInfo, "All CALVAVO Files (*.xsc; *.xcc)|*.xsc;*.xcc|CALVAVO Configuration Files (*.xsc)|*.xsc|CALVAVO Confirmed Configurations (*.xcc)|*.xcc|All files (*.*)|*.*");
        }

        public System.IO.FileInfo GetOpenFile(System.IO.DirectoryInfo directoryInfo, string filter)
        {
            var ofd = new Microsoft.Win32.OpenFileDialog();
            ofd.Filter = filter;
            if (directoryInfo != null)
            {
                ofd.InitialDirectory = directoryInfo.FullName;
            }
            var result = ofd.ShowDialog();
            // As in GetSaveFile, anything but true means cancel and gives null.
            if (result.HasValue && result == true)
            {
                string filename = ofd.FileName;
                var fileInfo = new System.IO.FileInfo(filename);
                return fileInfo;
            }
            else
            {
                return null;
            }
        }

        public SaveCancelResult AskSaveDontCancel()
        {
            var window = new Windows.SaveCancel();
            // Application.Current or its MainWindow can be null, for example before a main window
            // exists; the resulting exception is caught so the dialog still opens, only without an
            // owner or the main window's language.
            try
            {
                var app = System.Windows.Application.Current;
                var ownerWindow = app.MainWindow;
                window.Language = ownerWindow.Language;
                window.Owner = ownerWindow;
            }
            catch (Exception)
            {
                // nothing
            }
            // ShowDialog blocks until the window closes, so ReturnResult is read only after the
            // user has chosen.
            window.ShowDialog();
            return window.ReturnResult;
        }

        public SaveCancelResult AskSaveConfirmedConfiguration()
        {
            // Same owner and language handling as AskSaveDontCancel, with the
            // confirmed-configuration window.
            var window = new Windows.SaveConfirmedConfig();
            try
            {
                var app = System.Windows.Application.Current;
                var ownerWindow = app.MainWindow;
                window.Language = ownerWindow.Language;
                window.Owner = ownerWindow;
            }
            catch (Exception)
            {
                // nothing
            }
            window.ShowDialog();
            return window.ReturnResult;
        }

        public void ShowLanguageEditor(LanguageEditorVM editor)
        {
            // Shown modeless with Show, so this returns at once and hands back no result; the
            // editor works through its DataContext.
            var window = new Windows.LanguageEditor();
            window.DataContext = editor;
            window.Show();
        }

        public TextVM AskGenericQuestion(System.Collections.Generic.IEnumerable<TextVM> choices, TextVM questionText, TextVM header)
        {
            var window = new Windows.GenericQuestion(choices, questionText, header);
            // The window is its own DataContext, so its bindings read the choices, question and
            // header it was built with.
            window.DataContext = window;
            try
            {
                var app = System.Windows.Application.Current;
                var ownerWindow = app.MainWindow;
                window.Language = ownerWindow.Language;
                window.Owner = ownerWindow;
            }
            catch (Exception)
            {
                // nothing
            }
            window.ShowDialog();
            // Read after the modal dialog closes; its value comes from the GenericQuestion window.
            return window.ReturnResult;
        }
    }
}
