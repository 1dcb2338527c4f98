/*
 * Builds projects with ProjectFactory and checks what each tab's view model shows. These are the
 * terminal assignments and bindings of the wiring diagram, the contact cells of ladder-logic
 * rungs, the summary tree, the off-cause list and the print selection. Cells turns each rung cell
 * into a "Type row,column" string, and AddBlock supplies OR and NOT blocks. The wiring view
 * follows ModelUpdatedMessage on the default messenger, so a model change is announced before its
 * pages are checked.
 */
using System.Collections.Generic;
using System.Linq;
using CALVAVO.Device;
using CALVAVO.Language;
using CALVAVO.Model;
using CALVAVO.Model.Element;
using CALVAVO.Model.Property;
using CALVAVO.Tests.Model;
using CALVAVO.ViewModel;
using CALVAVO.ViewModel.ConfigurationSummary;
using CALVAVO.ViewModel.Dialogs;
using CALVAVO.ViewModel.LL;
using CALVAVO.ViewModel.Text;
using CALVAVO.ViewModel.Tree;
using CALVAVO.ViewModel.WiringDiagram;
using Xunit;
using ModuleDescriptor = CALVAVO.Model.ModuleDescriptor;

namespace CALVAVO.Tests.ViewModel
{
    /// <summary>
    /// The wiring diagram, ladder logic, summary, off cause and print view models, built from a
    /// project. In the RootVM collection: they listen on the default messenger, as RootVM's do.
    /// </summary>
    [Collection("RootVM")]
    public class DiagramTabsTests
    {
        [Fact]
        public void TheWiringDiagramListsEachInputOnItsTerminals()
        {
            Project project = ProjectFactory.NewProject(ModuleType.SC26_2);
            ProjectFactory.AddInput(project, project.Modules[0], "ES1", 1, 2);
            ProjectFactory.AddInput(project, project.Modules[0], "ES2", 3, 4);

            WiringDiagramPageVM page = new WiringDiagramVM(project).Pages.Single();
            // ES1 sits on terminals 1 and 2 and ES2 on 3 and 4, so the first four terminals name
            // their input and the fifth, free, reads empty.
            Assert.Equal(new[] { "M0:ES1", "M0:ES1", "M0:ES2", "M0:ES2", "" }, page.Terminals.Take(5).Select(t => t.WiredTo.Translate(null)));
            // There is one binding per input, listing its terminal numbers in order.
            Assert.Equal(new[] { "1 2", "3 4" }, page.Bindings.Select(b => string.Join(" ", b.Terminals.Select(t => t.Number))));
        }

        [Fact]
        public void AddedModulesGetPagesAndThePageShownStays()
        {
            Project project = ProjectFactory.NewProject(ModuleType.SC26_2);
            var wiring = new WiringDiagramVM(project);
            project.Modules.Add(new Module(1, ModuleDescriptor.Lookup(ModuleType.XS8si).CreateDefaultProperties()));
            // The new module is announced on the default messenger, which the wiring view model
            // listens on.
            GalaSoft.MvvmLight.Messaging.Messenger.Default.Send(new CALVAVO.ViewModel.Messages.ModelUpdatedMessage());

            Assert.Equal(2, wiring.Pages.Count);
            // Adding a page does not move the page being shown.
            Assert.Same(wiring.Pages[0], wiring.CurrentPage);
            wiring.NextPageCommand.Execute(null);
            // With two pages, two steps forward still end on the new module's page.
            wiring.NextPageCommand.Execute(null);
            Assert.Same(project.Modules[1], wiring.CurrentPage.Module);
        }

        [Fact]
        public void InputsInSeriesStandBeforeTheOutputEachAsItsContact()
        {
            Project project = ProjectFactory.NewProject(ModuleType.SC26_2);
            Input dual = ProjectFactory.AddInput(project, project.Modules[0], "ES1", 1, 2);
            Input single = ProjectFactory.AddInput(project, project.Modules[0], "ES2", 3);
            // The single-channel circuit makes this input a normally open contact on one terminal.
            single.Properties.Circuit.Value = CircuitType.OneC;
            ProjectFactory.Connect(project, dual, project.SafetyOutputs[0]);
            ProjectFactory.Connect(project, single, project.SafetyOutputs[0]);

            LLGridVM rung = new LLTableVM(project).Rungs[0];
            // Both inputs feed the same output in series, so they sit on row 0 in columns 0 and 1
            // and the output takes column 2. That gives a rung one row high and three columns
            // wide.
            Assert.Equal(new[] { "DualContact 0,0", "NormallyOpenContact 0,1", "SafetyOutput 0,2" }, Cells(rung));
            Assert.Equal(new[] { 1, 3 }, new[] { rung.NumRows, rung.NumColumns });
        }

        [Fact]
        public void AnOrBranchesBetweenJunctionsAndANotInvertsTheContact()
        {
            Project project = ProjectFactory.NewProject(ModuleType.SC26_2);
            // The inputs ES1 to ES3 each take one terminal, 1 to 3.
            Input[] inputs = Enumerable.Range(1, 3).Select(i => ProjectFactory.AddInput(project, project.Modules[0], "ES" + i, i)).ToArray();
            Block or = AddBlock(project, ElementType.OR), not = AddBlock(project, ElementType.NOT);
            ProjectFactory.Connect(project, inputs[0], or);
            ProjectFactory.Connect(project, inputs[1], or);
            ProjectFactory.Connect(project, inputs[2], not);
            ProjectFactory.Connect(project, or, project.SafetyOutputs[0]);
            ProjectFactory.Connect(project, not, project.SafetyOutputs[0]);

            // The OR's two inputs stand at column 1 on rows 0 and 1, joined by T cells on row 0
            // and elbows on row 1 at columns 0 and 2. The NOT's input follows at column 3 as an
            // inverted contact, and the output ends the rung at column 4.
            Assert.Equal(new[]
            {
                "DualContact 0,1", "TopT 0,0", "TopT 0,2", "DualContact 1,1", "LeftElbow 1,0", "RightElbow 1,2",
                "DualInvertedContact 0,3", "SafetyOutput 0,4"
            }, Cells(new LLGridVM(project.SafetyOutputs[0])));
        }

        [Fact]
        public void TheSummaryTreeHoldsTheModulesInputsAndOutputs()
        {
            Project project = ProjectFactory.NewProject(ModuleType.SC26_2);
            Input input = ProjectFactory.AddInput(project, project.Modules[0], "ES1", 1, 2);
            ProjectFactory.Connect(project, input, project.SafetyOutputs[1]);

            IList<ITreeNodeVM> groups = new TreeViewSummaryVM(project).RootNodes;
            // Group labels are key texts, so their keys are compared rather than translated text.
            Assert.Equal(new[] { "TREE_MODULE_SUMMARY", "TREE_SAFETY_INPUTS", "TREE_SAFETY_OUTPUTS" }, groups.Select(g => ((KeyTextVM)g.Label).TextKey.ToString()));
            Assert.Equal(new[] { "M0" }, groups[0].Children.Select(m => m.Label.Translate(null)));
            Assert.Equal(new[] { "M0:SO1", "M0:SO2" }, groups[2].Children.Select(o => o.Label.Translate(null)));
            // The input's row keyed LABEL_SAFETY_OUTPUTS_CONTROLLED lists the outputs it is
            // connected to, and here that is only SO2.
            var controlled = (AffectedSafetyOutputsListVM)groups[1].Children.Single().Children
                .Single(r => ((KeyTextVM)r.Label).TextKey == TextKey.LABEL_SAFETY_OUTPUTS_CONTROLLED).Value;
            Assert.Equal("M0:SO2", controlled.Text.Translate(null));
        }

        [Fact]
        public void AnOutputsOffCausesNameEachInputReachingItOnce()
        {
            Project project = ProjectFactory.NewProject(ModuleType.SC26_2);
            Input first = ProjectFactory.AddInput(project, project.Modules[0], "ES1", 1, 2);
            Input second = ProjectFactory.AddInput(project, project.Modules[0], "ES2", 3, 4);
            Block or = AddBlock(project, ElementType.OR);
            ProjectFactory.Connect(project, first, or);
            ProjectFactory.Connect(project, second, or);
            ProjectFactory.Connect(project, or, project.SafetyOutputs[0]);
            // ES1 reaches SO1 twice, directly and through the OR, yet the off-cause list names it
            // only once.
            ProjectFactory.Connect(project, first, project.SafetyOutputs[0]);

            IList<OffCauseItemVM> outputs = new OffCauseVM(project).SafetyOutputs;
            Assert.Equal(OffCauseType.SAFETY_OUTPUT_OFF, outputs[0].Cause);
            Assert.Equal(new[] { "M0:ES1", "M0:ES2" }, outputs[0].Inputs.Select(i => i.Name.Translate(null)));
            Assert.All(outputs[0].Inputs, i => Assert.Equal(OffCauseType.INPUT_STOP, i.Cause));
            // Nothing is connected to SO2, so it is reported as not configured and has no inputs.
            Assert.Equal(OffCauseType.SAFETY_OUTPUT_OUTPUT_NOT_CONFIGURED, outputs[1].Cause);
            Assert.Empty(outputs[1].Inputs);
        }

        [Fact]
        public void ThePrintSelectionGivesThePagesOfThePartsChosen()
        {
            var root = new RootVM(new TestSettings(), new TestDialogs());
            try
            {
                var selection = new PrintSelectionVM(root);
                // Only the first three parts stay selected.
                foreach (PrintPartVM part in selection.Parts.Skip(3))
                {
                    part.IsSelected = false;
                }
                // In order, the pages hold the equipment and functional view models, then the one
                // wiring page of the one module.
                Assert.Equal(new object[] { root.Equipment, root.Functional, root.WiringDiagram.Pages[0] }, selection.CreateDocument().Select(p => p.Content));

                foreach (PrintPartVM part in selection.Parts)
                {
                    // Only the last part, the configuration summary, stays selected.
                    part.IsSelected = part == selection.Parts.Last();
                }
                var summary = (ConfigurationSummaryVM)selection.CreateDocument().Single().Content;
                // The printed summary has every root node expanded.
                Assert.All(summary.Tree.RootNodes, n => Assert.True(n.IsExpanded));
            }
            finally
            {
                root.Dispose();
            }
        }

        private static Block AddBlock(Project project, ElementType type)
        {
            // The block's name property uses the type name for both of its strings. It owns one
            // input node and one output node, and it is added to the project's function blocks.
            var block = new Block(CategoryType.FunctionBlock, type, new Owner(new TextString(PropertyType.Name, type.ToString(), type.ToString()), new InputNode(), new OutputNode()));
            project.FunctionBlocks.Add(block);
            return block;
        }

        /// <summary>
        /// Element cells report their element type and plain cells their cell type, each followed
        /// by row and column.
        /// </summary>
        private static IEnumerable<string> Cells(LLGridVM rung)
        {
            return rung.Cells.Select(c => c is LLElementVM
                ? ((LLElementVM)c).Type + " " + ((LLElementVM)c).Row + "," + ((LLElementVM)c).Column
                : ((LLCellVM)c).CellType + " " + ((LLCellVM)c).Row + "," + ((LLCellVM)c).Column);
        }
    }
}
