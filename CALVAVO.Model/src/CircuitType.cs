/*
 * Lists the wiring circuits an input or output can use, as plain enum members with no explicit
 * values, kept in alphabetical order.
 */
namespace CALVAVO.Model
{
    /// <summary>
    /// Wiring circuits of an input or output; the project file stores the member name.
    /// </summary>
    public enum CircuitType
    {
        /// <summary>
        /// No values are given, so FiveNcNoNcNoNc is 0 and each member after it counts up by one;
        /// inserting a member shifts the number of every member below it.
        /// </summary>
        FiveNcNoNcNoNc,
        FourC,
        FourCSsd,
        FourNc,
        FourNcNoNcNo,
        OneC,
        OneCSsd,
        RunModeTwoNoToParPressDoorMonLow,
        SetupThreeNoToParPressDoorMonLow,
        ThreeNc,
        ThreeNo,
        ThreeNoNc,
        TransFourATransSsdHighLow,
        TransFourATransSsdLowLow,
        TransFourATransStdHighLow,
        TransFourATransStdLowLow,
        TransOneAStdHigh,
        TransOneAStdLow,
        TransTwoANoHigh,
        TransTwoANoLow,
        TransTwoANoPsdiLow,
        TransTwoANoSsdHigh,
        TransTwoANoSsdLow,
        TransTwoBRly10High,
        TransTwoBRly10Low,
        TransTwoBRlySstClosed,
        TransTwoBRlySstOpenCard,
        TransTwoSncHigh,
        TransTwoSncLow,
        TwoC,
        TwoCSsd,
        TwoCSsdv2,
        TwoNc,
        TwoNcNo,
        TwoNo,
        TwoNoNcSsd
    }
}
