namespace CALVAVO.ViewModel
{
    /// <summary>
    /// The tabs of the main window, numbered in the order RootView shows them: a value is the
    /// RootVM.CurrentTabIndex of its tab. A tab issue puts its tab in RootView at its place here.
    /// </summary>
    public enum PageEnum
    {
        EquipmentPage,
        FunctionalPage,
        WiringDiagramPage,
        LadderLogicPage,
        IndustrialEthernetPage,
        ConfigSummaryPage,
        OffCausePage,
        ConfigisdPage
    }
}
