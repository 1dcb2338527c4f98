namespace CALVAVO.Model.Property
{
    /// <summary>
    /// Names each property an owner can hold; an owner holds at most one property of each type,
    /// and the project file stores the member name.
    /// </summary>
    public enum PropertyType
    {
        Name,
        Note,
        Module,
        ModuleType,
        Circuit,
        DELAY,
        InputClass,
        EnableStartupTest,
        DisableTestPulse,
        DisplaySupport,
        IsSingleSignalInitiation,
        IsPressDualPressure,
        IsSingleChannel_SC10,
        ManualUpstrokeSetting,
        VirtualStatusOutputNumber,
        VirtualResetBitIndex,
        MasterLocation,
        InputNodePrimary,
        OutputNodePrimary,
        InputNodeAVM,
        MutePair1,
        TerminalAssignment_SC10,
        ProjectName,
        ConfigurationName,
        Author,
        EthernetSettings,
        ModbusSettings,
        EIPPCCCSettings,
        ActuationCode,
        NetworkTimeout,
        ProfinetEnabled,
        EthercatEnabled
    }
}
