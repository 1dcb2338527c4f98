using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using CALVAVO.Device;
using CALVAVO.GaldeNo;
using CALVAVO.Model.Services;

namespace CALVAVO.ViewModel.Communication
{
    #region Result services

    /// <summary>
    /// The controller's model information (MODEL_INFORMATION_READ): its base module and
    /// expansion modules, the versions of its micros C and D, its firmware part number, and whether
    /// it holds its factory default configuration. Master ID and Ethernet come from the base module.
    /// </summary>
    public class ReadModelInformationService : BaseService
    {
        /// <summary>The base module's master ID that marks an SC10, which has no CVE or LVE.</summary>
        public const ushort SC10_MASTER_ID = 4;

        private readonly List<ModuleInformation> _expansionModules = new List<ModuleInformation>();

        public ReadModelInformationService() : base(ServiceType.MODEL_INFORMATION_READ)
        {
        }

        public ModuleInformation BaseModuleInformation { get; private set; }

        /// <summary>The modules after the base, in their order.</summary>
        public IEnumerable<ModuleInformation> ExpansionModules
        {
            get { return _expansionModules; }
        }

        public uint MasterID
        {
            get { return BaseModuleInformation == null ? 0u : BaseModuleInformation.MasterID; }
        }

        public SoftwareVersion MicroCVersion { get; private set; }

        public SoftwareVersion MicroDVersion { get; private set; }

        public uint FirmwarePartNumber { get; private set; }

        public bool HasEthernet
        {
            get { return BaseModuleInformation != null && BaseModuleInformation.ModuleDescriptor != null && BaseModuleInformation.ModuleDescriptor.HasEthernet; }
        }

        public bool IsfactoryDefaultConfig { get; private set; }

        protected override void ReadAnswer(GaldeNoReader reader)
        {
            int count = reader.Byte();
            _expansionModules.Clear();
            for (int index = 0; index < count; index++)
            {
                byte moduleIndex = reader.Byte();
                ModuleDescriptor descriptor = ModuleDescriptor.LookupDescriptor(reader.Byte());
                ushort masterID = reader.UInt16();
                ushort formatID = reader.UInt16();
                ushort minimumFormatID = reader.UInt16();
                ushort maximumFormatID = reader.UInt16();
                uint protocolID = reader.UInt32();
                SoftwareVersion microA = reader.Version();
                SoftwareVersion microB = reader.Version();
                var module = new ModuleInformation(moduleIndex, descriptor, masterID, formatID, minimumFormatID, maximumFormatID, protocolID,
                                                   microA.MajorVersion, microA.MinorVersion, microA.BuildCode,
                                                   microB.MajorVersion, microB.MinorVersion, microB.BuildCode);
                if (index == 0)
                {
                    BaseModuleInformation = module;
                }
                else
                {
                    _expansionModules.Add(module);
                }
            }
            MicroCVersion = reader.Version();
            MicroDVersion = reader.Version();
            FirmwarePartNumber = reader.UInt32();
            IsfactoryDefaultConfig = (reader.Byte() & 1) != 0;
        }
    }

    /// <summary>
    /// What the controller tells about the configuration it holds (CONFIGURATION_CRC_READ): the
    /// CRC-32 of the whole binary, whether it is confirmed, and whether it can be read back.
    /// </summary>
    public class ReadConfigCRCService : BaseService
    {
        public ReadConfigCRCService() : base(ServiceType.CONFIGURATION_CRC_READ)
        {
        }

        public uint CRC { get; private set; }

        public bool Confirmed { get; private set; }

        public bool Readable { get; private set; }

        protected override void ReadAnswer(GaldeNoReader reader)
        {
            CRC = reader.UInt32();
            Confirmed = reader.Bool();
            Readable = reader.Bool();
        }
    }

    /// <summary>
    /// Flex block 1 as read from the controller (READ_FLEX_BLOCK): its bytes and what the
    /// controller told about it.
    /// </summary>
    public class ReadFlexBlocksService : BaseService
    {
        public const byte FLEX_BLOCK_1 = 1;

        public ReadFlexBlocksService() : base(ServiceType.READ_FLEX_BLOCK)
        {
        }

        public byte[] FlexBlock { get; private set; }

        public FlexBlockInfo FBlockInfo { get; private set; }

        protected override byte[] CreateRequest()
        {
            return new GaldeNoWriter().Byte(FLEX_BLOCK_1).ToArray();
        }

        protected override void ReadAnswer(GaldeNoReader reader)
        {
            // The block's number, its size and its CRC-32, then its bytes.
            reader.Byte();
            ushort size = reader.UInt16();
            reader.UInt32();
            FlexBlock = reader.Bytes(size);
            FBlockInfo = new FlexBlockInfo();
        }
    }

    /// <summary>
    /// A configuration read from the controller (CONFIGURATION_FROM_CONTROLLER).
    /// </summary>
    internal class ConfigurationFromControllerService : BaseService
    {
        public ConfigurationFromControllerService() : base(ServiceType.CONFIGURATION_FROM_CONTROLLER)
        {
        }

        public ConfigReadFromControllerService Configuration { get; private set; }

        protected override void ReadAnswer(GaldeNoReader reader)
        {
            var configuration = new ConfigReadFromControllerService();
            configuration.ConfigurationCRC = reader.UInt32();
            configuration.ConfigurationBufferSize = reader.UInt32();
            configuration.ConfigurationBuffer = reader.Bytes((int)configuration.ConfigurationBufferSize);
            configuration.NotesCRC = reader.UInt32();
            configuration.NotesBufferSize = reader.UInt32();
            configuration.NotesBuffer = reader.Bytes((int)configuration.NotesBufferSize);
            Configuration = configuration;
        }
    }

    /// <summary>A request that sends data and gets nothing back but its result.</summary>
    internal class RequestService : BaseService
    {
        private readonly byte[] _payload;

        public RequestService(ServiceType serviceType, byte[] payload = null) : base(serviceType)
        {
            _payload = payload ?? new byte[0];
        }

        protected override byte[] CreateRequest()
        {
            return _payload;
        }
    }

    /// <summary>A request whose answer is read into a value of the program's own types.</summary>
    internal class ReadService<T> : BaseService
    {
        private readonly Func<GaldeNoReader, T> _read;
        private readonly byte[] _payload;

        public ReadService(ServiceType serviceType, Func<GaldeNoReader, T> read, byte[] payload = null) : base(serviceType)
        {
            _read = read;
            _payload = payload ?? new byte[0];
        }

        public T Value { get; private set; }

        protected override byte[] CreateRequest()
        {
            return _payload;
        }

        protected override void ReadAnswer(GaldeNoReader reader)
        {
            Value = _read(reader);
        }
    }

    #endregion

    #region Users and logins

    /// <summary>Who a password belongs to: user 1 (USER, the master user), user 2 or user 3.</summary>
    public enum AUTH_USER
    {
        NONE,
        USER,
        USER2,
        USER3
    }

    /// <summary>What a network login does: LOGIN opens the session with a password's hash, LOGOUT ends it.</summary>
    public enum NetworkLoginMode
    {
        LOGIN,
        LOGOUT
    }

    /// <summary>
    /// What a password prompt asks the password for; several are combined with |.
    /// </summary>
    [Flags]
    public enum PasswordDemandType
    {
        VIEW_CONFIG = 1,
        DEMAND_USER1 = 2,
        CHANGE_CONFIG = 4,
        CHANGE_NETWORK_SETTINGS = 8,
        RESET_FACTORY_DEFAULT = 16
    }

    /// <summary>
    /// The user a password belongs to and that user's rights, as the controller answers them. User
    /// 1 has every right.
    /// </summary>
    public abstract class UserRightsService : BaseService
    {
        private const byte RIGHT_VIEW = 0x01;
        private const byte RIGHT_CHANGE_CONFIGURATION = 0x02;
        private const byte RIGHT_CHANGE_NETWORK = 0x04;

        protected UserRightsService(ServiceType serviceType) : base(serviceType)
        {
        }

        public AUTH_USER AuthUser { get; private set; }

        public bool CanViewConfiguration { get; private set; }

        public bool CanChangeConfiguration { get; private set; }

        public bool CanChangeNetworkSettings { get; private set; }

        protected override void ReadAnswer(GaldeNoReader reader)
        {
            AuthUser = (AUTH_USER)reader.Byte();
            byte rights = reader.Byte();
            CanViewConfiguration = (rights & RIGHT_VIEW) != 0;
            CanChangeConfiguration = (rights & RIGHT_CHANGE_CONFIGURATION) != 0;
            CanChangeNetworkSettings = (rights & RIGHT_CHANGE_NETWORK) != 0;
        }
    }

    /// <summary>
    /// A login over the network (NETWORK_LOGIN) with the hash of a user's password (ComputeHash);
    /// the controller answers whose password it is.
    /// </summary>
    public class NetworkLoginService : UserRightsService
    {
        private readonly NetworkLoginMode _mode;
        private readonly byte[] _hash;

        public NetworkLoginService(NetworkLoginMode mode, byte[] hash) : base(ServiceType.NETWORK_LOGIN)
        {
            _mode = mode;
            _hash = hash ?? new byte[0];
        }

        /// <summary>The hash a login sends for a password: SHA-256 of its ASCII text.</summary>
        public static byte[] ComputeHash(string password)
        {
            using (var sha = SHA256.Create())
            {
                return sha.ComputeHash(Encoding.ASCII.GetBytes(password ?? string.Empty));
            }
        }

        protected override byte[] CreateRequest()
        {
            var writer = new GaldeNoWriter().Byte((byte)_mode);
            if (_mode == NetworkLoginMode.LOGIN)
            {
                writer.Bytes(_hash);
            }
            return writer.ToArray();
        }
    }

    /// <summary>
    /// A check of a user's password (USER_CONFIRM), over any link; the controller answers whose
    /// password it is, and nothing else changes.
    /// </summary>
    public class UserConfirmService : UserRightsService
    {
        private readonly string _password;

        public UserConfirmService(string password) : base(ServiceType.USER_CONFIRM)
        {
            _password = password;
        }

        protected override byte[] CreateRequest()
        {
            return new GaldeNoWriter().Pin(_password).ToArray();
        }
    }

    #endregion
}
