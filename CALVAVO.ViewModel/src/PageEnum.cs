namespace CALVAVO.ViewModel
{
    /// <summary>
    /// The tabs of the main window, numbered in the order RootView shows them: a value is the
    /// RootVM.CurrentTabIndex of its tab.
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
