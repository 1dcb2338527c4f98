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
                // An input kind the Equipment tab offers opens the topic of its device; a type the
                // table lacks opens "about this document".
                Assert.Contains(root.Equipment.Modules[0].AddInput.SafetyInputs, r => r.Value.ElementType == ElementType.EmergencyStop);
                Assert.Equal(HelpTopic.EMERGENCY_STOP_PUSH_BUTTONS, help.GetHelpTopic(ElementType.EmergencyStop));
                Assert.Equal(HelpTopic.ABOUT_THIS_DOCUMENT, help.GetHelpTopic(ElementType.BarMat));

                root.IsSC10 = true;
                Assert.Equal(HelpTopic.SC10_2_SAFETY_RELAY_OUTPUTS, help.GetHelpTopic(ElementType.RNSOutput));
                Assert.Equal(HelpTopic.SC10_2_AUTOMATIC_TERMINAL_OPTIMIZATION_ATO_FEATURE_WITH_EXTERNAL_TERMINAL_BLOCKS_ETB, help.GetHelpTopic(ElementType.AddOn));
            }
            finally
            {
                root.Dispose();
            }
        }
    }
}
