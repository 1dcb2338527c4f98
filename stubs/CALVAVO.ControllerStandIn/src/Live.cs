// Stand-in for the safety controller, a device this machine lacks. See README.md, "Stand-ins".
// Live mode (framing in CALVAVO.Model.Services.LiveMonitorService): the states it streams are
// computed from the configuration it holds and the terminal states set at its console.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CALVAVO.GaldeNo;
using CALVAVO.Model;
using Base = CALVAVO.Model.Element.Base;
using CALVAVO.Model.Property;
using CALVAVO.Model.Property.Enumerations;
using CALVAVO.Model.Services;
using CALVAVO.Model.Terminals;

namespace CALVAVO.ControllerStandIn
{
    /// <summary>
    /// Live mode's states, plainly: an input is on while all its terminals are on; an OR, NAND,
    /// NOR, XOR or NOT block follows its kind from the elements connected to it, any other element
    /// with input nodes (a block, an output) is on while every one of them is on; a delay
    /// of an output holds it as its kind says while its timer runs. ISD chains are as configured,
    /// their devices with default values (on, actuator recognized, a live device).
    /// </summary>
    internal partial class Controller
    {
        /// <summary>IsdDeviceInfo.DeviceId of a device in operation.</summary>
        private const uint ISD_DEVICE_LIVE = 9;

        private readonly List<bool> _terminals = new List<bool>();
        private Project _heldProject;
        private uint _heldProjectCRC;

        // Per element with a delay (by its place in Project.Elements): its logic's state and since when.
        private readonly Dictionary<int, Tuple<bool, DateTime>> _delays = new Dictionary<int, Tuple<bool, DateTime>>();

        /// <summary>Switches input terminal number (the modules' terminals counted from 1, modules in order).</summary>
        public void SetTerminal(int number, bool on)
        {
            lock (_lock)
            {
                while (_terminals.Count < number)
                {
                    _terminals.Add(false);
                }
                _terminals[number - 1] = on;
            }
        }

        /// <summary>The payload of a state frame for the link's live mode (LiveState).</summary>
        public byte[] LiveState(Session session)
        {
            lock (_lock)
            {
                var state = new LiveState
                {
                    ControlMode = ControlMode,
                    UpTime = TimeSpan.FromSeconds(Math.Floor((DateTime.Now - _startTime).TotalSeconds)),
                    Terminals = new bool[0],
                    Elements = new byte[0],
                    Connections = new bool[0],
                    Timers = new List<LiveTimer>(),
                    LockoutLogRecords = new List<FaultLogRecord>(),
                    IsdChannels = new IsdChannelInfo[0]
                };
                Project project = HeldProject();
                if (project != null)
                {
                    Compute(project, session, state);
                }
                var writer = new GaldeNoWriter();
                state.Write(writer);
                return writer.ToArray();
            }
        }

        /// <summary>START (1), the ISD choice (2) and END (0); the state frames go out from Links.</summary>
        private ResultCode Live(Session session, GaldeNoReader request, out string note)
        {
            byte command = request.Byte();
            if (command == LiveMonitorService.ISD)
            {
                session.IsdChains = request.UInt32();
                session.IsdChain = request.UInt32();
                session.IsdDevice = request.UInt32();
            }
            End(request);
            if (command > LiveMonitorService.ISD)
            {
                note = null;
                return ResultCode.IllegalParameter;
            }
            if (command != LiveMonitorService.ISD)
            {
                session.Live = command == LiveMonitorService.START;
                session.LiveStart = null;
                session.IsdChains = 0;
            }
            note = command == LiveMonitorService.ISD ? "ISD chains 0x" + session.IsdChains.ToString("X2") + ", device " + session.IsdChain + "." + session.IsdDevice
                : session.Live ? "started" : "ended";
            return ResultCode.Success;
        }

        /// <summary>The configuration held, as a project; null when it gives none back.</summary>
        private Project HeldProject()
        {
            if (_heldProjectCRC != ConfigurationCRC)
            {
                _heldProjectCRC = ConfigurationCRC;
                _delays.Clear();
                byte[] xml = ConfigurationXml();
                _heldProject = xml == null ? null : new XmlProject(new MemoryStream(xml)).ToProject();
            }
            return _heldProject;
        }

        private void Compute(Project project, Session session, LiveState state)
        {
            List<Terminal> terminals = project.Modules.SelectMany(m => m.Terminals).ToList();
            Func<Terminal, bool> terminalOn = t =>
            {
                int index = terminals.IndexOf(t);
                return index >= 0 && index < _terminals.Count && _terminals[index];
            };
            state.Terminals = terminals.Select(terminalOn).ToArray();

            List<Base> elements = project.Elements.ToList();
            var control = new bool?[elements.Count];
            var live = new bool[elements.Count];
            Func<int, bool> on = null;
            on = index =>
            {
                if (control[index] == null)
                {
                    // Until it is known, an element counts as off: a loop of connections stays off.
                    control[index] = false;
                    Base element = elements[index];
                    var user = element as IUser;
                    List<int> sources = project.FunctionalConnections.Where(c => c.Input.Owner == element.Properties)
                        .Select(c => elements.IndexOf(c.Output.Owner.Parent)).Where(i => i >= 0).ToList();
                    bool value = element.Properties.OfType<InputNode>().Any() ? sources.Count > 0 && Logic(element.Type, sources.Count(on), sources.Count)
                        : user != null && user.TerminalUser.Terminals.Count > 0 && user.TerminalUser.Terminals.All(terminalOn);
                    control[index] = value;
                    live[index] = Delayed(index, element.Properties.Delay, value, state.Timers);
                }
                return live[index];
            };
            state.Elements = Enumerable.Range(0, elements.Count).Select(i => (byte)((on(i) ? 2 : 0) | (control[i] == true ? 1 : 0))).ToArray();
            state.Connections = project.FunctionalConnections.Select(c => elements.IndexOf(c.Output.Owner.Parent)).Select(i => i >= 0 && on(i)).ToArray();

            if (session.IsdChains != 0)
            {
                Func<int, int> count = chain => (session.IsdChains >> chain & 1) != 0 ? project.ISDInputsArr[chain].Count : 0;
                state.IsdChannels = Enumerable.Range(0, Project.ISD_CHAINS).Select(chain =>
                {
                    uint all = count(chain) >= 32 ? uint.MaxValue : (1u << count(chain)) - 1;
                    return new IsdChannelInfo { Count = count(chain), OnOffStatus = all, ActuatorRecognized = all };
                }).ToArray();
                if (session.IsdChain < Project.ISD_CHAINS && session.IsdDevice < count((int)session.IsdChain))
                {
                    state.IsdDevice = new IsdDeviceInfo { Channel = session.IsdChain, DeviceOffset = session.IsdDevice, DeviceId = ISD_DEVICE_LIVE };
                }
            }
        }

        /// <summary>
        /// An element with input nodes, from how many of its sources are on: an OR, NAND, NOR, XOR
        /// or NOT block by its kind, any other the AND of its sources.
        /// </summary>
        private static bool Logic(ElementType type, int on, int count)
        {
            switch (type)
            {
                case ElementType.OR:
                    return on > 0;
                case ElementType.NAND:
                    return on < count;
                case ElementType.NOR:
                case ElementType.NOT:
                    return on == 0;
                case ElementType.XOR:
                    return on == 1;
                default:
                    return on == count;
            }
        }

        /// <summary>
        /// The output's state after its delay: an on-delay holds it off, an off-delay holds it on,
        /// for the delay's time after its logic changed; a running delay is listed as a timer.
        /// </summary>
        private bool Delayed(int index, Delay delay, bool control, IList<LiveTimer> timers)
        {
            if (delay == null || delay.DelayType == DelayType.NONE)
            {
                return control;
            }
            DateTime now = DateTime.Now;
            Tuple<bool, DateTime> last;
            if (!_delays.TryGetValue(index, out last) || last.Item1 != control)
            {
                // A state seen first has not just changed.
                last = Tuple.Create(control, last == null ? DateTime.MinValue : now);
                _delays[index] = last;
            }
            TimeSpan left = delay.DelayValue - (now - last.Item2);
            if (left <= TimeSpan.Zero || control != (delay.DelayType == DelayType.ON_DELAY))
            {
                return control;
            }
            timers.Add(new LiveTimer { Element = index, Type = delay.DelayType, Left = left });
            return !control;
        }
    }
}
