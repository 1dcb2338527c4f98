// Stand-in for the safety controller, a device this machine lacks. See README.md, "Stand-ins".
// It answers the program's GaldeNo requests (CALVAVO.GaldeNo.GaldeNoFrame) from what it was sent;
// nothing it answers is canned.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;
using CALVAVO.Device;
using CALVAVO.GaldeNo;
using CALVAVO.Model.Services;
using CALVAVO.XM;

namespace CALVAVO.ControllerStandIn
{
    /// <summary>
    /// One controller: its model, and what it keeps from what it is sent (configuration binary and
    /// notes, passwords of users 1 to 3, network settings, controller name, flex block 1), with its
    /// fault log and configuration log. Every request is answered under one lock.
    /// </summary>
    internal partial class Controller
    {
        #region Constants

        // The rights byte of the framing: ScConfigH.PrivilegeFlags.
        private const byte RIGHT_VIEW_CONFIGURATION = (byte)ScConfigH.PrivilegeFlags.PRIVILEGE_READ;
        private const byte RIGHT_CHANGE_CONFIGURATION = (byte)ScConfigH.PrivilegeFlags.PRIVILEGE_WRITE;
        private const byte RIGHT_CHANGE_NETWORK = (byte)ScConfigH.PrivilegeFlags.PRIVILEGE_NETWORK;
        private const byte ALL_RIGHTS = RIGHT_VIEW_CONFIGURATION | RIGHT_CHANGE_CONFIGURATION | RIGHT_CHANGE_NETWORK;

        /// <summary>Stands for "user 1 only" where a right is asked for.</summary>
        private const byte USER_1_ONLY = 0;

        /// <summary>The factory passwords of users 1 to 3 (BinaryProject's defaults; "1901" is the PIN the program assumes).</summary>
        private static readonly string[] FactoryPins = { "1901", "1902", "1903" };

        // Config_Status and Config_StatusINV of a confirmed binary, at offsets 0 and 2.
        private const ushort CONFIG_CONFIRMED = 0xB59E;
        private const ushort CONFIG_CONFIRMED_INV = 0x4A61;

        private const byte FLEX_BLOCK_NUMBER = 1;

        /// <summary>Flex block 1's first byte when the user has set a network password of their own.</summary>
        private const byte NETWORK_PASSWORD_SET = 1;

        // The stand-in's firmware: one module (no expansion modules), format IDs 1 to 7 (7 is the
        // highest FeatureID a project needs, with CVE or LVE), version 1.0.0 on every micro.
        private const ushort FORMAT_ID = 7;
        private const ushort MINIMUM_FORMAT_ID = 1;
        private const ushort MAXIMUM_FORMAT_ID = 7;
        private const uint PROTOCOL_ID = 1;
        private const uint FIRMWARE_PART_NUMBER = 1;
        private static readonly SoftwareVersion FirmwareVersion = new SoftwareVersion(1, 0, 0);

        /// <summary>The SC10 family, which has no CVE or LVE.</summary>
        private const ushort SC10_MASTER_ID = 4;

        // Advanced error codes of the fault-log entries the stand-in writes (general code SYSTEM;
        // FaultLogRecord.AdvancedErrorCodeType names no code).
        private const ushort FAULT_PASSWORD_INCORRECT = 1;
        private const ushort FAULT_SYSTEM_RESET = 2;

        // READ_CONTROLLER_STATUS: no XM card is plugged in; network password default or own.
        private const byte XM_STATE_NO_CARD = 0;
        private const byte NETWORK_PASSWORD_DEFAULT = 1;
        private const byte NETWORK_PASSWORD_OWN = 2;

        /// <summary>Requests a network link may make before it has logged in.</summary>
        private static readonly ServiceType[] OpenBeforeLogin =
        {
            ServiceType.MODEL_INFORMATION_READ,
            ServiceType.NETWORK_SETTINGS_READ,
            ServiceType.READ_CONTROLLER_NAME,
            ServiceType.READ_CONTROLLER_STATUS,
            ServiceType.CONTROLLER_STATUS_READ,
            ServiceType.CONFIGURATION_CRC_READ,
            ServiceType.NETWORK_LOGIN,
            ServiceType.USER_CONFIRM
        };

        #endregion

        #region Private Members

        private class User
        {
            public string Pin;
            public bool Corporate;
            public byte Rights;
        }

        private readonly object _lock = new object();
        private readonly List<Session> _sessions = new List<Session>();

        private readonly BinaryProject _factoryDefault;

        private byte[] _configuration;
        private byte[] _notes;
        private uint _notesCRC;
        private bool _holdsFactoryDefault;

        private readonly User[] _users = new User[3];
        private bool _requirePasswordToViewConfiguration;
        private NetworkSettings _networkSettings;
        private string _controllerName;
        private byte[] _flexBlock1;

        // Oldest first; read newest first.
        private readonly List<FaultLogRecord> _faultLog = new List<FaultLogRecord>();
        private readonly List<ConfigurationLogRecord> _configurationLog = new List<ConfigurationLogRecord>();
        private ushort _nextFaultNumber = 1;
        private DateTime _startTime = DateTime.Now;

        #endregion

        #region Constructors

        /// <summary>
        /// A controller of the model, holding its family's factory default (the configuration
        /// embedded in CALVAVO.Model.Services) and the factory passwords, network settings, name and
        /// flex block. Throws ArgumentException when the program knows no such controller.
        /// </summary>
        public Controller(ModuleType model)
        {
            Model = model;
            Descriptor = FindDescriptor(model);
            if (Descriptor == null)
            {
                throw new ArgumentException("CALVAVO.Device.ModuleDescriptor has no numeric ID for " + model
                    + ", so the program could not tell the model from the model information", "model");
            }
            var family = CALVAVO.Model.ModuleDescriptor.All.FirstOrDefault(d => d.ModuleType == model && d.IsController);
            if (family == null)
            {
                throw new ArgumentException(model + " is not a controller the program knows (CALVAVO.Model.ModuleDescriptor)", "model");
            }
            MasterID = (ushort)family.MasterId;

            BinaryProject factoryDefault;
            string resource = MasterID == SC10_MASTER_ID ? "sc10factorydefault" : "xs26isdfactorydefault";
            if (!BinaryProject.ReadFactoryDefault(out factoryDefault, resource))
            {
                throw new InvalidDataException("The embedded factory default " + resource + " cannot be read");
            }
            _factoryDefault = factoryDefault;

            ResetToFactory(_factoryDefault.ConfigurationToByteArray(), _factoryDefault.NotesToByteArray(), _factoryDefault.NotesCRC);
        }

        #endregion

        #region Public Members

        public ModuleType Model { get; private set; }

        /// <summary>The entry of CALVAVO.Device.ModuleDescriptor the model information names.</summary>
        public ModuleDescriptor Descriptor { get; private set; }

        /// <summary>The controller family (CALVAVO.Model.ModuleDescriptor.MasterId): 2 SC26, 4 SC10.</summary>
        public ushort MasterID { get; private set; }

        /// <summary>The state the console shows at start.</summary>
        public string Describe()
        {
            lock (_lock)
            {
                return Descriptor.TextID + ", numeric ID " + Descriptor.NumericID + ", master ID " + MasterID
                    + ", Ethernet " + (Descriptor.HasEthernet ? "yes" : "no")
                    + Environment.NewLine + "  configuration: " + DescribeConfiguration()
                    + Environment.NewLine + "  network: " + _networkSettings
                    + Environment.NewLine + "  passwords: " + string.Join(", ", _users.Select(u => u.Pin));
            }
        }

        public void Attach(Session session)
        {
            lock (_lock)
            {
                _sessions.Add(session);
            }
        }

        /// <summary>The link has ended: its login and configuration mode go with it.</summary>
        public void Detach(Session session)
        {
            lock (_lock)
            {
                _sessions.Remove(session);
                session.Reset();
            }
        }

        /// <summary>The link was lost but may come back (serial): its login and configuration mode end.</summary>
        public void LinkLost(Session session)
        {
            lock (_lock)
            {
                session.Reset();
            }
        }

        /// <summary>
        /// Answers one request. A payload that cannot be parsed is answered with IllegalDataValue, a
        /// service the controller does not know with UnknownService; a network link that has not
        /// logged in gets AccessDenied for all but the requests open before login.
        /// </summary>
        public GaldeNoFrame Answer(Session session, GaldeNoFrame request)
        {
            lock (_lock)
            {
                var writer = new GaldeNoWriter();
                ResultCode result;
                string note = null;
                if (session.IsNetwork && session.LoginUser == 0 && !OpenBeforeLogin.Contains(request.ServiceType))
                {
                    result = ResultCode.AccessDenied;
                    note = "not logged in";
                }
                else
                {
                    try
                    {
                        result = Serve(session, request.ServiceType, new GaldeNoReader(request.Payload), writer, out note);
                    }
                    catch (EndOfStreamException)
                    {
                        result = ResultCode.IllegalDataValue;
                    }
                    catch (InvalidDataException)
                    {
                        result = ResultCode.IllegalDataValue;
                    }
                }
                Program.Log(session.Name, request.ServiceType + " -> " + result + (note != null ? " (" + note + ")" : string.Empty));
                return request.CreateAnswer(result, writer.ToArray());
            }
        }

        /// <summary>
        /// The restart after SYSTEM_RESET: the up time starts again, every link loses its login and
        /// configuration mode, and the network links are closed.
        /// </summary>
        public void Restart()
        {
            Session[] sessions;
            lock (_lock)
            {
                _startTime = DateTime.Now;
                sessions = _sessions.ToArray();
                foreach (var session in sessions)
                {
                    session.Reset();
                }
            }
            Program.Log("controller", "restarted");
            foreach (var session in sessions.Where(s => s.IsNetwork))
            {
                session.Close();
            }
        }

        #endregion

        #region Services

        private ResultCode Serve(Session session, ServiceType service, GaldeNoReader request, GaldeNoWriter answer, out string note)
        {
            note = null;
            switch (service)
            {
                case ServiceType.MODEL_INFORMATION_READ:
                    End(request);
                    return ReadModelInformation(answer);
                case ServiceType.CONFIGURATION_CRC_READ:
                    End(request);
                    answer.UInt32(ConfigurationCRC).Bool(IsConfirmed).Bool(_configuration != null);
                    return ResultCode.Success;
                case ServiceType.CONFIGURATION_FROM_CONTROLLER:
                    End(request);
                    return ReadConfiguration(answer);
                case ServiceType.CONFIGURATION_MODE_ENTER:
                    return EnterConfigurationMode(session, request, out note);
                case ServiceType.CONFIGURATION_TO_CONTROLLER:
                    return WriteConfiguration(session, request, out note);
                case ServiceType.CONFIGURATION_CONFIRM:
                    return ConfirmConfiguration(session, request, answer, out note);
                case ServiceType.CONFIGURATION_MODE_EXIT:
                    End(request);
                    session.ConfigurationUser = 0;
                    return ResultCode.Success;
                case ServiceType.USER_CONFIRM:
                    return ConfirmUser(session, request, answer, out note);
                case ServiceType.NETWORK_LOGIN:
                    return NetworkLogin(session, request, answer, out note);
                case ServiceType.PASSWORD_SETTINGS_READ:
                    End(request);
                    return ReadPasswords(answer);
                case ServiceType.PASSWORD_SETTINGS_WRITE:
                    return WritePasswords(session, request, out note);
                case ServiceType.NETWORK_SETTINGS_READ:
                    End(request);
                    _networkSettings.Write(answer);
                    return ResultCode.Success;
                case ServiceType.NETWORK_SETTINGS_WRITE:
                    return WriteNetworkSettings(session, request, out note);
                case ServiceType.READ_CONTROLLER_NAME:
                    End(request);
                    answer.Ascii(_controllerName);
                    return ResultCode.Success;
                case ServiceType.WRITE_CONTROLLER_NAME:
                    return WriteControllerName(session, request, out note);
                case ServiceType.READ_FLEX_BLOCK:
                    return ReadFlexBlock(request, answer);
                case ServiceType.WRITE_FLEX_BLOCK:
                    return WriteFlexBlock(session, request, out note);
                case ServiceType.FAULT_LOG_READ:
                    End(request);
                    return ReadFaultLog(answer);
                case ServiceType.CONFIGURATION_LOG_READ:
                    End(request);
                    return ReadConfigurationLog(answer);
                case ServiceType.CONTROLLER_STATUS_READ:
                    End(request);
                    answer.Byte((byte)ControlMode);
                    return ResultCode.Success;
                case ServiceType.READ_CONTROLLER_STATUS:
                    End(request);
                    return ReadSystemStatus(answer);
                case ServiceType.LIVE_MODE:
                    return Live(session, request, out note);
                case ServiceType.SYSTEM_RESET:
                    End(request);
                    AddFault(session, FAULT_SYSTEM_RESET);
                    session.RestartRequested = true;
                    note = "restarting";
                    return ResultCode.Success;
                default:
                    return ResultCode.UnknownService;
            }
        }

        private ResultCode ReadModelInformation(GaldeNoWriter answer)
        {
            answer.Byte(1);
            answer.Byte(0).Byte(Descriptor.NumericID).UInt16(MasterID)
                .UInt16(FORMAT_ID).UInt16(MINIMUM_FORMAT_ID).UInt16(MAXIMUM_FORMAT_ID).UInt32(PROTOCOL_ID)
                .Version(FirmwareVersion).Version(FirmwareVersion);
            answer.Version(FirmwareVersion).Version(FirmwareVersion).UInt32(FIRMWARE_PART_NUMBER)
                .Byte((byte)(_holdsFactoryDefault ? 1 : 0));
            return ResultCode.Success;
        }

        private ResultCode ReadConfiguration(GaldeNoWriter answer)
        {
            if (_configuration == null)
            {
                return ResultCode.ConfigurationNotReadable;
            }
            answer.UInt32(ConfigurationCRC).UInt32((uint)_configuration.Length).Bytes(_configuration)
                .UInt32(_notesCRC).UInt32((uint)_notes.Length).Bytes(_notes);
            return ResultCode.Success;
        }

        private ResultCode EnterConfigurationMode(Session session, GaldeNoReader request, out string note)
        {
            string pin = request.Pin();
            End(request);
            int user = UserOf(pin);
            if (user == 0)
            {
                AddFault(session, FAULT_PASSWORD_INCORRECT);
                note = "wrong PIN";
                return ResultCode.PasswordIncorrect;
            }
            session.ConfigurationUser = user;
            note = "user " + user;
            return ResultCode.Success;
        }

        /// <summary>
        /// Keeps the binary and notes as sent. With the factory flag the controller resets to its
        /// factory state around that binary.
        /// </summary>
        private ResultCode WriteConfiguration(Session session, GaldeNoReader request, out string note)
        {
            note = null;
            ResultCode allowed = Allowed(session, RIGHT_CHANGE_CONFIGURATION);
            if (allowed != ResultCode.Success)
            {
                return allowed;
            }

            bool factoryDefault = (request.Byte() & 1) != 0;
            uint configurationCRC = request.UInt32();
            uint configurationSize = request.UInt32();
            if (configurationSize > request.Remaining)
            {
                return ResultCode.ConfigurationSizeMismatch;
            }
            byte[] configuration = request.Bytes((int)configurationSize);
            uint notesCRC = request.UInt32();
            uint notesSize = request.UInt32();
            if (notesSize != request.Remaining)
            {
                return ResultCode.ConfigurationSizeMismatch;
            }
            byte[] notes = request.Bytes((int)notesSize);
            if (Crc32(configuration) != configurationCRC)
            {
                return ResultCode.ConfigurationCrcMismatch;
            }

            if (factoryDefault)
            {
                ResetToFactory(configuration, notes, notesCRC);
                note = "factory reset";
            }
            else
            {
                _configuration = configuration;
                _notes = notes;
                _notesCRC = notesCRC;
                _holdsFactoryDefault = false;
                note = "configuration written";
            }
            AddConfigurationLog((byte)session.ConfigurationUser);
            note += ": " + DescribeConfiguration();
            return ResultCode.Success;
        }

        /// <summary>Marks the binary confirmed in its header, once the CRC the user saw matches.</summary>
        private ResultCode ConfirmConfiguration(Session session, GaldeNoReader request, GaldeNoWriter answer, out string note)
        {
            note = null;
            ResultCode allowed = Allowed(session, RIGHT_CHANGE_CONFIGURATION);
            if (allowed != ResultCode.Success)
            {
                return allowed;
            }
            uint confirmedCRC = request.UInt32();
            End(request);
            if (_configuration == null)
            {
                return ResultCode.ConfigurationNotReadable;
            }
            if (confirmedCRC != ConfigurationCRC || _configuration.Length < 4)
            {
                return ResultCode.ConfigurationCrcMismatch;
            }

            BitConverter.GetBytes(CONFIG_CONFIRMED).CopyTo(_configuration, 0);
            BitConverter.GetBytes(CONFIG_CONFIRMED_INV).CopyTo(_configuration, 2);
            AddConfigurationLog((byte)session.ConfigurationUser);
            answer.UInt32(ConfigurationCRC);
            note = "configuration confirmed: " + DescribeConfiguration();
            return ResultCode.Success;
        }

        private ResultCode ConfirmUser(Session session, GaldeNoReader request, GaldeNoWriter answer, out string note)
        {
            string pin = request.Pin();
            End(request);
            int user = UserOf(pin);
            if (user == 0)
            {
                AddFault(session, FAULT_PASSWORD_INCORRECT);
                note = "wrong PIN";
                return ResultCode.PasswordIncorrect;
            }
            answer.Byte((byte)user).Byte(RightsOf(user));
            note = "user " + user;
            return ResultCode.Success;
        }

        /// <summary>LOGIN (0) with the SHA-256 of a user's PIN, or LOGOUT (1).</summary>
        private ResultCode NetworkLogin(Session session, GaldeNoReader request, GaldeNoWriter answer, out string note)
        {
            note = null;
            byte mode = request.Byte();
            if (mode == 1)
            {
                End(request);
                session.Reset();
                answer.Byte(0).Byte(0);
                note = "logged out";
                return ResultCode.Success;
            }
            if (mode != 0)
            {
                return ResultCode.IllegalParameter;
            }

            byte[] hash = request.Bytes(32);
            End(request);
            int user = 0;
            using (var sha = SHA256.Create())
            {
                for (int index = 0; index < _users.Length && user == 0; index++)
                {
                    if (sha.ComputeHash(Encoding.ASCII.GetBytes(_users[index].Pin)).SequenceEqual(hash))
                    {
                        user = index + 1;
                    }
                }
            }
            if (user == 0)
            {
                AddFault(session, FAULT_PASSWORD_INCORRECT);
                note = "wrong password";
                return ResultCode.PasswordIncorrect;
            }
            session.LoginUser = user;
            answer.Byte((byte)user).Byte(RightsOf(user));
            note = "user " + user;
            return ResultCode.Success;
        }

        private ResultCode ReadPasswords(GaldeNoWriter answer)
        {
            for (int index = 0; index < _users.Length; index++)
            {
                User user = _users[index];
                // User 1 has every right; its byte says whether viewing the configuration needs a password.
                byte rights = index == 0 ? (byte)(_requirePasswordToViewConfiguration ? 1 : 0) : user.Rights;
                answer.Bytes(Encoding.ASCII.GetBytes(user.Pin)).Bool(user.Corporate).Byte(rights);
            }
            return ResultCode.Success;
        }

        private ResultCode WritePasswords(Session session, GaldeNoReader request, out string note)
        {
            note = null;
            ResultCode allowed = Allowed(session, USER_1_ONLY);
            if (allowed != ResultCode.Success)
            {
                return allowed;
            }
            var users = new User[_users.Length];
            for (int index = 0; index < users.Length; index++)
            {
                users[index] = new User { Pin = request.Pin(), Corporate = request.Bool(), Rights = request.Byte() };
                if (!users[index].Pin.All(char.IsDigit))
                {
                    return ResultCode.IllegalDataValue;
                }
            }
            End(request);

            _requirePasswordToViewConfiguration = (users[0].Rights & 1) != 0;
            users[0].Rights = ALL_RIGHTS;
            for (int index = 1; index < users.Length; index++)
            {
                users[index].Rights &= ALL_RIGHTS;
            }
            Array.Copy(users, _users, users.Length);
            note = "passwords " + string.Join(", ", _users.Select(u => u.Pin));
            return ResultCode.Success;
        }

        private ResultCode WriteNetworkSettings(Session session, GaldeNoReader request, out string note)
        {
            note = null;
            ResultCode allowed = Allowed(session, RIGHT_CHANGE_NETWORK);
            if (allowed != ResultCode.Success)
            {
                return allowed;
            }
            NetworkSettings settings = NetworkSettings.Read(request);
            End(request);
            _networkSettings = settings;
            note = settings.ToString();
            return ResultCode.Success;
        }

        private ResultCode WriteControllerName(Session session, GaldeNoReader request, out string note)
        {
            note = null;
            ResultCode allowed = Allowed(session, RIGHT_CHANGE_NETWORK);
            if (allowed != ResultCode.Success)
            {
                return allowed;
            }
            string name = request.Ascii();
            End(request);
            if (name.Length > 32)
            {
                return ResultCode.IllegalDataValue;
            }
            _controllerName = name;
            note = "\"" + name + "\"";
            return ResultCode.Success;
        }

        private ResultCode ReadFlexBlock(GaldeNoReader request, GaldeNoWriter answer)
        {
            byte block = request.Byte();
            End(request);
            if (block != FLEX_BLOCK_NUMBER)
            {
                return ResultCode.IllegalParameter;
            }
            answer.Byte(FLEX_BLOCK_NUMBER).UInt16((ushort)_flexBlock1.Length).UInt32(Crc32(_flexBlock1)).Bytes(_flexBlock1);
            return ResultCode.Success;
        }

        private ResultCode WriteFlexBlock(Session session, GaldeNoReader request, out string note)
        {
            note = null;
            ResultCode allowed = Allowed(session, USER_1_ONLY);
            if (allowed != ResultCode.Success)
            {
                return allowed;
            }
            byte block = request.Byte();
            ushort size = request.UInt16();
            uint crc = request.UInt32();
            if (block != FLEX_BLOCK_NUMBER || size != FlexBlock1.FLEX_BLOCK_1_SIZE)
            {
                return ResultCode.IllegalParameter;
            }
            byte[] data = request.Bytes(size);
            End(request);
            if (Crc32(data) != crc)
            {
                return ResultCode.ConfigurationCrcMismatch;
            }
            _flexBlock1 = data;
            note = "network password " + (_flexBlock1[0] == NETWORK_PASSWORD_SET ? "of the user's own" : "default");
            return ResultCode.Success;
        }

        private ResultCode ReadFaultLog(GaldeNoWriter answer)
        {
            answer.UInt16((ushort)_faultLog.Count);
            for (int index = _faultLog.Count - 1; index >= 0; index--)
            {
                _faultLog[index].Write(answer);
            }
            return ResultCode.Success;
        }

        private ResultCode ReadConfigurationLog(GaldeNoWriter answer)
        {
            answer.UInt16((ushort)_configurationLog.Count);
            for (int index = _configurationLog.Count - 1; index >= 0; index--)
            {
                _configurationLog[index].Order = (ushort)(_configurationLog.Count - index);
                _configurationLog[index].Write(answer);
            }
            return ResultCode.Success;
        }

        /// <summary>
        /// No XM card; the network password is the user's own when flex block 1 says so; profile
        /// bit 0 when Ethernet is on and the family has CVE and LVE.
        /// </summary>
        private ResultCode ReadSystemStatus(GaldeNoWriter answer)
        {
            bool ownNetworkPassword = _flexBlock1[0] == NETWORK_PASSWORD_SET;
            bool cveLvePossible = _networkSettings.EthernetEnabled && MasterID != SC10_MASTER_ID;
            new DataCmdGSS
            {
                XMState = XM_STATE_NO_CARD,
                passwordSecured = ownNetworkPassword ? NETWORK_PASSWORD_OWN : NETWORK_PASSWORD_DEFAULT,
                ProfileFlags = (ushort)(cveLvePossible ? 1 : 0)
            }.Write(answer);
            return ResultCode.Success;
        }

        #endregion

        #region Helpers

        private uint ConfigurationCRC
        {
            get { return _configuration == null ? 0 : Crc32(_configuration); }
        }

        private bool IsConfirmed
        {
            get
            {
                return _configuration != null && _configuration.Length >= 4
                    && BitConverter.ToUInt16(_configuration, 0) == CONFIG_CONFIRMED
                    && BitConverter.ToUInt16(_configuration, 2) == CONFIG_CONFIRMED_INV;
            }
        }

        /// <summary>Configuration mode while a link is in it, else running.</summary>
        private ControlModeType ControlMode
        {
            get
            {
                return _sessions.Any(s => s.ConfigurationUser != 0) ? ControlModeType.CONFIGURATION_MODE : ControlModeType.NORMAL;
            }
        }

        private static uint Crc32(byte[] data)
        {
            return GaldeNoFrame.Crc32(data, 0, data.Length);
        }

        /// <summary>A request must end where its payload ends.</summary>
        private static void End(GaldeNoReader request)
        {
            if (request.Remaining != 0)
            {
                throw new InvalidDataException("Request payload too long");
            }
        }

        /// <summary>Whether the link's user in configuration mode has the right (USER_1_ONLY: is user 1).</summary>
        private ResultCode Allowed(Session session, byte right)
        {
            if (session.ConfigurationUser == 0)
            {
                return ResultCode.ConfigurationModeExpected;
            }
            bool allowed = right == USER_1_ONLY ? session.ConfigurationUser == 1 : (RightsOf(session.ConfigurationUser) & right) != 0;
            return allowed ? ResultCode.Success : ResultCode.AccessDenied;
        }

        /// <summary>The user (1 to 3) whose PIN this is, or 0.</summary>
        private int UserOf(string pin)
        {
            for (int index = 0; index < _users.Length; index++)
            {
                if (_users[index].Pin == pin)
                {
                    return index + 1;
                }
            }
            return 0;
        }

        private byte RightsOf(int user)
        {
            return _users[user - 1].Rights;
        }

        /// <summary>
        /// The factory state around a factory configuration: passwords, network settings (those of
        /// the embedded factory default), name and flex block 1 as they leave the factory. The
        /// fault log and configuration log are kept.
        /// </summary>
        private void ResetToFactory(byte[] configuration, byte[] notes, uint notesCRC)
        {
            _configuration = configuration;
            _notes = notes;
            _notesCRC = notesCRC;
            _holdsFactoryDefault = true;
            for (int index = 0; index < _users.Length; index++)
            {
                _users[index] = new User { Pin = FactoryPins[index], Corporate = false, Rights = ALL_RIGHTS };
            }
            _requirePasswordToViewConfiguration = false;
            _networkSettings = NetworkSettings.FromProperties(_factoryDefault.EthernetProperties);
            _controllerName = string.Empty;
            _flexBlock1 = new byte[FlexBlock1.FLEX_BLOCK_1_SIZE];
        }

        private void AddFault(Session session, ushort advancedErrorCode)
        {
            _faultLog.Add(new FaultLogRecord
            {
                FaultNumber = _nextFaultNumber++,
                Time = TimeSpan.FromSeconds(Math.Floor((DateTime.Now - _startTime).TotalSeconds)),
                GeneralErrorCode = FaultLogRecord.GeneralErrorCodeType.SYSTEM,
                AdvancedErrorCode = (FaultLogRecord.AdvancedErrorCodeType)advancedErrorCode,
                ObjectIndex = 0,
                SourceID = (byte)session.Kind
            });
        }

        /// <summary>The configuration now held becomes the active entry of the configuration log.</summary>
        private void AddConfigurationLog(byte user)
        {
            foreach (var entry in _configurationLog)
            {
                entry.Active = false;
            }
            DateTime now = DateTime.Now;
            _configurationLog.Add(new ConfigurationLogRecord
            {
                CRC = ConfigurationCRC,
                UserNumber = user,
                // The log keeps whole seconds, as it sends them.
                DateTime = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second),
                Active = true,
                ConfigurationName = ConfigurationName()
            });
        }

        /// <summary>
        /// The configuration name inside the binary (its project XML, as the converter library
        /// gives it back), at most 32 characters; empty when the binary does not carry one.
        /// </summary>
        private string ConfigurationName()
        {
            try
            {
                byte[] xml = ConfigurationXml();
                if (xml == null)
                {
                    return string.Empty;
                }
                XDocument document = XDocument.Parse(Encoding.GetEncoding("iso-8859-1").GetString(xml));
                XElement name = document.Descendants("Property").FirstOrDefault(p => (string)p.Attribute("Type") == "ConfigurationName");
                string value = name == null ? string.Empty : name.Value;
                return value.Length > 32 ? value.Substring(0, 32) : value;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>The project XML inside the binary, as the converter library gives it back; null when it gives none.</summary>
        private byte[] ConfigurationXml()
        {
            var xml = new byte[1000000];
            int length = XS26InteropLibrary.BinaryToXML(_configuration, (uint)_configuration.Length, _notes, (uint)_notes.Length, ref xml, (uint)xml.Length);
            if (length <= 0)
            {
                return null;
            }
            Array.Resize(ref xml, length);
            return xml;
        }

        private string DescribeConfiguration()
        {
            return "CRC 0x" + ConfigurationCRC.ToString("X8") + ", " + _configuration.Length + " bytes, "
                + (IsConfirmed ? "confirmed" : "unconfirmed") + (_holdsFactoryDefault ? ", factory default" : string.Empty);
        }

        private static ModuleDescriptor FindDescriptor(ModuleType model)
        {
            for (int numericID = 1; numericID <= byte.MaxValue; numericID++)
            {
                ModuleDescriptor descriptor = ModuleDescriptor.LookupDescriptor((byte)numericID);
                if (descriptor != null && descriptor.ModuleType == model)
                {
                    return descriptor;
                }
            }
            return null;
        }

        #endregion
    }
}
