using System;
using System.Globalization;
using System.Windows.Data;
using CALVAVO.Model;

namespace CALVAVO.Converters
{
    /// <summary>
    /// Multi-value converter that turns a (CircuitType, ElementType) pair into a resource key such
    /// as "ES-SingleChannel-1". Unless only the key is requested, it then returns the DataTemplate
    /// stored under that key.
    /// </summary>
    public class CircuitType2ImagePath : IMultiValueConverter
    {
        /// <summary>
        /// values[0] must be the circuit and values[1] the element. If either holds another type,
        /// including null, the result is null. A parameter of "path" returns the key string instead
        /// of a template.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (!(values[0] is CircuitType))
                return null;

            if (!(values[1] is ElementType))
                return null;

            CircuitType circuit = (CircuitType)values[0];
            ElementType element = (ElementType)values[1];

            // Stays empty for any circuit not listed below, which makes the method return null at
            // the emptiness check further down.
            string circuitString = "";

            // Several circuit types share one drawing, so their cases are stacked onto one
            // fragment. For example, TwoNc and TwoNo both give "DualChannel-2".
            switch (circuit)
            {
                case CircuitType.OneC:
                    circuitString = "SingleChannel-1";
                    break;

                case CircuitType.OneCSsd:
                    circuitString = "SingleChannel-1-SSD";
                    break;

                case CircuitType.TwoC:
                    circuitString = "SingleChannel-2";
                    break;

                case CircuitType.TwoNc:
                case CircuitType.TwoNo:
                    circuitString = "DualChannel-2";
                    break;

                case CircuitType.TwoCSsd:
                case CircuitType.TwoCSsdv2:
                    circuitString = "DualChannel-2-SSD";
                    break;

                case CircuitType.ThreeNo:
                case CircuitType.ThreeNc:
                    circuitString = "DualChannel-3";
                    break;

                case CircuitType.FourC:
                    circuitString = "DualChannel-4";
                    break;

                case CircuitType.TwoNcNo:
                    circuitString = "Complementary-2";
                    break;

                case CircuitType.TwoNoNcSsd:
                    circuitString = "Complementary-2-SSD";
                    break;

                case CircuitType.ThreeNoNc:
                    circuitString = "Complementary-3";
                    break;

                case CircuitType.FourNcNoNcNo:
                    circuitString = "TwoXComplementary-4";
                    break;

                case CircuitType.FourCSsd:
                    circuitString = "TwoXComplementary-4-SSD";
                    break;

                case CircuitType.FiveNcNoNcNoNc:
                    circuitString = "TwoXComplementary-5";
                    break;

                case CircuitType.FourNc:
                    circuitString = "SafetyMat-4";
                    break;

                case CircuitType.TransOneAStdLow:
                case CircuitType.TransOneAStdHigh:
                case CircuitType.TransTwoANoLow:
                case CircuitType.TransTwoANoHigh:
                case CircuitType.TransTwoANoSsdLow:
                case CircuitType.TransTwoANoSsdHigh:
                case CircuitType.TransTwoSncLow:
                case CircuitType.TransTwoSncHigh:
                case CircuitType.TransTwoANoPsdiLow:
                    circuitString = "SolidStateOutput-SingleChannel";
                    // Single-channel solid-state circuits use a different fragment for
                    // PressStatus. PressStatus has no entry in the element switch, so the key ends
                    // up as just "PressStatusSingleTerminal", with no prefix.
                    if (element == ElementType.PressStatus)
                        circuitString = "PressStatusSingleTerminal";
                    break;

                case CircuitType.SetupThreeNoToParPressDoorMonLow:
                    circuitString = "PressStatusThreeTerminals";
                    break;

                case CircuitType.RunModeTwoNoToParPressDoorMonLow:
                    circuitString = "PressStatusTwoTerminals";
                    break;
                
                case CircuitType.TransFourATransStdLowLow:
                case CircuitType.TransFourATransStdHighLow:
                case CircuitType.TransFourATransSsdLowLow:
                case CircuitType.TransFourATransSsdHighLow:
                    circuitString = "SolidStateOutput-DualChannel";
                    break;

                case CircuitType.TransTwoBRlySstOpenCard:
                case CircuitType.TransTwoBRlySstClosed:
                    circuitString = "RelaySafetyOutput";
                    break;

                case CircuitType.TransTwoBRly10Low:
                case CircuitType.TransTwoBRly10High:
                    circuitString = "RelaySafetyOutputSc10";
                    break;
            }

            // Element prefix of two to four letters. Elements not listed leave it empty, so the
            // key is the circuit fragment alone.
            string elementString = "";

            switch (element)
            {
                case ElementType.EmergencyStop:
                    elementString = "ES";
                    break;
                case ElementType.BarMat:
                    elementString = "BM";
                    break;
                case ElementType.GuardSwitch:
                    elementString = "GS";
                    break;
                case ElementType.LightCurtain:
                // Both light-curtain variants share the "LC" prefix, so they resolve to the same
                // template for a given circuit.
                case ElementType.LightCurtainOrMutingSensor:
                    elementString = "LC";
                    break;
                case ElementType.TwoHandController:
                    elementString = "TC";
                    break;
                case ElementType.SafetyMat:
                    elementString = "SM";
                    break;
                case ElementType.Pressstat:
                    elementString = "PS";
                    break;
                case ElementType.DoorMonitoringSystem:
                    elementString = "DM";
                    break;
                case ElementType.RobotOrPlcSignal:
                    elementString = "RP";
                    break;
                case ElementType.EnableDevice:
                    elementString = "ED";
                    break;
                case ElementType.MutingSystem:
                    elementString = "MS";
                    break;
                case ElementType.ButtonBox:
                    elementString = "BP";
                    break;
                case ElementType.SeatSwitch:
                    elementString = "ST";
                    break;
                case ElementType.PositionCheckMat:
                    elementString = "PCMS";
                    break;
                case ElementType.SafetyMatQs:
                    elementString = "SQS";
                    break;
                case ElementType.SeaTransit:
                    elementString = "FS";
                    break;
                case ElementType.GethsemaneOsdd:
                    elementString = "GO";
                    break;
                case ElementType.ConveyorDisruptor:
                    elementString = "CD";
                    break;
                case ElementType.MagnetRelease:
                    elementString = "MR";
                    break;
                // Tensioned and untensioned electromagnets share the "ME" prefix and therefore one
                // drawing per circuit.
                case ElementType.UntensionElectromagnet:
                case ElementType.TensionElectromagnet:
                    elementString = "ME";
                    break;
            }

            string outputString = string.Empty;

            // Without a circuit fragment there is no image, whatever the element is.
            if (String.IsNullOrEmpty(circuitString))
                return null;

            // With EmergencyStop and OneC, the key is "ES-SingleChannel-1". With an unlisted
            // element and FourC, it is just "DualChannel-4".
            if (string.IsNullOrEmpty(elementString))
                outputString = circuitString;
            else
                outputString = string.Format("{0}-{1}", elementString == "FS" ? "FP" : elementString, circuitString);

            // The `as string` cast turns a non-string parameter into null, so a null or non-string
            // parameter skips this check and goes on to the template lookup.
            if ((parameter as string) == "path")
                return outputString;

            try
            {
                // TryFindResource searches the application's resources by key and returns null,
                // rather than throwing, when the key is missing.
                var temp = (System.Windows.DataTemplate)System.Windows.Application.Current.TryFindResource(outputString);
                // A missing template falls back to the resource keyed "NoImage". If that one is
                // absent too, TryFindResource yields null, and null is returned.
                if (temp == null)
                {
                    var template = (System.Windows.DataTemplate)System.Windows.Application.Current.TryFindResource("NoImage");
                    return template;
                }

                return temp;
            }
            catch (NullReferenceException)
            {
                // ignored
            }
            // Reached only when the lookup threw NullReferenceException, for instance when
            // Application.Current is null because no WPF Application object exists.
            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Converting back is not supported, so a binding that writes a value back through this
            // converter throws here.
            throw new NotImplementedException();
        }
    }
}
