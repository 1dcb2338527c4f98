using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading;
using CALVAVO.Device;
using CALVAVO.GaldeNo;
using CALVAVO.Language;
using CALVAVO.Model;
using CALVAVO.Model.Property;
using CALVAVO.Model.Services;
using CALVAVO.Networking;
using CALVAVO.ViewModel.Text;
using SCPCGUI.Utilities;
using static CALVAVO.XM.ScConfigH;

namespace CALVAVO.ViewModel.Communication
{
    /// <summary>
    /// Looks for the XM memory card's programmer, as DeviceManagerVM uses it; Programmer is null
    /// while there is none. The programmer is a USB device that shows as a serial port and speaks
    /// the controller's framing (GaldeNoFrame) with the XM_ services: XM_STATUS_READ (card plugged
    /// in, card size), XM_MEMORY_READ / XM_MEMORY_WRITE (offset, bytes) and XM_LOCK_WRITE. The
    /// monitor looks for it every two seconds: on Windows at every serial port, elsewhere at
    /// /dev/ttyXM* (the controller listener looks at /dev/ttyACM* and /dev/ttyUSB*).
    /// </summary>
    public class XMMonitor : INotifyPropertyChanged, IDisposable
    {
        public const int POLL_INTERVAL = 2000;

        private readonly object _sync = new object();
        private readonly Timer _timer;
        private XMProgrammer _programmer;
        private bool _disposed;

        public XMMonitor()
        {
            _timer = new Timer(Poll, null, 0, Timeout.Infinite);
        }

        /// <summary>Raised on the monitor's thread when Programmer changes.</summary>
        public event PropertyChangedEventHandler PropertyChanged;

        public XMProgrammer Programmer
        {
            get { return _programmer; }
        }

        /// <summary>Where a programmer may be: every serial port on Windows, elsewhere /dev/ttyXM*.</summary>
        public static IEnumerable<string> GetProgrammerPortNames()
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                return SerialPort.GetPortNames();
            }
            return Directory.GetFiles("/dev", "ttyXM*");
        }

        // A programmer that stops answering, or whose port is gone, is dropped; then the ports are
        // looked at again.
        private void Poll(object state)
        {
            try
            {
                if (_disposed)
                {
                    return;
                }
                List<string> names = GetProgrammerPortNames().ToList();
                XMProgrammer programmer = _programmer;
                if (programmer != null)
                {
                    try
                    {
                        programmer.Refresh(false);
                    }
                    catch (ServiceFailureException)
                    {
                    }
                    if (programmer.Link.IsAborted || !names.Contains(programmer.Link.PortName))
                    {
                        programmer.Link.Close();
                        SetProgrammer(null);
                    }
                }
                else
                {
                    SetProgrammer(names.Select(XMProgrammer.Probe).FirstOrDefault(p => p != null));
                }
            }
            catch (Exception)
            {
                // A port list that cannot be read now is read again at the next look.
            }
            finally
            {
                lock (_sync)
                {
                    if (!_disposed)
                    {
                        _timer.Change(POLL_INTERVAL, Timeout.Infinite);
                    }
                }
            }
        }

        private void SetProgrammer(XMProgrammer programmer)
        {
            lock (_sync)
            {
                if (_disposed && programmer != null)
                {
                    programmer.Link.Close();
                    return;
                }
                if (programmer == _programmer)
                {
                    return;
                }
                _programmer = programmer;
            }
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Programmer"));
        }

        public void Dispose()
        {
            lock (_sync)
            {
                _disposed = true;
                _timer.Dispose();
                if (_programmer != null)
                {
                    _programmer.Link.Close();
                }
            }
        }
    }

    /// <summary>The card programmer and the card in it, as last read.</summary>
    public class XMProgrammer
    {
        internal enum Section { Config, Notes, Network, Password, FlexBlock }

        internal const int TOC_SIZE = 64;
        internal const byte LAYOUT = 1;

        private readonly object _sync = new object();

        private XMProgrammer(SerialPortInstance link)
        {
            Link = link;
        }

        /// <summary>Raised when the card is plugged in or pulled, or its state changed.</summary>
        public event EventHandler CardPluggedInChanged;

        public bool CardPluggedIn { get; private set; }

        public bool IsLocked { get; private set; }

        /// <summary>The card is not empty.</summary>
        public bool HasConfig { get; private set; }

        /// <summary>The card has the layout the program knows.</summary>
        public bool IsSupported { get; private set; }

        /// <summary>A section of the card does not match its CRC.</summary>
        public bool IsNotValidCrc { get; private set; }

        internal SerialPortInstance Link { get; private set; }

        /// <summary>Bytes the card holds.</summary>
        internal uint Capacity { get; private set; }

        /// <summary>The programmer on the port, open; null when none answers there.</summary>
        internal static XMProgrammer Probe(string portName)
        {
            var programmer = new XMProgrammer(new SerialPortInstance(portName) { Timeout = XS26ListenerService.PROBE_TIMEOUT });
            try
            {
                programmer.Refresh(true);
                programmer.Link.Timeout = GaldeNoClient.DEFAULT_TIMEOUT;
                return programmer;
            }
            catch (Exception)
            {
                programmer.Link.Close();
                return null;
            }
        }

        /// <summary>
        /// Reads whether a card is plugged in and, when it was just plugged in or readCard is
        /// true, what it holds. Throws ServiceFailureException when the programmer fails.
        /// </summary>
        internal void Refresh(bool readCard)
        {
            bool changed;
            lock (_sync)
            {
                var status = new ReadService<bool>(ServiceType.XM_STATUS_READ, r =>
                {
                    bool plugged = r.Bool();
                    Capacity = r.UInt32();
                    return plugged;
                });
                status.Execute(Link);
                bool[] before = { CardPluggedIn, IsLocked, HasConfig, IsSupported, IsNotValidCrc };
                if (status.Value && (readCard || !CardPluggedIn))
                {
                    byte[] toc = ReadMemory(0, TOC_SIZE);
                    IsLocked = toc[0] == 1;
                    HasConfig = toc[1] != 0;
                    IsSupported = toc[1] == LAYOUT;
                    IsNotValidCrc = false;
                    try
                    {
                        foreach (Section section in Enum.GetValues(typeof(Section)))
                        {
                            ReadSection(toc, section);
                        }
                    }
                    catch (ServiceFailureException e) when (e.Info.ResultCode == ResultCode.ConfigurationCrcMismatch)
                    {
                        IsNotValidCrc = true;
                    }
                }
                else if (!status.Value)
                {
                    IsLocked = HasConfig = IsSupported = IsNotValidCrc = false;
                }
                CardPluggedIn = status.Value;
                changed = !before.SequenceEqual(new[] { CardPluggedIn, IsLocked, HasConfig, IsSupported, IsNotValidCrc });
            }
            if (changed)
            {
                CardPluggedInChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        internal byte[] ReadMemory(uint offset, uint length)
        {
            var read = new ReadService<byte[]>(ServiceType.XM_MEMORY_READ, r => r.Bytes((int)length), new GaldeNoWriter().UInt32(offset).UInt32(length).ToArray());
            read.Execute(Link);
            return read.Value;
        }

        internal void WriteMemory(uint offset, byte[] data)
        {
            new RequestService(ServiceType.XM_MEMORY_WRITE, new GaldeNoWriter().UInt32(offset).UInt32((uint)data.Length).Bytes(data).ToArray()).Execute(Link);
        }

        /// <summary>The section's bytes, null when the card has none; a wrong CRC throws.</summary>
        internal byte[] ReadSection(byte[] toc, Section section)
        {
            if (toc[1] != LAYOUT)
            {
                return null;
            }
            int entry = 4 + 12 * (int)section;
            uint length = BitConverter.ToUInt32(toc, entry + 4);
            if (length == 0)
            {
                return null;
            }
            byte[] data = ReadMemory(BitConverter.ToUInt32(toc, entry), length);
            if (XMPDevice.Crc(data) != BitConverter.ToUInt32(toc, entry + 8))
            {
                throw new ServiceFailureException(new ServiceCompletionInfo(ServiceType.XM_MEMORY_READ, ServiceCompletionType.DEVICE_FAILURE, ResultCode.ConfigurationCrcMismatch));
            }
            return data;
        }
    }

    /// <summary>
    /// The jobs on a card: read, write, lock and unlock, dump and write an image. The card
    /// (little-endian):
    /// <code>
    ///   0  1  lock: 1 while locked; the programmer then refuses writes (SetLockedState changes it)
    ///   1  1  layout: 0 for an empty card, 1 for this one; any other is not supported
    ///   4 60  table of contents: offset, length and CRC-32 of each Section (length 0: none)
    ///  64     the sections: configuration, notes, network (SC_Network_Configuration_t), passwords and
    ///         controller name (SC_DeviceConfiguration_t, each PIN digit a byte 0-9), flex block 1
    /// </code>
    /// </summary>
    public class XMPDevice
    {
        private static readonly TextKey[] _readSteps = { TextKey.XM_READ_CONFIG_DATA, TextKey.XM_READ_NOTES_DATA, TextKey.XM_READ_NETWORK_DATA, TextKey.XM_READ_PASSWORD_DATA, TextKey.XM_READ_FLEX_BLOCK_DATA };
        private static readonly TextKey[] _writeSteps = { TextKey.XM_WRITE_CONFIG_DATA, TextKey.XM_WRITE_NOTES_DATA, TextKey.XM_WRITE_NETWORK_DATA, TextKey.XM_WRITE_PASSWORD_DATA, TextKey.XM_WRITE_FLEX_BLOCK_DATA };

        internal static uint Crc(byte[] data)
        {
            return GaldeNoFrame.Crc32(data, 0, data.Length);
        }

        /// <summary>
        /// Reads the configuration on the card, with its passwords, controller name and flex
        /// block 1, and the card's network settings (null when it carries none).
        /// </summary>
        public CommProgress<Tuple<BinaryProject, SC_Network_Configuration_t?>> Read(XMProgrammer programmer)
        {
            return CommProgress<Tuple<BinaryProject, SC_Network_Configuration_t?>>.Start(p =>
            {
                p.Step(ServiceType.XM_MEMORY_READ, 5, TextVM.FromTextKey(TextKey.XM_READ_TOC));
                byte[] toc = programmer.ReadMemory(0, XMProgrammer.TOC_SIZE);
                var sections = new byte[_readSteps.Length][];
                for (int i = 0; i < sections.Length; i++)
                {
                    p.Step(ServiceType.XM_MEMORY_READ, 15 + 15 * i, TextVM.FromTextKey(_readSteps[i]));
                    sections[i] = programmer.ReadSection(toc, (XMProgrammer.Section)i);
                }
                byte[] config = sections[0], notes = sections[1], network = sections[2], passwords = sections[3], flex = sections[4];
                if (config == null || passwords == null)
                {
                    throw new ServiceFailureException(new ServiceCompletionInfo(ServiceType.XM_MEMORY_READ, ServiceCompletionType.DEVICE_FAILURE, ResultCode.ConfigurationNotReadable));
                }

                var device = new SC_DeviceConfiguration_t { Passwords = new SC_Password_t[3], PasswordPrivilege = passwords.Skip(12).Take(3).ToArray(), Device_Name = passwords.Skip(15).ToArray() };
                for (int i = 0; i < 3; i++)
                {
                    device.Passwords[i].Password = passwords.Skip(4 * i).Take(4).ToArray();
                }
                var binaryProject = new BinaryProject(config, (uint)config.Length, Crc(config), notes, (uint)notes.Length, Crc(notes), device) { HasPassword = true };
                if (flex != null)
                {
                    var block = new FlexBlock1();
                    block.SetBlock1Buffer(flex, (uint)flex.Length);
                    block.ParseBuffer();
                    binaryProject.flexBlock1 = block;
                }
                SC_Network_Configuration_t? networkConfiguration = null;
                if (network != null)
                {
                    networkConfiguration = Struct.Deserialize<SC_Network_Configuration_t>(network);
                }
                return Tuple.Create(binaryProject, networkConfiguration);
            });
        }

        /// <summary>
        /// Writes the confirmed configuration (RootVM.ModelConfirmed) with its passwords and flex
        /// block 1 (not for an SC10), and the project's network settings (when its controller has
        /// Ethernet) and controller name. The table of contents is cleared first and written last.
        /// </summary>
        public CommProgress<object> Write(XMProgrammer programmer, RootVM rootVM)
        {
            BinaryProject binaryProject = rootVM.ModelConfirmed;
            Owner ethernet = rootVM.Model.EthernetProperties;
            var passwords = new MemoryStream();
            foreach (Password password in new[] { binaryProject.User1.Password, binaryProject.User2.Password, binaryProject.User3.Password })
            {
                passwords.Write(password.PasswordBytes.Select(b => (byte)(b - '0')).ToArray(), 0, 4);
            }
            passwords.WriteByte((byte)(binaryProject.User1.RequirePasswordToViewConfiguration ? PrivilegeFlags.PRIVILEGE_READ : 0));
            passwords.WriteByte(Privileges(binaryProject.User2));
            passwords.WriteByte(Privileges(binaryProject.User3));
            byte[] name = new byte[32];
            byte[] nameText = Encoding.ASCII.GetBytes(ethernet.EthernetSettings.ControllerName ?? string.Empty);
            Array.Copy(nameText, name, Math.Min(nameText.Length, name.Length));
            passwords.Write(name, 0, name.Length);
            byte[][] sections =
            {
                binaryProject.ConfigurationToByteArray(),
                binaryProject.NotesToByteArray(),
                rootVM.Model.Modules[0].Descriptor.HasEthernet ? Payloads.NetworkSettings(ethernet) : new byte[0],
                passwords.ToArray(),
                rootVM.IsSC10 ? new byte[0] : binaryProject.flexBlock1.Block1Buffer
            };

            return CommProgress<object>.Start(p =>
            {
                p.Step(ServiceType.XM_MEMORY_WRITE, 5, TextVM.FromTextKey(TextKey.XM_INITIALIZE_CARD));
                programmer.WriteMemory(0, new byte[XMProgrammer.TOC_SIZE]);
                var toc = new GaldeNoWriter().Byte(0).Byte(XMProgrammer.LAYOUT).UInt16(0);
                uint offset = XMProgrammer.TOC_SIZE;
                for (int i = 0; i < sections.Length; i++)
                {
                    if (sections[i].Length > 0)
                    {
                        p.Step(ServiceType.XM_MEMORY_WRITE, 15 + 15 * i, TextVM.FromTextKey(_writeSteps[i]));
                        programmer.WriteMemory(offset, sections[i]);
                    }
                    toc.UInt32(offset).UInt32((uint)sections[i].Length).UInt32(Crc(sections[i]));
                    offset += (uint)sections[i].Length;
                }
                p.Step(ServiceType.XM_MEMORY_WRITE, 90, TextVM.FromTextKey(TextKey.XM_WRITE_TABLE_OF_CONTENTS));
                programmer.WriteMemory(0, toc.ToArray());
                programmer.Refresh(true);
                return null;
            });
        }

        private static byte Privileges(UserAttributes user)
        {
            return (byte)((user.AllowViewConfiguration ? PrivilegeFlags.PRIVILEGE_READ : 0)
                          | (user.AllowChangeConfiguration ? PrivilegeFlags.PRIVILEGE_WRITE : 0)
                          | (user.AllowChangeNetworkSettings ? PrivilegeFlags.PRIVILEGE_NETWORK : 0));
        }

        /// <summary>Locks the card (the programmer then refuses writes) or unlocks it.</summary>
        public CommProgress<object> SetLockedState(XMProgrammer programmer, bool locked)
        {
            return CommProgress<object>.Start(p =>
            {
                var request = new RequestService(ServiceType.XM_LOCK_WRITE, new GaldeNoWriter().Bool(locked).ToArray());
                p.Step(request.ServiceType, 10);
                request.Execute(programmer.Link);
                programmer.Refresh(true);
                return null;
            });
        }

        /// <summary>Every byte of the card.</summary>
        public CommProgress<byte[]> ReadAllData(XMProgrammer programmer)
        {
            return CommProgress<byte[]>.Start(p =>
            {
                p.Step(ServiceType.XM_MEMORY_READ, 10);
                return programmer.ReadMemory(0, programmer.Capacity);
            });
        }

        /// <summary>Writes the bytes to the card from its start.</summary>
        public CommProgress<object> WriteAllData(XMProgrammer programmer, byte[] data)
        {
            return CommProgress<object>.Start(p =>
            {
                p.Step(ServiceType.XM_MEMORY_WRITE, 10);
                programmer.WriteMemory(0, data);
                programmer.Refresh(true);
                return null;
            });
        }

        /// <summary>Puts the card's network settings into the properties.</summary>
        public void ApplyXMPNetworkSettings(Owner owner, SC_Network_Configuration_t networkConfiguration)
        {
            SC_Network_Configuration_t n = networkConfiguration;
            EthernetSettings eps = owner.EthernetSettings;
            eps.IPAddress = new IPv4Address(n.IP_Address);
            eps.SubnetMask = new IPv4Address(n.Subnet_Mask);
            eps.GatewayAddress = new IPv4Address(n.Gateway_Address);
            eps.EthernetEnabled = n.Ethernet_Enabled != 0;
            eps.LinkOption = new LinkOption(n.Link_Speed, n.Link_Duplex).LinkOptionType;
            owner.ModbusSettings.SwapCharacterBytes = n.Modbus_Swap_Bytes != 0;
            owner.ModbusSettings.NumericalFormat32Bit = (NumericalFormat32Bit)n.Modbus_Format_32Bit;
            owner.EIPPCCCSettings.SwapCharacterBytes = n.EIP_Swap_Bytes != 0;
            owner.EIPPCCCSettings.NumericalFormat32Bit = (NumericalFormat32Bit)n.EIP_Format_32Bit;
            owner.EIPPCCCSettings.StringLengthType = (StringLengthType)n.EIP_String_Length;
            owner.ActuationCode.Value = n.Actuation_Code;
            owner.NetworkTimeout.Enabled = n.Network_Timeout_Enabled != 0;
            owner.NetworkTimeout.Value = TimeSpan.FromMilliseconds(n.Network_Timeout_ms);
            eps.QuickSetIPFlag = n.QuickSet_IP != 0;
            eps.CveEnabled = n.CVE_Enabled != 0;
            eps.LveEnabled = n.LVE_Enabled != 0;
        }
    }
}
