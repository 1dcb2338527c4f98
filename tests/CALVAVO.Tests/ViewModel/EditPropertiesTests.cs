/*
 * Drives the properties dialog through RootVM. Open sends an EditObjectMessage on the default
 * messenger and takes the newest EditPropertiesVM off the DialogStack, and the tests then change
 * its editors and run its commands. Each test builds its own RootVM and disposes it in finally, so
 * the default messenger is free for the next test in the RootVM collection. Elements come from
 * AddStop or AddIsd, or are built by hand where a test needs a particular arrangement of nodes and
 * connections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CALVAVO.Language;
using CALVAVO.Model;
using CALVAVO.Model.Element;
using CALVAVO.Model.FunctionBlock;
using CALVAVO.Model.Functional;
using CALVAVO.Model.Property;
using CALVAVO.Tests.Model;
using CALVAVO.ViewModel;
using CALVAVO.ViewModel.Dialogs;
using CALVAVO.ViewModel.Dialogs.EditProperties;
using CALVAVO.ViewModel.Messages;
using GalaSoft.MvvmLight.Messaging;
using Xunit;

namespace CALVAVO.Tests.ViewModel
{
    /// <summary>
    /// The properties dialog, opened by RootVM on an EditObjectMessage: it edits a copy, which
    /// Save gives to the model; Cancel, Delete, Split and Join; the rules that keep Save from
    /// going through.
    /// </summary>
    [Collection("RootVM")]
    public class EditPropertiesTests
    {
        [Fact]
        public void AnInputEditedAndSavedChangesTheModelAndCancelLeavesIt()
        {
            var root = new RootVM(new TestSettings(), new TestDialogs());
            var renames = new List<NameChangeMessage>();
            // The list itself is the recipient, so it can be unregistered in finally and no later
            // test feeds it.
            Messenger.Default.Register<NameChangeMessage>(renames, renames.Add);
            try
            {
                Project project = root.Model;
                Input input = AddStop(project, "ES1");
                ProjectFactory.Connect(project, input, project.SafetyOutputs[0]);

                EditPropertiesVM dialog = Open(root, input);
                ((EditPropertyNameVM)dialog.NameEditor).Value = "GATE";
                // Cancel throws away the edited copy: the dialog leaves the stack and the model
                // keeps ES1.
                dialog.CancelCommand.Execute(null);
                Assert.Empty(root.DialogStack);
                Assert.Equal("ES1", input.Properties.Name.Value);

                dialog = Open(root, input);
                ((EditPropertyNameVM)dialog.NameEditor).Value = "GATE";
                EditPropertyCircuitVM circuit = dialog.BasicProperties.Items.OfType<EditPropertyCircuitVM>().Single();
                circuit.SelectedValue = CircuitType.OneC;
                // After the switch to OneC, the circuit editor offers a single terminal selector.
                Assert.Single(circuit.Terminals);
                dialog.SaveCommand.Execute(null);

                Assert.Empty(root.DialogStack);
                Assert.Equal("M0:GATE", input.FullName);
                Assert.Equal(CircuitType.OneC, input.Properties.Circuit.Value);
                // Of the stop's two terminals, only the first, number 1, stays.
                Assert.Equal(new[] { 1 }, input.TerminalUser.Terminals.Select(t => t.Number));
                // The input keeps its connection, and the others learn its new name.
                Assert.Same(input.Properties.OutputNodePrimary, project.FunctionalConnections.Single().Output);
                // Exactly one rename message was sent, from the old full name to the new one.
                Assert.Equal("M0:ES1 M0:GATE", string.Join(" ", renames.Select(r => r.OldName + " " + r.NewName)));

                // The project and its network settings open the same dialog on their properties.
                Messenger.Default.Send(new EditObjectMessage(project.EthernetProperties));
                // The Ethernet properties open the dialog with the Ethernet element type.
                Assert.Equal(ElementType.Ethernet, root.DialogStack.OfType<EditPropertiesVM>().Single().ElementType);
                // So does a virtual status output.
                new AddVSOVM(project, project.SafetyOutputs[0]).AddCommand.Execute(null);
                dialog = Open(root, project.VirtualStatusOutputs[0]);
                Assert.Same(project.VirtualStatusOutputs[0], dialog.ExistingElement);
                // Its number chosen in the list reads back as chosen, read after read.
                EditPropertyVirtualOutputVM number = dialog.BasicProperties.Items.Concat(dialog.AdvancedProperties.Items).OfType<EditPropertyVirtualOutputVM>().Single();
                number.SelectedOutput = 2;
                // The number is read twice to show that reading it does not change it.
                Assert.Equal(new[] { 2, 2 }, new[] { number.SelectedOutput, number.SelectedOutput });
            }
            finally
            {
                Messenger.Default.Unregister(renames);
                root.Dispose();
            }
        }

        [Fact]
        public void ANameInUseIsRefusedWithItsProblemText()
        {
            var root = new RootVM(new TestSettings(), new TestDialogs());
            try
            {
                AddStop(root.Model, "ES1");
                EditPropertiesVM dialog = Open(root, AddStop(root.Model, "ES2"));

                ((EditPropertyNameVM)dialog.NameEditor).Value = "ES1";

                // A duplicate name disables Save and leaves exactly one validation issue.
                Assert.False(dialog.SaveCommand.CanExecute(null));
                Assert.Equal("The name M0:ES1 is already in use.", dialog.ValidationIssues.Single().Message.Translate(Translations.EnglishCulture));
            }
            finally
            {
                root.Dispose();
            }
        }

        [Fact]
        public void ASafetyOutputSplitsIntoAPairAndJoinsAgain()
        {
            var root = new RootVM(new TestSettings(), new TestDialogs());
            try
            {
                Project project = root.Model;
                SafetyOutput first = project.SafetyOutputs[0];
                EditPropertiesVM dialog = Open(root, first);
                // SO1 as created here can be neither deleted nor joined.
                Assert.False(dialog.DeleteCommand.CanExecute(null));
                Assert.False(dialog.JoinCommand.CanExecute(null));
                // Split turns SO1, a TwoC output, into two OneC outputs. The new one, SO3, is
                // placed right after SO1, while SO2 stays TwoC and cannot be joined.
                dialog.SplitCommand.Execute(null);

                Assert.Equal(new[] { "SO1", "SO3", "SO2" }, project.SafetyOutputs.Select(o => o.Properties.Name.Value));
                Assert.Equal(new[] { CircuitType.OneC, CircuitType.OneC, CircuitType.TwoC }, project.SafetyOutputs.Select(o => o.Properties.Circuit.Value).ToArray());
                Assert.False(project.IsSafetyOutputJoinable(project.SafetyOutputs[2]));

                // Clearing the stack drops the first dialog, whether or not Split closed it, so
                // Open finds only the new one.
                root.DialogStack.Clear();
                dialog = Open(root, project.SafetyOutputs[1]);
                Assert.False(dialog.SplitCommand.CanExecute(null));
                // Joining SO3 removes it and gives SO1 its TwoC circuit back.
                dialog.JoinCommand.Execute(null);

                Assert.Equal(new[] { "SO1", "SO2" }, project.SafetyOutputs.Select(o => o.Properties.Name.Value));
                Assert.Equal(CircuitType.TwoC, first.Properties.Circuit.Value);
            }
            finally
            {
                root.Dispose();
            }
        }

        [Fact]
        public void DeleteRemovesTheElementAndItsConnections()
        {
            var root = new RootVM(new TestSettings(), new TestDialogs());
            try
            {
                Project project = root.Model;
                Input input = AddStop(project, "ES1");
                ProjectFactory.Connect(project, input, project.SafetyOutputs[0]);
                ProjectFactory.Connect(project, input, project.SafetyOutputs[1]);

                // Delete closes the dialog, removes the input and both of its connections, and
                // leaves SO1's input node without sources.
                Open(root, input).DeleteCommand.Execute(null);

                Assert.Empty(root.DialogStack);
                Assert.Empty(project.Inputs);
                Assert.Empty(project.FunctionalConnections);
                Assert.Empty(project.SafetyOutputs[0].Properties.InputNodePrimary.Sources);
            }
            finally
            {
                root.Dispose();
            }
        }

        [Fact]
        public void SaveWaitsUntilTerminalsAndTimesFollowTheirRules()
        {
            var root = new RootVM(new TestSettings(), new TestDialogs());
            try
            {
                Project project = root.Model;
                AddStop(project, "ES1");
                Input input = AddStop(project, "ES2");
                EditPropertiesVM dialog = Open(root, input);

                // A terminal another input takes.
                EditPropertyCircuitVM circuit = dialog.BasicProperties.Items.OfType<EditPropertyCircuitVM>().Single();
                // Terminal index 0, T1, already belongs to ES1, so Save is refused.
                circuit.Terminals.First().Selected = project.Modules[0].Terminals[0];
                Assert.False(dialog.SaveCommand.CanExecute(null));
                Assert.Equal("Terminal T1 is used by another element.", dialog.ValidationIssues.Single().Message.Translate(Translations.EnglishCulture));
                // Index 5 is T6, which is free, so Save is allowed again.
                circuit.Terminals.First().Selected = project.Modules[0].Terminals[5];
                Assert.True(dialog.SaveCommand.CanExecute(null));

                // A time outside its limits.
                dialog.AdvancedCommand.Execute(null);
                EditPropertyTimeVM debounce = dialog.EditArea.Items.OfType<EditPropertyTimeVM>().First();
                // 2000 ms is refused, while 20 ms below is accepted and saved.
                debounce.Milliseconds = 2000;
                Assert.False(dialog.SaveCommand.CanExecute(null));
                debounce.Milliseconds = 20;
                dialog.SaveCommand.Execute(null);

                Assert.Equal(TimeSpan.FromMilliseconds(20), input.Properties.DebounceTimeClosedOpen.Value);
                // ES2 took terminals 3 and 4. Moving its first selector to T6 gives 6 and 4 after
                // Save.
                Assert.Equal(new[] { 6, 4 }, input.TerminalUser.Terminals.Select(t => t.Number));
            }
            finally
            {
                root.Dispose();
            }
        }

        [Fact]
        public void AnAvmNodeHiddenHidesTheMonitoringLimitsOfItsSignals()
        {
            var root = new RootVM(new TestSettings(), new TestDialogs());
            try
            {
                Project project = root.Model;
                SafetyOutput output = project.SafetyOutputs[0];
                var avm = new InputNodeAVM();
                output.Properties.Add(avm);
                // The AVM node on the output is fed by the stop AVM1, which gives the dialog a
                // monitoring-limit editor for it.
                project.FunctionalConnections.Add(new Connection(AddStop(project, "AVM1").Properties.OutputNodePrimary, avm));

                EditPropertiesVM dialog = Open(root, output);
                Func<IEnumerable<ViewModelBase>> shown = () => dialog.BasicProperties.Items.Concat(dialog.AdvancedProperties.Items);
                Assert.Single(shown().OfType<EditPropertyTimeAVMMonitoringLimitVM>());
                // Hiding the AVM node also removes its monitoring-limit editor from both lists.
                shown().OfType<EditPropertyNodeVisibilityVM>().Single(n => n.ManagedNode is InputNodeAVM).IsVisible = false;
                Assert.Empty(shown().OfType<EditPropertyTimeAVMMonitoringLimitVM>());
            }
            finally
            {
                root.Dispose();
            }
        }

        [Fact]
        public void AnIsdInputMovedToAnotherChainTellsOfBoth()
        {
            var root = new RootVM(new TestSettings(), new TestDialogs());
            try
            {
                Project project = root.Model;
                // ISD2 starts on chain 0.
                Input second = AddIsd(project, "ISD2", 0);
                var changed = new List<int>();
                project.IsdChanged += (s, e) => changed.Add(e.Index);

                EditPropertiesVM dialog = Open(root, second);
                dialog.EditArea.Items.OfType<EditPropertyISDChannelVM>().Single().Selected = 3;
                dialog.SaveCommand.Execute(null);
                // IsdChanged fires for the old chain 0 and then for the new chain 3.
                Assert.Equal(new[] { 0, 3 }, changed);
            }
            finally
            {
                root.Dispose();
            }
        }

        [Fact]
        public void ASingleChannelStopFeedingAnSqsInputIsNotSaved()
        {
            var root = new RootVM(new TestSettings(), new TestDialogs());
            try
            {
                Project project = root.Model;
                // The input uses the ElementType value FenretiaI_E_Stop, with the default
                // properties of an emergency stop.
                var stop = new Input(ElementType.FenretiaI_E_Stop, project.Modules[0], project.CreateDefaultElementProperties(project.Modules[0], Descriptor(ElementType.EmergencyStop)));
                project.Inputs.Add(stop);
                var sqs = new InputNodePressControlSQS();
                // The mute sensor node is hidden and left unconnected, so only the SQS node is fed
                // by the stop.
                var muteSensor = new InputNodePressControlMuteSensor { Visibility = NodeVisibility.Hidden };
                var block = new PressControlInputsWithSQS(CategoryType.FunctionBlock, ElementType.PrsCtrl, new Owner(
                    new TextString(PropertyType.Name, "PCI1"), new Location(new PageLocation(project.FunctionalPages[0], 0, 2)), sqs, muteSensor, new OutputNodePrimary()));
                project.FunctionBlocks.Add(block);
                project.FunctionalConnections.Add(new Connection(stop.Properties.OutputNodePrimary, sqs));

                EditPropertiesVM dialog = Open(root, stop);
                dialog.BasicProperties.Items.OfType<EditPropertyCircuitVM>().Single().SelectedValue = CircuitType.OneC;
                dialog.SaveCommand.Execute(null);

                // The circuit stays TwoNc, and an alert on the stack explains why the change was
                // dropped.
                Assert.Equal(CircuitType.TwoNc, stop.Properties.Circuit.Value);
                Assert.Equal("The input feeds the press control's SQS input, which needs two channels; the single-channel circuit was not saved.",
                    root.DialogStack.OfType<AlertVM>().Single().MessageText.Translate(Translations.EnglishCulture));
            }
            finally
            {
                root.Dispose();
            }
        }

        private static EditPropertiesVM Open(RootVM root, CALVAVO.Model.Element.Base element)
        {
            Messenger.Default.Send(new EditObjectMessage(element));
            // Dialogs are pushed at the end of the stack, so Last is the one just opened.
            return root.DialogStack.OfType<EditPropertiesVM>().Last();
        }

        private static PhysicalElementDescriptor Descriptor(ElementType type)
        {
            // Single throws unless exactly one descriptor has this type.
            return PhysicalElementDescriptor.All.Single(d => d.ElementType == type);
        }

        /// <summary>An emergency stop on the controller, as the equipment tab adds one: two NC contacts on the first free terminals.</summary>
        private static Input AddStop(Project project, string name)
        {
            PhysicalElementDescriptor stop = Descriptor(ElementType.EmergencyStop);
            // The controller's default properties are created first and renamed before the element
            // is added, so the input enters the project under the given name.
            Owner properties = project.CreateDefaultElementProperties(project.Modules[0], stop);
            properties.Name.Value = name;
            return project.AddNewEquipmentElement(stop, properties);
        }

        private static Input AddIsd(Project project, string name, int chain)
        {
            // The ISD channel property holds the chain, bounded from 0 to ISD_CHAINS - 1, and the
            // input is added to the project with no connections.
            var input = new Input(ElementType.ISD, project.Modules[0], new Owner(new TextString(PropertyType.Name, name), new ModuleReference(project.Modules[0]),
                new Integer(PropertyType.ISDChannel, chain, 0, Project.ISD_CHAINS - 1), new OutputNodePrimary()));
            project.Inputs.Add(input);
            return input;
        }
    }
}
