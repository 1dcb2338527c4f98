using System.Linq;
using CALVAVO.Model;
using CALVAVO.ViewModel;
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
                // The input kinds the Equipment tab offers open the topics of their devices.
                Assert.Equal(new[] { HelpTopic.EMERGENCY_STOP_PUSH_BUTTONS, HelpTopic.INTERLOCKED_GUARD_OR_GATE, HelpTopic.OPTICAL_SENSOR, HelpTopic.TWO_HAND_CONTROL,
                    HelpTopic.SAFETY_MAT, HelpTopic.ABOUT_THIS_DOCUMENT, HelpTopic.ENABLING_DEVICE, HelpTopic.MUTING_SENSOR },
                    root.Equipment.Modules[0].AddInput.SafetyInputs.Take(8).Select(r => help.GetHelpTopic(r.Value.ElementType)).ToArray());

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
    }
}
