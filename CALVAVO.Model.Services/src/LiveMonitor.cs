namespace CALVAVO.Model.Services
{
    #region Using Directives

    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using CALVAVO.Device;
    using CALVAVO.GaldeNo;
    using CALVAVO.Model.Functional;

    #endregion

    /// <summary>The state an element or connection is shown in while live.</summary>
    public enum OperatingStateType
    {
        NORMAL,

        /// <summary>A connection that carries an on signal.</summary>
        ON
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

    /// <summary>
    /// The events of a monitor of a project: Apply takes each state reported (LiveState) and raises
    /// an event for what changed since the state before (everything with the first).
    /// </summary>
    public abstract class MonitorBase : IFunctionalMonitor
    {
        private LiveState _last;

        protected MonitorBase(Project project)
        {
            Project = project;
        }

        public Project Project { get; private set; }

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

        /// <summary>
        /// Raises the events of what changed. A timer is reported while it runs and once more,
        /// with no time left, when it has stopped; the ISD chains and device with every state
        /// that holds them (the chain info when the chains' device counts change).
        /// </summary>
        public void Apply(LiveState state)
        {
            LiveState last = _last;
            _last = state;
            if (last == null || last.ControlMode != state.ControlMode)
            {
                Raise(StateChangedControlMode, new StateChangedControlModeEventArgs(state.ControlMode));
            }
            if (last == null || last.UpTime != state.UpTime)
            {
                Raise(StateChangedUpTime, new StateChangedUpTimeEventArgs(state.UpTime));
            }
            if (last == null || !last.LockoutLogRecords.Select(r => r.FaultNumber).SequenceEqual(state.LockoutLogRecords.Select(r => r.FaultNumber)))
            {
                Raise(StateChangedLockoutLogRecords, new StateChangedLockoutLogRecordsEventArgs(state.LockoutLogRecords));
            }
            if (last == null || !last.Terminals.SequenceEqual(state.Terminals))
            {
                Raise(StateChangedTerminals, new StateChangedTerminalsEventArgs(state.Terminals));
            }

            List<Element.Base> elements = Project.Elements.ToList();
            bool all = last == null || last.Elements.Length != state.Elements.Length;
            for (int index = 0; index < Math.Min(elements.Count, state.Elements.Length); index++)
            {
                byte bits = state.Elements[index];
                if (all || last.Elements[index] != bits)
                {
                    Raise(StateChangedElement, new StateChangedElementEventArgs(elements[index], OperatingStateType.NORMAL,
                        (bits & 1) != 0, (bits & 2) != 0, (bits & 4) != 0, (bits & 8) != 0, (bits & 16) != 0, (bits & 32) != 0));
                }
            }

            List<Connection> connections = Project.FunctionalConnections.ToList();
            all = last == null || last.Connections.Length != state.Connections.Length;
            var changed = Enumerable.Range(0, Math.Min(connections.Count, state.Connections.Length)).Where(i => all || last.Connections[i] != state.Connections[i]).ToList();
            foreach (bool on in new[] { true, false })
            {
                List<Connection> list = changed.Where(i => state.Connections[i] == on).Select(i => connections[i]).ToList();
                if (list.Count > 0)
                {
                    Raise(StateChangedConnections, new StateChangedConnectionsEventArgs(on ? OperatingStateType.ON : OperatingStateType.NORMAL, list));
                }
            }

            IEnumerable<LiveTimer> stopped = last == null ? new LiveTimer[0]
                : last.Timers.Where(t => !state.Timers.Any(n => n.Element == t.Element)).Select(t => new LiveTimer { Element = t.Element, Type = t.Type });
            foreach (LiveTimer timer in state.Timers.Concat(stopped).Where(t => t.Element < elements.Count).ToList())
            {
                Raise(StateChangedTimer, new StateChangedTimerEventArgs(new ElementTimer(timer.Type, elements[timer.Element], timer.Left)));
            }

            if (last == null || !last.IsdChannels.Select(c => c.Count).SequenceEqual(state.IsdChannels.Select(c => c.Count)))
            {
                Raise(StateChangedIsdChainInfo, new StateChangedIsdChainInfoEventArgs());
            }
            if (state.IsdChannels.Length > 0)
            {
                Raise(StateChangedIsdChannels, new StateChangedIsdChannelsEventArgs());
                Raise(StateChangedIsdChannels4, new StateChangedIsdChannels4EventArgs(1, state.IsdChannels));
            }
            if (state.IsdDevice != null)
            {
                Raise(StateChangedIsdDevice, new StateChangedIsdDeviceEventArgs(state.IsdDevice));
            }
        }

        private void Raise<T>(EventHandler<T> handler, T args)
        {
            if (handler != null)
            {
                handler(this, args);
            }
        }
    }

    /// <summary>
    /// The live monitor of a project running on the controller. With LogTimingData set it keeps
    /// each element state reported, for the timing files.
    /// </summary>
    public class FunctionalMonitor : MonitorBase
    {
        private readonly List<Tuple<DateTime, StateChangedElementEventArgs>> _timing = new List<Tuple<DateTime, StateChangedElementEventArgs>>();

        public FunctionalMonitor(Project project) : base(project)
        {
            StateChangedElement += (s, e) =>
            {
                if (LogTimingData)
                {
                    lock (_timing)
                    {
                        _timing.Add(Tuple.Create(DateTime.Now, e));
                    }
                }
            };
        }

        /// <summary>Whether the states are kept for the timing files.</summary>
        public bool LogTimingData { get; set; }

        /// <summary>
        /// A BannerScope capture: comma-separated, a header "Time (ms)" with the element names,
        /// then a row per state kept: the milliseconds since the first, and each element's state
        /// then (1 on, 0 off).
        /// </summary>
        public MemoryStream GenerateBannerScopeCapture()
        {
            List<Element.Base> elements = Project.Elements.ToList();
            var on = new bool[elements.Count];
            return Write("Time (ms)," + string.Join(",", elements.Select(e => e.FullName)), (ms, e) =>
            {
                int index = elements.IndexOf(e.TargetElement);
                if (index >= 0)
                {
                    on[index] = e.BitStateLive;
                }
                return ms + "," + string.Join(",", on.Select(b => b ? "1" : "0"));
            });
        }

        /// <summary>
        /// A Timing Analyzer file: tab-separated, a line per state kept: the milliseconds since the
        /// first, the element's name and its state (1 on, 0 off).
        /// </summary>
        public MemoryStream GenerateTimingAnalyzerFile()
        {
            return Write("Time (ms)\tElement\tState", (ms, e) => ms + "\t" + e.TargetElement.FullName + "\t" + (e.BitStateLive ? "1" : "0"));
        }

        private MemoryStream Write(string header, Func<long, StateChangedElementEventArgs, string> line)
        {
            var text = new StringBuilder(header).AppendLine();
            lock (_timing)
            {
                foreach (var entry in _timing)
                {
                    text.AppendLine(line((long)(entry.Item1 - _timing[0].Item1).TotalMilliseconds, entry.Item2));
                }
            }
            return new MemoryStream(Encoding.UTF8.GetBytes(text.ToString()));
        }
    }

    /// <summary>
    /// A monitor that would simulate the project instead of watching the controller. Nothing starts
    /// a simulation: it is only the kind of monitor DeviceManagerVM tells apart (IsSimulationMode).
    /// </summary>
    public class SimulationMonitor : MonitorBase
    {
        public SimulationMonitor(Project project) : base(project)
        {
        }
    }

    /// <summary>A running timer in a state frame: the element (its place in Project.Elements), the kind of delay and the time left.</summary>
    public class LiveTimer
    {
        public int Element { get; set; }

        public DelayType Type { get; set; }

        public TimeSpan Left { get; set; }
    }

    /// <summary>
    /// One state frame of live mode (layout in LiveMonitorService), as Read reads it. The lists
    /// follow the project's order: Terminals the modules' terminals (modules in order, each by
    /// number), Elements Project.Elements, Connections Project.FunctionalConnections. An element's
    /// byte: bit 0 control (its logic asks for on), bit 1 live (on), bit 2 fault, bits 3 to 5
    /// alternate 1 to 3.
    /// </summary>
    public class LiveState
    {
        public ControlModeType ControlMode { get; set; }

        public TimeSpan UpTime { get; set; }

        public bool[] Terminals { get; set; }

        public byte[] Elements { get; set; }

        public bool[] Connections { get; set; }

        public IList<LiveTimer> Timers { get; set; }

        public IList<FaultLogRecord> LockoutLogRecords { get; set; }

        /// <summary>Every ISD chain (8) while chains are asked for, else none.</summary>
        public IsdChannelInfo[] IsdChannels { get; set; }

        /// <summary>The ISD device asked for; null when none is.</summary>
        public IsdDeviceInfo IsdDevice { get; set; }

        public static LiveState Read(GaldeNoReader reader)
        {
            return new LiveState
            {
                ControlMode = (ControlModeType)reader.Byte(),
                UpTime = TimeSpan.FromSeconds(reader.UInt32()),
                Terminals = List(reader, reader.UInt16(), r => r.Bool()).ToArray(),
                Elements = reader.Bytes(reader.UInt16()),
                Connections = List(reader, reader.UInt16(), r => r.Bool()).ToArray(),
                Timers = List(reader, reader.UInt16(), r => new LiveTimer { Element = r.UInt16(), Type = (DelayType)r.Byte(), Left = TimeSpan.FromMilliseconds(r.UInt32()) }),
                LockoutLogRecords = List(reader, reader.UInt16(), FaultLogRecord.Read),
                IsdChannels = List(reader, reader.Byte(), IsdChannelInfo.Read).ToArray(),
                IsdDevice = reader.Bool() ? IsdUInts.Read<IsdDeviceInfo>(reader) : null
            };
        }

        private static List<T> List<T>(GaldeNoReader reader, int count, Func<GaldeNoReader, T> read)
        {
            var list = new List<T>(count);
            for (int index = 0; index < count; index++)
            {
                list.Add(read(reader));
            }
            return list;
        }
    }

    /// <summary>
    /// The live link to the controller on a GaldeNo client, which feeds the monitor the states the
    /// controller streams, and what it asks the controller for besides the states: the ISD
    /// channels the project needs (a bit per channel) and the ISD channel and device shown in
    /// detail.
    /// <para>
    /// On the wire (GaldeNoFrame), live mode is service LIVE_MODE; its request's first byte says
    /// what: START (1) () -> (): from its answer on, the controller streams a state frame about
    /// every 100 ms, an answer frame of LIVE_MODE that carries the START request's sequence number
    /// (Result Success), while the program goes on sending requests as usual (GaldeNoClient passes
    /// the state frames that come before an answer to its Streamed). ISD (2) (uint chains, a bit
    /// per chain to report; uint chain, uint device: the device reported in detail) -> ().
    /// END (0) () -> (): the controller stops streaming before it answers.
    /// A state frame's payload: byte ControlModeType, uint up time (s); ushort T, T x bool
    /// terminal on; ushort E, E x byte element state; ushort C, C x bool connection carries on;
    /// ushort N, N x (ushort element, byte DelayType, uint ms left) running timers; ushort L,
    /// L x fault-log record (as FAULT_LOG_READ) of the lockout; byte K (0 or 8), K x ISD chain
    /// (byte device count, then its status words as IsdChannelInfo lists them); bool, then when
    /// set the ISD device (IsdDeviceInfo's values in their order). See LiveState.
    /// </para>
    /// </summary>
    public class LiveMonitorService
    {
        public const byte END = 0;
        public const byte START = 1;
        public const byte ISD = 2;

        private object _run;
        private uint[] _isdSent;

        public bool HasIsd { get; set; }

        public uint IsdChannelRequired { get; set; }

        public uint IsdChannelIndex { get; set; }

        public uint IsdDeviceIndex { get; set; }

        /// <summary>
        /// Starts live mode on the link: START, then a thread hands each state frame to the monitor
        /// (and sends the ISD choice whenever it changes) until Stop. onFailure gets the result
        /// code, with the exception when the link failed; live mode has ended then.
        /// </summary>
        public void Start(GaldeNoClient client, MonitorBase monitor, Action<ResultCode, Exception> onFailure)
        {
            HasIsd = false;
            _isdSent = null;
            var frames = new ConcurrentQueue<GaldeNoFrame>();
            client.Streamed = frames.Enqueue;
            ResultCode result;
            try
            {
                result = client.Request(ServiceType.LIVE_MODE, new[] { START }).Result;
            }
            catch (GaldeNoException e)
            {
                client.Streamed = null;
                onFailure(e.Result, e);
                return;
            }
            if (result != ResultCode.Success)
            {
                client.Streamed = null;
                onFailure(result, null);
                return;
            }

            object run = new object();
            _run = run;
            new Thread(() =>
            {
                try
                {
                    while (_run == run)
                    {
                        uint[] isd = { IsdChannelRequired, IsdChannelIndex, IsdDeviceIndex };
                        if (HasIsd && (_isdSent == null || !isd.SequenceEqual(_isdSent)))
                        {
                            var request = new GaldeNoWriter().Byte(ISD).UInt32(isd[0]).UInt32(isd[1]).UInt32(isd[2]);
                            client.Request(ServiceType.LIVE_MODE, request.ToArray());
                            _isdSent = isd;
                        }
                        client.Receive();
                        GaldeNoFrame frame;
                        while (_run == run && frames.TryDequeue(out frame))
                        {
                            monitor.Apply(LiveState.Read(new GaldeNoReader(frame.Payload)));
                        }
                    }
                }
                catch (Exception e)
                {
                    if (Interlocked.CompareExchange(ref _run, null, run) == run)
                    {
                        client.Streamed = null;
                        onFailure(e is GaldeNoException ? ((GaldeNoException)e).Result : ResultCode.FrameError, e);
                    }
                }
            }) { IsBackground = true, Name = "Live mode" }.Start();
        }

        /// <summary>
        /// Ends live mode: no further state reaches the monitor. END is sent while the link is open
        /// (a link that is gone is left as it is).
        /// </summary>
        public void Stop(GaldeNoClient client)
        {
            if (Interlocked.Exchange(ref _run, null) == null || !client.IsOpen)
            {
                return;
            }
            client.Streamed = null;
            try
            {
                client.Request(ServiceType.LIVE_MODE, new[] { END });
            }
            catch (GaldeNoException)
            {
            }
        }
    }
}
