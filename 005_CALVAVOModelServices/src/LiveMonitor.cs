// Live mode's types, with the members DeviceManagerVM and IsdPageVM use. The monitoring itself is
// not written yet (issue 14): no controller streams states, FunctionalMonitor and SimulationMonitor
// raise none of their events, the timing files throw NotSupportedException, and
// XS26Device.LiveModeStart reports live mode as failed.
namespace CALVAVO.Model.Services
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.IO;
    using CALVAVO.GaldeNo;
    using CALVAVO.Model.Functional;

    #endregion

    /// <summary>The state an element or connection is shown in while live.</summary>
    public enum OperatingStateType
    {
        NORMAL
    }

    /// <summary>A running timer of an element: which timer, whose, and its time.</summary>
    public class ElementTimer
    {
        public ElementTimer(DelayType timerType, Element.Base element, TimeSpan time)
        {
            TimerType = timerType;
            Element = element;
            Time = time;
        }

        public DelayType TimerType { get; private set; }

        public Element.Base Element { get; private set; }

        public TimeSpan Time { get; private set; }
    }

    #region Event arguments

    public class StateChangedElementEventArgs : EventArgs
    {
        public StateChangedElementEventArgs(Element.Base targetElement, OperatingStateType targetState, bool control, bool live, bool fault, bool alternate1, bool alternate2, bool alternate3)
        {
            TargetElement = targetElement;
            TargetState = targetState;
            BitStateControl = control;
            BitStateLive = live;
            BitStateFault = fault;
            BitStateAlternate1 = alternate1;
            BitStateAlternate2 = alternate2;
            BitStateAlternate3 = alternate3;
        }

        public Element.Base TargetElement { get; private set; }

        public OperatingStateType TargetState { get; private set; }

        public bool BitStateControl { get; private set; }

        public bool BitStateLive { get; private set; }

        public bool BitStateFault { get; private set; }

        public bool BitStateAlternate1 { get; private set; }

        public bool BitStateAlternate2 { get; private set; }

        public bool BitStateAlternate3 { get; private set; }
    }

    public class StateChangedConnectionsEventArgs : EventArgs
    {
        public StateChangedConnectionsEventArgs(OperatingStateType targetState, IList<Connection> targetConnections)
        {
            TargetState = targetState;
            TargetConnections = targetConnections;
        }

        public OperatingStateType TargetState { get; private set; }

        public IList<Connection> TargetConnections { get; private set; }
    }

    public class StateChangedControlModeEventArgs : EventArgs
    {
        public StateChangedControlModeEventArgs(ControlModeType controlMode)
        {
            ControlMode = controlMode;
        }

        public ControlModeType ControlMode { get; private set; }
    }

    public class StateChangedUpTimeEventArgs : EventArgs
    {
        public StateChangedUpTimeEventArgs(TimeSpan upTime)
        {
            UpTime = upTime;
        }

        public TimeSpan UpTime { get; private set; }
    }

    public class StateChangedLockoutLogRecordsEventArgs : EventArgs
    {
        public StateChangedLockoutLogRecordsEventArgs(IList<FaultLogRecord> lockoutLogRecords)
        {
            LockoutLogRecords = lockoutLogRecords;
        }

        public IList<FaultLogRecord> LockoutLogRecords { get; private set; }
    }

    public class StateChangedTerminalsEventArgs : EventArgs
    {
        public StateChangedTerminalsEventArgs(IList<bool> terminalStates)
        {
            TerminalStates = terminalStates;
        }

        public IList<bool> TerminalStates { get; private set; }
    }

    public class StateChangedTimerEventArgs : EventArgs
    {
        public StateChangedTimerEventArgs(ElementTimer elementTimer)
        {
            ElementTimer = elementTimer;
        }

        public ElementTimer ElementTimer { get; private set; }
    }

    #endregion

    /// <summary>What a live (or simulated) monitor of a project reports.</summary>
    public interface IFunctionalMonitor
    {
        event EventHandler<StateChangedConnectionsEventArgs> StateChangedConnections;
        event EventHandler<StateChangedElementEventArgs> StateChangedElement;
        event EventHandler<StateChangedControlModeEventArgs> StateChangedControlMode;
        event EventHandler<StateChangedUpTimeEventArgs> StateChangedUpTime;
        event EventHandler<StateChangedLockoutLogRecordsEventArgs> StateChangedLockoutLogRecords;
        event EventHandler<StateChangedTerminalsEventArgs> StateChangedTerminals;
        event EventHandler<StateChangedTimerEventArgs> StateChangedTimer;
        event EventHandler<StateChangedIsdChannelsEventArgs> StateChangedIsdChannels;
        event EventHandler<StateChangedIsdChannels4EventArgs> StateChangedIsdChannels4;
        event EventHandler<StateChangedIsdChainInfoEventArgs> StateChangedIsdChainInfo;
        event EventHandler<StateChangedIsdDeviceEventArgs> StateChangedIsdDevice;
    }

    /// <summary>The events of a monitor; none is raised yet (issue 14).</summary>
    public abstract class MonitorBase : IFunctionalMonitor
    {
        public event EventHandler<StateChangedConnectionsEventArgs> StateChangedConnections;
        public event EventHandler<StateChangedElementEventArgs> StateChangedElement;
        public event EventHandler<StateChangedControlModeEventArgs> StateChangedControlMode;
        public event EventHandler<StateChangedUpTimeEventArgs> StateChangedUpTime;
        public event EventHandler<StateChangedLockoutLogRecordsEventArgs> StateChangedLockoutLogRecords;
        public event EventHandler<StateChangedTerminalsEventArgs> StateChangedTerminals;
        public event EventHandler<StateChangedTimerEventArgs> StateChangedTimer;
        public event EventHandler<StateChangedIsdChannelsEventArgs> StateChangedIsdChannels;
        public event EventHandler<StateChangedIsdChannels4EventArgs> StateChangedIsdChannels4;
        public event EventHandler<StateChangedIsdChainInfoEventArgs> StateChangedIsdChainInfo;
        public event EventHandler<StateChangedIsdDeviceEventArgs> StateChangedIsdDevice;
    }

    /// <summary>The live monitor of a project running on the controller.</summary>
    public class FunctionalMonitor : MonitorBase
    {
        public FunctionalMonitor(Project project)
        {
            Project = project;
        }

        public Project Project { get; private set; }

        /// <summary>Whether the states are kept for the timing files.</summary>
        public bool LogTimingData { get; set; }

        public MemoryStream GenerateBannerScopeCapture()
        {
            throw new NotSupportedException("BannerScope capture is not written yet (issue 14)");
        }

        public MemoryStream GenerateTimingAnalyzerFile()
        {
            throw new NotSupportedException("Timing Analyzer file is not written yet (issue 14)");
        }
    }

    /// <summary>A monitor that simulates the project instead of watching the controller; nothing creates one yet.</summary>
    public class SimulationMonitor : MonitorBase
    {
    }

    /// <summary>
    /// What the live connection asks the controller for besides the states: the ISD channels the
    /// project needs (a bit per channel) and the ISD channel and device shown in detail.
    /// </summary>
    public class LiveMonitorService
    {
        public bool HasIsd { get; set; }

        public uint IsdChannelRequired { get; set; }

        public uint IsdChannelIndex { get; set; }

        public uint IsdDeviceIndex { get; set; }
    }
}
