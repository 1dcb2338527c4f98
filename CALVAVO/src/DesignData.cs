/*
 * Builds sample data for design time. Project() assembles a sample project in a fixed order:
 * equipment modules first, then physical elements on each module, then two functional blocks
 * placed on the first functional page. Each other factory calls Project() again and wraps the
 * result in one view model, so no two factories share a project instance. The pseudo-random
 * choices use a fixed seed, so every run builds the same project layout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALVAVO.Common.Collections;
using CALVAVO.Common.Geometry;
using CALVAVO.Model;
using CALVAVO.Model.Creator;
using CALVAVO.Model.Element;
using CALVAVO.Model.Functional;
using CALVAVO.Model.LogicBlock;
using CALVAVO.Model.Property;
using CALVAVO.Model.Property.Selections;
using CALVAVO.Model.Property.Selections.ProfinetLocation;
using CALVAVO.Model.Query;
using CALVAVO.ViewModel;
using CALVAVO.ViewModel.ConfigurationSummary;
using CALVAVO.ViewModel.Functional;
using CALVAVO.ViewModel.Info;
using CALVAVO.ViewModel.Dialogs;
using CALVAVO.ViewModel.Equipment;
using CALVAVO.ViewModel.Tree;
using CALVAVO.ViewModel.Dialogs.EditProperties;
using CALVAVO.Windows;
using CALVAVO.ViewModel.Text;
namespace CALVAVO
{
    /// <summary>
    /// CALVAVO デザイン用のViewModel
    /// このクラスのプロパティやメソッドはpublic
    /// </summary>
    public class DesignData
    {
        /// <summary>
        /// テキスト用モデル
        /// </summary>
        public static TextVM TextVM()
        {
            // No project is built here. The view model only wraps a fixed filler string for layout
            // previews.
            return new StringTextVM("asdfasd asd fasd fasd fasd feagfasdgasg sad fas dfa sfd");
        }
        
        /// <summary>
        /// Projectの作成
        /// </summary>
        public static Project Project()
        {
            // プロジェクトの新規作成
            Project project = new Project(
                    CALVAVO.Model.Project.DefaultProjectProperties, 
                    ModuleXS26Base.FamilyDescriptor.CreateDefaultProperties(),
                    CALVAVO.Model.Project.DefaultEthernetProperties,  true);

            // ランダム (Randomで固定引数追加)
            Random RandomValue = new Random(1);

            // --- 設備素子 (Equipment) モジュール ---
            // モジュール追加可能リスト取得
            ResultSet<ModuleDescriptor> addableModuleResultSet = project.QueryAddableModules();

            // XS8si追加。x2 くらいだと、結線のチェックができない
            project.AddNewEquipmentModule(
                addableModuleResultSet.First(r => r.Value.ModuleType == CALVAVO.Device.ModuleType.XS8si).Value,
                ModuleXS8si.FamilyDescriptor.CreateDefaultProperties());
            // 追加可能なモジュールを4つ追加
            for (int i = 0; i < 4; i++)
            {
                // The candidate list is rebuilt on each pass from addableModuleResultSet, which
                // was queried once before any module was added, so later additions do not narrow
                // it. The Random above is seeded with 1, so the four picks repeat on every run.
                // Next(0, n) yields 0..n-1, which is always a valid index into the filtered array.
                Result<ModuleDescriptor>[] moduleOnlyAddables =
                addableModuleResultSet.Where(mt => !(mt.Value.ModuleType == CALVAVO.Device.ModuleType.XS8si)).ToArray();
                // ランダム
                int index = RandomValue.Next(0, moduleOnlyAddables.Count());

                // モジュール追加 XS8si の入出力に自動結線を行なってもらうため、IsAutoCreatedを指定しない
                project.AddNewEquipmentModule(
                    moduleOnlyAddables[index].Value, 
                    moduleOnlyAddables[index].Value.CreateDefaultProperties());
            }

            // Every module gets elements here. The module compared equal to Modules[0] gets a
            // fixed set; every other module gets a random number of random elements.
            foreach (Module module in project.Modules)
            {
                // This is a reference comparison, so only the instance stored at index 0 takes
                // this branch.
                if (module == project.Modules[0])
                {
                    // 入力素子追加
                    PhysicalElementDescriptor aD = project.QueryAddablePhysicalElements(module)
                        .Where(r => r.IsAvailable)
                        .Select(r => r.Value)
                        .Where(r => r.ElementType == ElementType.SafetyInput)
                        .First();
                    // Adds two elements from the same SafetyInput descriptor. First() throws if
                    // the module offers no available SafetyInput.
                    project.AddNewEquipmentElement(aD, project.CreateDefaultElementProperties(module, aD), false);
                    project.AddNewEquipmentElement(aD, project.CreateDefaultElementProperties(module, aD), false);
                    // Addable elements are queried again after the two inputs, so availability is
                    // read after those additions.
                    PhysicalElementDescriptor aM = project.QueryAddablePhysicalElements(module)
                        .Where(r => r.IsAvailable)
                        .Select(r => r.Value)
                        .Where(r => r.ElementType == ElementType.TimeMuting)
                        .First();
                    // Adds two TimeMuting elements from one descriptor, in the same way as the
                    // safety inputs above.
                    project.AddNewEquipmentElement(aM, project.CreateDefaultElementProperties(module, aM), false);
                    project.AddNewEquipmentElement(aM, project.CreateDefaultElementProperties(module, aM), false);
                }
                else
                {
                    // 素子を1～5追加
                    int temp = RandomValue.Next(1, 6);
                    // temp comes from Next(1, 6), so it is between 1 and 5. Example: temp = 3
                    // gives up to three elements, each chosen from a fresh query.
                    for (int j = 0; j < temp; j++)
                    {
                        // 素子
                        PhysicalElementDescriptor[] addablePhysicalElementDescriptors =
                        project.QueryAddablePhysicalElements(module)
                                .Where(r => r.IsAvailable).Select(r => r.Value).ToArray();

                        // When the module has no available descriptor, this pass adds nothing, so
                        // a module can end up with fewer than temp elements.
                        if (addablePhysicalElementDescriptors.Count() > 0)
                        {
                            // 素子選択
                            int index = RandomValue.Next(0, addablePhysicalElementDescriptors.Count());
                            // The index is drawn against this pass's array, so it stays in range
                            // even when the array shrinks between passes.
                            PhysicalElementDescriptor descriptor = addablePhysicalElementDescriptors[index];
                            // 素子追加
                            Owner properties = project.CreateDefaultElementProperties(module, descriptor);
                            project.AddNewEquipmentElement(descriptor, properties, false);
                        }
                    }
                }
            }

            // -- ロジック素子・機能素子 (Logic・Functional) --
            BlockElementDescriptor[] blockAddables = project.QueryAddableFunctionalElements().Where(rs => rs.IsAvailable).Select(rs => rs.Value).ToArray();

            #region AND追加
            // blockAddables was filtered to available descriptors once, before either functional
            // block is added. FirstOrDefault takes the first AND descriptor found.
            CALVAVO.Model.LogicBlock.AND.DescriptorANDGate descANDGate = blockAddables.OfType<CALVAVO.Model.LogicBlock.AND.DescriptorANDGate>().FirstOrDefault();
            // プロパティ作成
            Owner properANDGate = project.CreateDefaultBlockProperties(descANDGate);
            // The AND gate goes to cell row 0, column 1 on the first functional page. The muting
            // block below uses row 1, column 3, so the two blocks do not share a cell.
            properANDGate.MasterLocation.Value.Page = project.FunctionalPages[0]; // 機能マスタページ
            properANDGate.MasterLocation.Value.Row = 0;
            properANDGate.MasterLocation.Value.Column = 1;
            // 機能素子追加
            project.AddNewFunctionalBlock(descANDGate, properANDGate);
            #endregion
            #region Muting追加
            // Unlike the AND lookup, First() throws InvalidOperationException when no muting
            // descriptor is available.
            CALVAVO.Model.FunctionBlock.Muting.Descriptor muting = blockAddables.OfType<CALVAVO.Model.FunctionBlock.Muting.Descriptor>().First();
            // プロパティ作成
            Owner muteProper = project.CreateDefaultBlockProperties(muting);
            muteProper.MasterLocation.Value.Page = project.FunctionalPages[0];// 機能マスタページ
            muteProper.MasterLocation.Value.Row = 1;
            muteProper.MasterLocation.Value.Column = 3;
            // Adds the muting block at the location set just above.
            project.AddNewFunctionalBlock(muting, muteProper);
            #endregion

            return project;
        }

        /// <summary>
        /// RootVMの作成
        /// </summary>
        public static RootVM RootVM()
        {
            // The root is built with the desktop providers, and then its model is replaced by a
            // freshly built sample project.
            RootVM rootVM = new RootVM(new RecentFileProvider(), new DialogProvider());
            rootVM.Model = Project();
            return rootVM;
        }

        #region UserControls

        /// <summary>
        /// ModuleLayoutThumbnailVM
        /// </summary>
        public static ModuleLayoutThumbnailVM ModuleLayoutThumbnail()
        {
            ModuleLayoutThumbnailVM moduleLayoutThumbnailVM = new ModuleLayoutThumbnailVM(Project());
            return moduleLayoutThumbnailVM;
        }

        #endregion

        #region Equipment

        /// <summary>
        /// EquipmentVM
        /// </summary>
        public static EquipmentVM EquipmentVM()
        {
            EquipmentVM equipmentVM = new EquipmentVM(Project());
            // Marks the first input of the second module as selected, so the designer shows
            // selection styling. This requires Modules[1] to exist and to have at least one input.
            equipmentVM.Modules[1].Inputs[0].IsSelectedItem = true;
            return equipmentVM;
        }

        #endregion

        #region Functional

        /// <summary>
        /// FunctionalVMの作成
        /// </summary>
        public static FunctionalVM FunctionalVM()
        {
            // The second constructor argument is passed as null.
            return new FunctionalVM(Project(), null);
        }

        #endregion

        #region Dialogs

        /// <summary>
        /// AddModuleVMの作成
        /// </summary>
        public static AddModuleVM AddModuleVM()
        {
            return new AddModuleVM(Project());
        }

        /// <summary>
        /// AddInputVM
        /// </summary>
        public static AddInputVM AddInputVM()
        {
            Project project = Project();
            // The dialog is tied to the second module of the same project instance it receives.
            return new AddInputVM(project, project.Modules[1]);
        }

        /// <summary>
        /// AddVSOVM
        /// </summary>
        public static AddVSOVM AddVSOVM()
        {
            return new AddVSOVM(Project());
        }

        #endregion

        #region TreeView

        /// <summary>
        /// TreeViewSummaryVM
        /// </summary>
        public static TreeViewSummaryVM TreeViewSummaryVM()
        {
            // After construction, the first child at every level below each root node is expanded,
            // so the designer shows a partly opened tree.
            TreeViewSummaryVM tv = new TreeViewSummaryVM(Project());
            foreach (ITreeNodeVM treeNodeVM in tv.RootNodes)
            {
                TreeViewSummaryVMExpandFirst(treeNodeVM);
            }
            return tv;
        }

        /// <summary>
        /// Walks the tree depth-first. For each node with a non-null Children list, it expands
        /// index 0 of that list and recurses into every child. Root nodes themselves are not
        /// expanded by this code. Example: root R with children A and B, where A has A1 and A2,
        /// expands A and A1, plus B's first child if B has any.
        /// </summary>
        private static void TreeViewSummaryVMExpandFirst(ITreeNodeVM tn)
        {
            if (tn.Children != null)
            {
                // The count check avoids indexing an empty child list. The recursion below then
                // does nothing for an empty list.
                if (tn.Children.Count > 0)
                {
                    tn.Children[0].IsExpanded = true;
                }

                foreach (ITreeNodeVM itn in tn.Children)
                {
                    TreeViewSummaryVMExpandFirst(itn);
                }
            }
        }

        #endregion

        #region EditProperties
        /// <summary>
        /// 一般素子プロパティ編集ウインドウVM
        /// </summary>
        public static EditPropertiesVM EditPropertiesVM()
        {
            Project project = Project();
            // 認証信号を取得
            Input input = project.Inputs.FirstOrDefault(fb => fb is SafetyInput);
            // The view model gets the result of CreateCopy rather than input.Properties itself,
            // together with the input and the same project.
            Owner propCopy = input.Properties.CreateCopy();
            EditPropertiesVM vm = new EditPropertiesVM(project, propCopy, null, input);
            return vm;
        }
        #endregion

        #region Info
        /// <summary>
        /// モジュールインフォメーション
        /// </summary>
        public static InfoModuleVM InfoModuleVM()
        {
            Project project = Project();
            // The information view is built for the module at index 0 of a fresh project.
            InfoModuleVM vm = new InfoModuleVM(project.Modules[0], project);
            return vm;
        }
        #endregion

        #region Functionalの一部
        /// <summary>
        /// 結線図のSafetyOutputVM
        /// </summary>
        public static SafetyOutputVM SafetyOutputVM()
        {
            // FunctionalVM() builds its own project. This takes the first SafetyOutputVM visible
            // on page 0, or null if there is none.
            return FunctionalVM().Pages[0].FunctionalLocationsVisible.OfType<SafetyOutputVM>().FirstOrDefault();
        }

        /// <summary>
        /// 結線図のInputVM
        /// </summary>
        public static InputVM Functional_InputVM()
        {
            FunctionalVM fun = FunctionalVM();

            // 認証信号を取得
            Input input = Project().Inputs.OfType<Input>().First();
            // Unlike the safety-output factory, this search covers the visible locations of every
            // page, in page order.
            return fun.Pages.SelectMany(p => p.FunctionalLocationsVisible).OfType<InputVM>().FirstOrDefault();
        }

        /// <summary>
        /// 結線図のFunctionBlockVM
        /// </summary>
        public static FunctionBlockVM Functional_FunctionBlockVM()
        {
            Project project = Project();
            // A page view model is built directly over page 0 rather than through FunctionalVM.
            // First() throws if no visible block wraps a LogicBlock.
            FunctionBlockVM fbVM = new FunctionalPageVM(project, project.FunctionalPages[0]).FunctionalLocationsVisible.OfType<FunctionBlockVM>()
                                                      .Where(b => b.FunctionBlock is LogicBlock).First();

            return fbVM;
        }

        /// <summary>
        /// 結線図のInfoInputVM
        /// </summary>
        public static InfoInputVM Info_InfoInputVM()
        {
            Project project = Project();
            // Wraps the first Input of a fresh project.
            InfoInputVM infoInputVM = new InfoInputVM(project.Inputs.OfType<Input>().First(), project);
            return infoInputVM;
        }

        /// <summary>
        /// 結線図のTerrainVM
        /// </summary>
        public static TerrainVM Functional_TerrainVM()
        {
            BulkObservableCollection<Rect> objects = new BulkObservableCollection<Rect>();
            BulkObservableCollection<LineList> lines = new BulkObservableCollection<LineList>();
            // 結線図の背景
            Terrain terrain = new Terrain(objects, lines, 200, 200, 5, (double d) => 0, (double d) => 0, (double d) => (int)d, 5);
            // The terrain keeps the objects and lines collections it was given. The view model is
            // created before any rectangle is added.
            TerrainVM terrainVM = new TerrainVM(terrain);
            // This rectangle is added after the view model exists, so it shows up through the
            // shared objects collection.
            objects.Add(new Rect(20, 20, 20, 20));
            return terrainVM;
        }

        /// <summary>
        /// 結線図のFunctionalPages
        /// </summary>
        public static FunctionalPageVM Functional_FunctionalPageVM()
        {
            // Model is never assigned here, so the returned page comes from whatever Functional
            // state RootVM has right after construction.
            RootVM rootVM = new RootVM(new RecentFileProvider(), new DialogProvider());
            FunctionalPageVM functionalPageVM = rootVM.Functional.Pages[0];
            return functionalPageVM;
        }

        /// <summary>
        /// 機能マスタに機能要素を追加ダイアログのViewModel
        /// </summary>
        public static AddFunctionalElementVM Dialogs_AddFunctionalElementVM()
        {
            Project project = Project();
            FunctionalPage functionalPage = project.FunctionalPages[0];
            // The dialog is opened for page 0 of a fresh project, with the two integer arguments
            // both 0.
            AddFunctionalElementVM vm = new AddFunctionalElementVM(project, functionalPage, 0, 0);
            return vm;
        }
        #endregion

        #region ConfigrationSummary

        /// <summary>
        /// テーブル
        /// </summary>
        public static TableVM TableVM()
        {
            TableVM tb = new TableVM();
            // The indexer takes two integer keys. Rows 0, 1 and 3 are filled and row 2 is left
            // unset, so the preview shows how a gap between rows is handled.
            tb[0, 0] = new StringTextVM("hello");
            tb[0, 1] = new StringTextVM("world");
            tb[1, 0] = new StringTextVM("hello2");
            tb[1, 1] = new StringTextVM("world2");
            tb[3, 0] = new StringTextVM("hello skipped");
            tb[3, 1] = new StringTextVM("world");

            return tb;
        }

        public static SummaryItemVM SummaryItemVM()
        {
            // Wraps the first entry of a fresh project's Inputs, with the flag set to true.
            SummaryItemVM item = new SummaryItemVM(Project().Inputs[0], true);
            return item;
        }

        public static SafetyInputVM ConfigurationSummary_SafetyInputVM()
        {
            Project project = Project();
            IEnumerable<SafetyInput> safetyInputs = project.Inputs.OfType<SafetyInput>();
            // First() throws if the project contains no SafetyInput.
            SafetyInput safetyInput = safetyInputs.First();
            // 認証信号を取得
            SafetyInputVM vm = new SafetyInputVM(safetyInput, true);
            return vm;
        }

        public static ConfigurationSummaryVM ConfigurationSummaryVM()
        {
            // Builds the summary over a fresh project, with the flag set to false.
            return new ConfigurationSummaryVM(Project(), false);
        }
        #endregion

        #region OffCause
        /// <summary>
        /// ビットパターンExtentionsトラブル出し
        /// </summary>
        public static OffCauseVM OffCauseVM()
        {
            return null;
        }
        #endregion
    }
}
