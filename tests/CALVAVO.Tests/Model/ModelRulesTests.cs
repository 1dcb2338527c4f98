/*
 * Checks model rules on Project and its property objects alone, without a device or view model.
 * Covered are build errors, queries derived from a project's parts, the controller check in the
 * Project constructor, copying and comparing property owners, and range checks on values. Projects
 * come from ProjectFactory, so they start from the model's own defaults.
 */
using System;
using CALVAVO.Device;
using CALVAVO.Model;
using CALVAVO.Model.Element;
using CALVAVO.Model.Property;
using CALVAVO.Model.Property.Enumerations;
using Xunit;
using ModuleDescriptor = CALVAVO.Model.ModuleDescriptor;

namespace CALVAVO.Tests.Model
{
    public class ModelRulesTests
    {
        /// <summary>
        /// A new SC26_2 project starts with two build errors. Connecting ES1 to both safety outputs
        /// clears them, and a second input also named ES1 brings back exactly one.
        /// </summary>
        [Fact]
        public void BuildErrorsNameUncontrolledOutputsAndDuplicateNames()
        {
            Project project = ProjectFactory.NewProject(ModuleType.SC26_2);
            Assert.Equal(2, project.BuildErrors.Count);

            Input input = ProjectFactory.AddInput(project, project.Modules[0], "ES1", 1);
            ProjectFactory.Connect(project, input, project.SafetyOutputs[0]);
            ProjectFactory.Connect(project, input, project.SafetyOutputs[1]);
            Assert.Empty(project.BuildErrors);

            ProjectFactory.AddInput(project, project.Modules[0], "ES1", 2);
            Assert.Single(project.BuildErrors);
        }

        [Fact]
        public void ProjectQueriesFollowItsParts()
        {
            // HasISDInput and IsEthercatAdded follow the parts as soon as they are added.
            // FeatureID is read only after FeatureIDRecalculate, giving 4, 6 and 7 once Ethernet,
            // a virtual non-safety input and LVE are enabled in turn.
            Project project = ProjectFactory.NewProject(ModuleType.SC26_2e);
            Assert.False(project.HasISDInput());
            Assert.False(project.IsEthercatAdded);
            Assert.Equal(1, project.FeatureID);

            project.ISDInputsArr[0].Add(new ISDInput("Stop", IsdNodeType.EmergencyStop));
            // An SCeCAT module added at index 1 is what makes IsEthercatAdded true.
            project.Modules.Add(new Module(1, ModuleDescriptor.Lookup(ModuleType.SCeCAT).CreateDefaultProperties()));
            Assert.True(project.HasISDInput());
            Assert.True(project.IsEthercatAdded);

            project.EthernetProperties.EthernetSettings.EthernetEnabled = true;
            project.FeatureIDRecalculate();
            Assert.True(project.IsEthernetEnabled);
            Assert.Equal(4, project.FeatureID);
            project.VirtualNonSafetyInputs.Add(new VirtualNonSafetyInput(ElementType.FieldbusOutput, new Owner(new TextString(PropertyType.Name, "VI1"))));
            project.FeatureIDRecalculate();
            Assert.Equal(6, project.FeatureID);
            project.EthernetProperties.EthernetSettings.LveEnabled = true;
            project.FeatureIDRecalculate();
            Assert.Equal(7, project.FeatureID);
        }

        /// <summary>
        /// Both a controller of another family and an expansion module offered as the controller
        /// make the constructor throw ArgumentException.
        /// </summary>
        [Fact]
        public void SlotZeroTakesOnlyAControllerOfTheProjectsFamily()
        {
            Owner sc10 = ModuleDescriptor.Lookup(ModuleType.SC10_2ro).CreateDefaultProperties();
            Assert.Throws<ArgumentException>(() => new Project(Project.DefaultProjectProperties, sc10, Project.DefaultEthernetProperties, true, 2));
            Owner expansion = ModuleDescriptor.Lookup(ModuleType.XS8si).CreateDefaultProperties();
            Assert.Throws<ArgumentException>(() => new Project(Project.DefaultProjectProperties, expansion, Project.DefaultEthernetProperties, true, 2));
        }

        [Fact]
        public void CopiedPropertiesMatchUntilOneChanges()
        {
            Owner ethernet = Project.DefaultEthernetProperties;
            Owner copy = ethernet.CreateCopy();
            // A fresh copy matches its source, and changing a single IP byte in the copy is enough
            // to make DoesValueMatch false.
            Assert.True(ethernet.DoesValueMatch(copy));
            copy.EthernetSettings.IPAddress.Byte3 = 1;
            Assert.False(ethernet.DoesValueMatch(copy));

            Project project = ProjectFactory.NewProject(ModuleType.SC26_2);
            Owner output = project.SafetyOutputs[0].Properties;
            Owner outputCopy = output.CreateCopy();
            Assert.True(output.DoesValueMatch(outputCopy));
            // The copy has no Parent, so it is detached from the safety output it was copied from.
            Assert.Null(outputCopy.Parent);
            outputCopy.Circuit.Value = CircuitType.OneC;
            Assert.False(output.DoesValueMatch(outputCopy));
            // OneC is accepted but FourNc throws ArgumentOutOfRangeException. An Integer whose
            // last argument is 7 refuses 8 in the same way.
            Assert.Throws<ArgumentOutOfRangeException>(() => outputCopy.Circuit.Value = CircuitType.FourNc);
            Assert.Throws<ArgumentOutOfRangeException>(() => new Integer(PropertyType.VirtualResetBitIndex, 0, 0, 7).Value = 8);
        }

        [Fact]
        public void DelayKeepsItsBoundsAndRoundsToWholeMilliseconds()
        {
            var delay = new Delay(TimeSpan.Zero, TimeSpan.FromSeconds(1), DelayType.NONE, TimeSpan.Zero);
            // 15000 ticks is 1.5 ms and is stored as 1 ms, while 16000 ticks (1.6 ms) becomes 2
            // ms. 2 s lies beyond the 1 s given to the constructor and throws.
            delay.DelayValue = TimeSpan.FromTicks(15000);
            Assert.Equal(TimeSpan.FromMilliseconds(1), delay.DelayValue);
            delay.DelayValue = TimeSpan.FromTicks(16000);
            Assert.Equal(TimeSpan.FromMilliseconds(2), delay.DelayValue);
            Assert.Throws<ArgumentOutOfRangeException>(() => delay.DelayValue = TimeSpan.FromSeconds(2));

            var copy = (Delay)delay.CreateCopy();
            Assert.True(delay.DoesValueMatch(copy));
            // Changing only DelayType on the copy breaks the match, so the type is compared as
            // well as the value.
            copy.DelayType = DelayType.ON_DELAY;
            Assert.False(delay.DoesValueMatch(copy));
        }
    }
}
