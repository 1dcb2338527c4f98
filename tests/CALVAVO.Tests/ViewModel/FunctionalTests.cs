/*
 * Drives the functional tab of a RootVM: pages are added and deleted through root.Functional,
 * blocks come from the AddFunctionalElement menu, whose commands open an edit dialog that adds the
 * block only when saved, and connections are made by a node's ConnectCommand or by
 * Project.Connect. Each test compares the model (pages, blocks, connections, locations) with the
 * page view models, which rebuild their visible items and connection lines after each change. One
 * test calls Project.Connect with no RootVM at all to read the rule that each refused connection
 * returns, and two tests write the project to an .xsc in memory and read it back. SaveNew runs a
 * menu command and saves the one edit dialog it opens.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using CALVAVO.Device;
using CALVAVO.Language;
using CALVAVO.Model;
using CALVAVO.Model.Element;
using CALVAVO.Model.Functional;
using CALVAVO.Model.Property;
using CALVAVO.Model.Services;
using CALVAVO.Tests.Model;
using CALVAVO.ViewModel;
using CALVAVO.ViewModel.Command;
using CALVAVO.ViewModel.Dialogs;
using CALVAVO.ViewModel.Dialogs.EditProperties;
using CALVAVO.ViewModel.Functional;
using CALVAVO.ViewModel.Functional.Block;
using Xunit;
using Point = CALVAVO.Common.Geometry.Point;

namespace CALVAVO.Tests.ViewModel
{
    /// <summary>
    /// The functional tab through RootVM.Functional: its pages, the blocks added to them, the
    /// connections dragged between nodes, moves, and what the project's changes do to the pages.
    /// </summary>
    [Collection("RootVM")]
    public class FunctionalTests
    {
        /// <summary>
        /// Labels and titles are translated to English so that the text compared does not depend on
        /// the culture the tests run under.
        /// </summary>
        private static readonly CultureInfo English = Translations.EnglishCulture;

        [Fact]
        public void PageMenuAddsAPageAndTheBlockMenuPlacesBlocksOnIt()
        {
            var root = new RootVM(new TestSettings(), new TestDialogs());
            try
            {
                Project project = root.Model;
                FunctionalVM functional = root.Functional;

                // The new project has page 1; adding a page numbers it 2 and makes it the current
                // page.
                functional.AddPageCommand.Execute(null);
                Assert.Equal(new[] { 1, 2 }, project.FunctionalPages.Select(p => p.Number));
                FunctionalPageVM page = functional.CurrentPage;
                Assert.Same(project.FunctionalPages[1], page.Page);
                Assert.Equal("Page 2", page.Title.Translate(English));

                // The OR command is picked from the menu by its English label.
                StandardCommand addOr = functional.AddFunctionalElement.AddCommands.Single(c => c.Label.Translate(English) == "OR");
                // The block is added when its edit dialog saves; a cancelled dialog adds nothing.
                addOr.Execute(null);
                // Cancelling closes the dialog without adding anything, which the next two asserts
                // check.
                root.DialogStack.Single().CancelCloseCommand.Execute(null);
                Assert.Empty(project.FunctionBlocks);
                Assert.Empty(root.DialogStack);
                SaveNew(root, addOr);
                SaveNew(root, addOr);

                // Blocks are named by their type with a count, in the order they are saved.
                Assert.Equal(new[] { "OR1", "OR2" }, project.FunctionBlocks.Select(b => b.Properties.Name.Value));
                // From the top of the first block column down, each block taking two rows.
                Assert.Equal(new PageLocation(page.Page, 0, 1), project.FunctionBlocks[0].Properties.MasterLocation.Value);
                Assert.Equal(new PageLocation(page.Page, 2, 1), project.FunctionBlocks[1].Properties.MasterLocation.Value);
                // Only the current page shows the new blocks; page 1 shows none.
                Assert.Equal(project.FunctionBlocks, page.FunctionalLocationsVisible.Cast<FunctionBlockVM>().Select(b => b.FunctionBlock));
                Assert.Empty(functional.Pages[0].FunctionalLocationsVisible.OfType<FunctionBlockVM>());
            }
            finally
            {
                root.Dispose();
            }
        }

        [Fact]
        public void APageIsDeletedOnlyWhenEmptyAndNotTheLast()
        {
            var root = new RootVM(new TestSettings(), new TestDialogs());
            try
            {
                Project project = root.Model;
                FunctionalVM functional = root.Functional;
                // With one page the delete command is disabled.
                Assert.False(functional.DeletePageCommand.CanExecute(null));

                functional.AddPageCommand.Execute(null);
                functional.AddPageCommand.Execute(null);
                // Two adds give pages 1 to 3 with page 3 current, and PreviousPageCommand goes
                // back to page 2.
                functional.PreviousPageCommand.Execute(null);
                Page second = project.FunctionalPages[1];
                Assert.Same(second, functional.CurrentPage.Page);
                SaveNew(root, functional.AddFunctionalElement.AddCommands.First());
                // A page holding a block can't be deleted: the command is disabled and the model's
                // delete returns false.
                Assert.False(functional.DeletePageCommand.CanExecute(null));
                Assert.False(project.DeleteFunctionalPage(second));

                project.DeleteFunctionalBlock(project.FunctionBlocks.Single());
                functional.DeletePageCommand.Execute(null);
                // Pages keep their numbers after a delete, so 1 and 3 remain.
                Assert.Equal(new[] { 1, 3 }, project.FunctionalPages.Select(p => p.Number));
                Assert.Equal(project.FunctionalPages, functional.Pages.Select(p => p.Page));
                // The page before the deleted one is shown.
                Assert.Same(project.FunctionalPages[0], functional.CurrentPage.Page);
            }
            finally
            {
                root.Dispose();
            }
        }

        [Fact]
        public void DraggingFromAnOutputNodeToAnInputPointConnectsThemUnlessTheRulesRefuse()
        {
            var root = new RootVM(new TestSettings(), new TestDialogs());
            try
            {
                Project project = root.Model;
                Input es1 = ProjectFactory.AddInput(project, project.Modules[0], "ES1", 1, 2);
                Input es2 = ProjectFactory.AddInput(project, project.Modules[0], "ES2", 3, 4);
                // ES2 is placed at row 5, column 0 of the first page.
                es2.Properties.MasterLocation.Value = new PageLocation(project.FunctionalPages[0], 5, 0);
                FunctionalPageVM page = root.Functional.Pages[0];
                InputVM es1VM = page.FunctionalLocationsVisible.OfType<InputVM>().Single(i => i.Element == es1);
                SafetyOutputVM so1VM = page.FunctionalLocationsVisible.OfType<SafetyOutputVM>().First();

                // Before any connection, SO1 shows a single input point, and that point is free.
                InputPointVM free = Assert.Single(so1VM.InputPoints);
                Assert.True(free.IsFree);
                // ConnectCommand on the input's output point takes the target input point as its
                // parameter.
                es1VM.OutputPoints.Single().ConnectCommand.Execute(free);

                Connection connection = Assert.Single(project.FunctionalConnections);
                // The connection runs from the input's primary output node to SO1's primary input
                // node.
                Assert.Same(es1.Properties.OutputNodePrimary, connection.Output);
                Assert.Same(project.SafetyOutputs[0].Properties.InputNodePrimary, connection.Input);
                ConnectionVM line = Assert.Single(page.Connections);
                Assert.Same(connection, line.Connection);
                // From column 1 to column 5: out through the area right of the input, in through
                // the area left of the output.
                Assert.Equal(new[] { 2, 5 }, line.RouteInfos.Select(r => r.Entry.AreaTo));
                // The output now shows the signal's point and a free one below it.
                so1VM = page.FunctionalLocationsVisible.OfType<SafetyOutputVM>().First();
                // The page is read again for SO1's view model; a null Source marks the free point.
                Assert.Equal(new[] { connection.Output, null }, so1VM.InputPoints.Select(p => p.Source));

                // A NOT block takes one signal: a second one is refused with the rule's text.
                SaveNew(root, root.Functional.AddFunctionalElement.AddCommands.Single(c => c.Label.Translate(English) == "NOT"));
                FunctionBlockVM not = page.FunctionalLocationsVisible.OfType<FunctionBlockVM>().Single();
                InputVM es2VM = page.FunctionalLocationsVisible.OfType<InputVM>().Single(i => i.Element == es2);
                es1VM.OutputPoints.Single().ConnectCommand.Execute(not.InputPoints.Single());
                // ES1 takes the NOT block's one input point; ES2's attempt on the same point is
                // refused.
                es2VM.OutputPoints.Single().ConnectCommand.Execute(not.InputPoints.Single());

                // The two connections are ES1 to SO1 and ES1 to the NOT block.
                Assert.Equal(2, project.FunctionalConnections.Count);
                // Saving the NOT block told of its inverted logic first.
                Assert.IsType<AlertInvertedLogicVM>(root.DialogStack.OfType<AlertVM>().First());
                AlertVM alert = root.DialogStack.OfType<AlertVM>().Last();
                // The last alert on the stack holds the refused connection's English text.
                Assert.Equal("Connection error: Node full input", alert.MessageText.Translate(English));
            }
            finally
            {
                root.Dispose();
            }
        }

        [Fact]
        public void ConnectionRulesRefuseTheSameBlockAHiddenNodeTheSameSignalTwiceAndALoop()
        {
            // The rules are read from Project.Connect alone, with no view models built.
            Project project = ProjectFactory.NewProject(ModuleType.SC26_2);
            BlockElementDescriptor or = project.QueryAddableFunctionalElements().Select(r => r.Value).Single(d => d.ElementType == ElementType.OR);
            Block first = project.AddNewFunctionalBlock(or, project.CreateDefaultBlockProperties(or));
            Block second = project.AddNewFunctionalBlock(or, project.CreateDefaultBlockProperties(or));
            Block third = project.AddNewFunctionalBlock(or, project.CreateDefaultBlockProperties(or));
            // Hiding the third block's primary input node makes it refuse any connection.
            third.Properties.InputNodePrimary.Visibility = NodeVisibility.Hidden;

            Assert.Equal(ConnectionErrorType.SAME_BLOCK, project.Connect(first.Properties.OutputNodePrimary, first.Properties.InputNodePrimary));
            Assert.Equal(ConnectionErrorType.NODE_COLLAPSED_INPUT, project.Connect(first.Properties.OutputNodePrimary, third.Properties.InputNodePrimary));
            Assert.Equal(ConnectionErrorType.OK, project.Connect(first.Properties.OutputNodePrimary, second.Properties.InputNodePrimary));
            // The order matters: the OK connection must exist before connecting it again gives
            // SHORT_CIRCUIT, and before connecting back from second to first closes a loop.
            Assert.Equal(ConnectionErrorType.SHORT_CIRCUIT, project.Connect(first.Properties.OutputNodePrimary, second.Properties.InputNodePrimary));
            Assert.Equal(ConnectionErrorType.INFINITE_LOOP, project.Connect(second.Properties.OutputNodePrimary, first.Properties.InputNodePrimary));
            // Refused connections add nothing, so only the one that was OK remains.
            Assert.Single(project.FunctionalConnections);
        }

        [Fact]
        public void DraggingAnElementMovesItToTheNearestFreeCell()
        {
            var root = new RootVM(new TestSettings(), new TestDialogs());
            try
            {
                Project project = root.Model;
                Input input = ProjectFactory.AddInput(project, project.Modules[0], "ES1", 1, 2);
                ProjectFactory.Connect(project, input, project.SafetyOutputs[0]);
                FunctionalPageVM page = root.Functional.Pages[0];
                InputVM inputVM = page.FunctionalLocationsVisible.OfType<InputVM>().Single();
                // The line's LayoutKey is kept so that the move can be shown to lay the line out
                // again.
                int layoutKey = page.Connections.Single().LayoutKey;

                // Row 4, column 1, dragged a column right and two rows down.
                inputVM.MoveCommand.Execute(new Point(210, 75));
                Assert.Equal(new PageLocation(project.FunctionalPages[0], 6, 2), input.Properties.MasterLocation.Value);
                // The move keeps the same InputVM and sets its X and Y to 480 and 246.
                Assert.Same(inputVM, page.FunctionalLocationsVisible.OfType<InputVM>().Single());
                Assert.Equal(new[] { 480.0, 246.0 }, new[] { inputVM.X, inputVM.Y });
                ConnectionVM line = page.Connections.Single();
                // A new LayoutKey means the line was laid out again; it now leaves through area 3
                // instead of area 2.
                Assert.NotEqual(layoutKey, line.LayoutKey);
                Assert.Equal(new[] { 3, 5 }, line.RouteInfos.Select(r => r.Entry.AreaTo));

                // Onto the first safety output's cell: refused, nothing moves.
                inputVM.MoveCommand.Execute(new Point(600, -246));
                // The refused move leaves the location as it was after the first drag.
                Assert.Equal(new PageLocation(project.FunctionalPages[0], 6, 2), input.Properties.MasterLocation.Value);
            }
            finally
            {
                root.Dispose();
            }
        }

        [Fact]
        public void DeletingABlockTakesItsConnectionsAlong()
        {
            var root = new RootVM(new TestSettings(), new TestDialogs());
            try
            {
                Project project = root.Model;
                Input input = ProjectFactory.AddInput(project, project.Modules[0], "ES1", 1, 2);
                // Add returns the edit dialog directly, and saving it adds the block.
                root.Functional.AddFunctionalElement.Add(project.QueryAddableFunctionalElements().First().Value).SaveCommand.Execute(null);
                Block or = project.FunctionBlocks.Single();
                project.Connect(input.Properties.OutputNodePrimary, or.Properties.InputNodePrimary);
                project.Connect(or.Properties.OutputNodePrimary, project.SafetyOutputs[0].Properties.InputNodePrimary);
                ProjectFactory.Connect(project, input, project.SafetyOutputs[1]);
                FunctionalPageVM page = root.Functional.Pages[0];
                // Input to block, block to SO1 and input to SO2 give three lines on the page.
                Assert.Equal(3, page.Connections.Count);

                project.DeleteFunctionalBlock(or);

                Connection left = Assert.Single(project.FunctionalConnections);
                Assert.Same(project.SafetyOutputs[1].Properties.InputNodePrimary, left.Input);
                // Both ends are updated: the input's output node keeps only SO2 as its
                // destination, and SO1's input node has no source left.
                Assert.Equal(new[] { left.Input }, input.Properties.OutputNodePrimary.Destinations);
                Assert.Empty(project.SafetyOutputs[0].Properties.InputNodePrimary.Sources);
                Assert.Empty(page.FunctionalLocationsVisible.OfType<FunctionBlockVM>());
                // The page drops the block and its two lines, keeping the line for the connection
                // that remains.
                Assert.Same(left, page.Connections.Single().Connection);
            }
            finally
            {
                root.Dispose();
            }
        }

        [Fact]
        public void ASignalFromAnotherPageStartsAtALinkedItemInTheFirstColumn()
        {
            var root = new RootVM(new TestSettings(), new TestDialogs());
            try
            {
                Project project = root.Model;
                Input input = ProjectFactory.AddInput(project, project.Modules[0], "ES1", 1, 2);
                // The input is placed at row 0, column 0 of page 1.
                input.Properties.MasterLocation.Value = new PageLocation(project.FunctionalPages[0], 0, 0);
                root.Functional.AddPageCommand.Execute(null);
                // The new page is current, so the block saved here lands on page 2 and the
                // connection crosses pages.
                root.Functional.AddFunctionalElement.Add(project.QueryAddableFunctionalElements().First().Value).SaveCommand.Execute(null);
                Block or = project.FunctionBlocks.Single();
                project.Connect(input.Properties.OutputNodePrimary, or.Properties.InputNodePrimary);

                FunctionalPageVM second = root.Functional.Pages[1];
                // Page 2 shows the input as a LinkedItemVM, its last visible item, with P1 as the
                // page it comes from.
                var linked = Assert.IsType<LinkedItemVM>(second.FunctionalLocationsVisible.Last());
                Assert.Same(input, linked.Element);
                Assert.Equal("P1", linked.PageText.Translate(English));
                // A linked item has no MoveCommand, so it can't be dragged.
                Assert.Null(linked.MoveCommand);
                // The line on page 2 passes through route area 1 only.
                Assert.Equal(new[] { 1 }, second.Connections.Single().RouteInfos.Select(r => r.Entry.AreaTo));
                // The first page shows the input itself, and no line: the line is on the page it ends at.
                Assert.IsType<InputVM>(root.Functional.Pages[0].FunctionalLocationsVisible.Single(i => i.Element == input));
                Assert.Empty(root.Functional.Pages[0].Connections);
            }
            finally
            {
                root.Dispose();
            }
        }

        [Fact]
        public void ALineRunsFromTheOutputNodeThroughTheRouteAreasToItsInputPoint()
        {
            var root = new RootVM(new TestSettings(), new TestDialogs());
            try
            {
                Project project = root.Model;
                Input input = ProjectFactory.AddInput(project, project.Modules[0], "ES1", 1, 2);
                ProjectFactory.Connect(project, input, project.SafetyOutputs[0]);
                ConnectionVM line = root.Functional.Pages[0].Connections.Single();

                // The input (row 4, column 1) ends at x 400 with its node at mid-height, y 180; the
                // output (rows 0-1, column 5) starts at x 1080 with two points, the first at
                // y 6 + 68/3. The line takes the middle channel of area 2 up to the page's top row
                // border, runs along it to area 5's channel, and down to the point.
                double endY = 6 + 68.0 / 3;
                // Points as x,y pairs: 4 past the input's edge, into area 2's channel at x 440, up
                // to y 0, across to x 1040, down to the point's height, and into the point at x
                // 1076, 4 short of the output's edge.
                var expected = new[] { 404, 180, 440, 180, 440, 0, 1040, 0, 1040, endY, 1076, endY };
                // Both sides are rounded to three places, since endY is a fraction.
                Assert.Equal(expected.Select(v => System.Math.Round(v, 3)), line.Path.SelectMany(p => new[] { p.X, p.Y }).Select(v => System.Math.Round(v, 3)));
            }
            finally
            {
                root.Dispose();
            }
        }

        [Fact]
        public void AProjectDesignedOnTheFunctionalPagesReadsBackTheSameFromXsc()
        {
            var root = new RootVM(new TestSettings(), new TestDialogs());
            try
            {
                Project project = root.Model;
                Input input = ProjectFactory.AddInput(project, project.Modules[0], "ES1", 1, 2);
                root.Functional.AddPageCommand.Execute(null);
                // Page 2 is current after the add, so the block is saved onto it.
                root.Functional.AddFunctionalElement.Add(project.QueryAddableFunctionalElements().First().Value).SaveCommand.Execute(null);
                Block or = project.FunctionBlocks.Single();
                project.Connect(input.Properties.OutputNodePrimary, or.Properties.InputNodePrimary);
                project.Connect(or.Properties.OutputNodePrimary, project.SafetyOutputs[0].Properties.InputNodePrimary);

                var stream = new MemoryStream();
                new XmlProject(project).CopyToStream(stream);
                stream.Position = 0;
                Project read = new XmlProject(stream).ToProject();

                Assert.Equal(new[] { 1, 2 }, read.FunctionalPages.Select(p => p.Number));
                Block back = Assert.Single(read.FunctionBlocks);
                // The block read back matches the one designed in its property values, including
                // its place on page 2.
                Assert.True(or.Properties.DoesValueMatch(back.Properties));
                // The primary input node read back allows MAXIMUM_INPUT_NODE_CONNECTIONS
                // connections.
                Assert.Equal(Constants.MAXIMUM_INPUT_NODE_CONNECTIONS, back.Properties.InputNodePrimary.MaximumConnections);
                Assert.Equal(2, back.Properties.MasterLocation.Value.Page.Number);
                // Connections are matched by the Parent of their nodes' owners: input to block,
                // then block to SO1.
                Assert.Equal(new[] { back }, read.FunctionalConnections.Where(c => c.Output.Owner.Parent == read.Inputs[0]).Select(c => c.Input.Owner.Parent));
                Assert.Equal(new[] { read.SafetyOutputs[0] }, read.FunctionalConnections.Where(c => c.Output.Owner.Parent == back).Select(c => c.Input.Owner.Parent));
            }
            finally
            {
                root.Dispose();
            }
        }

        [Fact]
        public void ANewBypassBlockShowsItsBypassTimeWhichTheXscKeeps()
        {
            var root = new RootVM(new TestSettings(), new TestDialogs());
            try
            {
                // The only block descriptor with a bypass input node; Add returns its edit dialog
                // directly.
                EditPropertiesVM dialog = root.Functional.AddFunctionalElement.Add(BlockElementDescriptor.All.Single(d => d.InputNodes.Contains(PropertyType.InputNodeBypass)));
                dialog.AdvancedCommand.Execute(null);
                // The bypass time is only in the advanced items; its editor takes milliseconds, so
                // 30000 is 30 seconds.
                dialog.EditArea.Items.OfType<EditPropertyTimeVM>().Single(e => e.Label.Translate(English) == "Bypass time limit").Milliseconds = 30000;
                dialog.SaveCommand.Execute(null);

                var stream = new MemoryStream();
                new XmlProject(root.Model).CopyToStream(stream);
                stream.Position = 0;
                // The time read back from the .xsc is the 30 seconds set in the dialog.
                Assert.Equal(30, new XmlProject(stream).ToProject().FunctionBlocks.Single().Properties.BypassTimeLimit.Value.TotalSeconds);
            }
            finally
            {
                root.Dispose();
            }
        }

        /// <summary>Runs a block menu command and saves the edit dialog it opens.</summary>
        private static void SaveNew(RootVM root, StandardCommand add)
        {
            add.Execute(null);
            // OfType lets other dialogs, such as alerts, be on the stack as well, as long as there
            // is exactly one edit dialog.
            root.DialogStack.OfType<EditPropertiesVM>().Single().SaveCommand.Execute(null);
        }
    }
}
