/*
 * Builds and parses the byte payloads of controller requests with GaldeNoWriter and GaldeNoReader.
 * Each writer method appends its fields in a fixed order, and the matching reader method must
 * consume them in exactly that order and width, because nothing in the stream marks where a field
 * starts. Network settings are read into the owner that Project.DefaultEthernetProperties returns,
 * so any field outside the payload keeps the value that owner holds. Password rights travel as bit
 * flags, one byte per user, and configurations carry each block's CRC and length ahead of its
 * data.
 */
using System;
using System.Text;
using CALVAVO.Device;
using CALVAVO.GaldeNo;
using CALVAVO.Model;
using CALVAVO.Model.Property;
using CALVAVO.Model.Services;
using CALVAVO.Networking;

namespace CALVAVO.ViewModel.Communication
{
    /// <summary>
    /// The payloads of the controller requests that carry the program's own types: network
    /// settings, passwords, configurations (the layouts GaldeNoFrame's services name).
    /// </summary>
    internal static class Payloads
    {
        #region Network settings

        /// <summary>The 32 bytes of NETWORK_SETTINGS_READ / _WRITE.</summary>
        public static byte[] NetworkSettings(Owner owner)
        {
            EthernetSettings eps = owner.EthernetSettings;
            // Any field added, removed or reordered here must change the same way in
            // ReadNetworkSettings. The timeout is cast from TotalMilliseconds to int, which drops
            // the fraction, so 1500.7 ms is sent as 1500.
            var writer = new GaldeNoWriter()
                .Bytes(eps.IPAddress.AddressBytes)
                .Bytes(eps.SubnetMask.AddressBytes)
                .Bytes(eps.GatewayAddress.AddressBytes)
                .Bool(eps.EthernetEnabled)
                .Bytes(new LinkOption(eps.LinkOption).SerializeToByteArray())
                .Bool(owner.ModbusSettings.SwapCharacterBytes)
                .Byte((byte)owner.ModbusSettings.NumericalFormat32Bit)
                .Bool(owner.EIPPCCCSettings.SwapCharacterBytes)
                .Byte((byte)owner.EIPPCCCSettings.NumericalFormat32Bit)
                .Byte((byte)owner.EIPPCCCSettings.StringLengthType)
                .Int32(owner.ActuationCode.Value)
                .Bool(owner.NetworkTimeout.Enabled)
                .Int32((int)owner.NetworkTimeout.Value.TotalMilliseconds)
                .Bool(eps.QuickSetIPFlag)
                .Bool(eps.CveEnabled)
                .Bool(eps.LveEnabled);
            return writer.ToArray();
        }

        /// <summary>Network properties from the 32 bytes; the controller name is left empty.</summary>
        public static Owner ReadNetworkSettings(GaldeNoReader reader)
        {
            // Fields are filled into this default owner, so anything the payload does not carry
            // stays as the default gives it.
            Owner owner = Project.DefaultEthernetProperties;
            EthernetSettings eps = owner.EthernetSettings;
            eps.IPAddress = new IPv4Address(reader.Bytes(4));
            eps.SubnetMask = new IPv4Address(reader.Bytes(4));
            eps.GatewayAddress = new IPv4Address(reader.Bytes(4));
            eps.EthernetEnabled = reader.Bool();
            // The link option takes two bytes on the read side, passed to the LinkOption
            // constructor in stream order.
            eps.LinkOption = new LinkOption(reader.Byte(), reader.Byte()).LinkOptionType;
            owner.ModbusSettings.SwapCharacterBytes = reader.Bool();
            owner.ModbusSettings.NumericalFormat32Bit = (NumericalFormat32Bit)reader.Byte();
            owner.EIPPCCCSettings.SwapCharacterBytes = reader.Bool();
            owner.EIPPCCCSettings.NumericalFormat32Bit = (NumericalFormat32Bit)reader.Byte();
            owner.EIPPCCCSettings.StringLengthType = (StringLengthType)reader.Byte();
            owner.ActuationCode.Value = reader.Int32();
            owner.NetworkTimeout.Enabled = reader.Bool();
            // Whole milliseconds only; the writer already dropped any fraction.
            owner.NetworkTimeout.Value = TimeSpan.FromMilliseconds(reader.Int32());
            eps.QuickSetIPFlag = reader.Bool();
            eps.CveEnabled = reader.Bool();
            eps.LveEnabled = reader.Bool();
            return owner;
        }

        #endregion

        #region Passwords

        /// <summary>
        /// Bit flags that are ORed into the single rights byte written after each password.
        /// </summary>
        private const byte RIGHT_VIEW = 0x01;
        private const byte RIGHT_CHANGE_CONFIGURATION = 0x02;
        private const byte RIGHT_CHANGE_NETWORK = 0x04;

        /// <summary>The 18 bytes of PASSWORD_SETTINGS_WRITE for users 1 to 3.</summary>
        public static byte[] PasswordSettings(MasterUserAttributes user1, UserAttributes user2, UserAttributes user3)
        {
            var writer = new GaldeNoWriter();
            // User 1 uses only the lowest bit, and there it means a password is required to view
            // the configuration. For users 2 and 3 the same bit means viewing is allowed.
            WritePassword(writer, user1.Password, (byte)(user1.RequirePasswordToViewConfiguration ? RIGHT_VIEW : 0));
            WritePassword(writer, user2.Password, Rights(user2));
            WritePassword(writer, user3.Password, Rights(user3));
            return writer.ToArray();
        }

        public static byte[] PasswordSettings(ReadPasswordSettingsService passwords)
        {
            return PasswordSettings(passwords.User1, passwords.User2, passwords.User3);
        }

        /// <summary>The passwords of users 1 to 3 from PASSWORD_SETTINGS_READ.</summary>
        public static ReadPasswordSettingsService ReadPasswordSettings(GaldeNoReader reader)
        {
            var passwords = new ReadPasswordSettingsService();
            // User 1 is read apart from users 2 and 3 because only the view bit is taken from its
            // rights byte, and with the inverted meaning described in PasswordSettings.
            byte rights = ReadPassword(reader, passwords.User1.Password);
            passwords.User1.RequirePasswordToViewConfiguration = (rights & RIGHT_VIEW) != 0;
            ReadUser(reader, passwords.User2);
            ReadUser(reader, passwords.User3);
            return passwords;
        }

        private static byte Rights(UserAttributes user)
        {
            // For example, a user allowed to view and to change network settings, but not the
            // configuration, gets 0x01 | 0x04 = 0x05.
            return (byte)((user.AllowViewConfiguration ? RIGHT_VIEW : 0)
                          | (user.AllowChangeConfiguration ? RIGHT_CHANGE_CONFIGURATION : 0)
                          | (user.AllowChangeNetworkSettings ? RIGHT_CHANGE_NETWORK : 0));
        }

        private static void WritePassword(GaldeNoWriter writer, Password password, byte rights)
        {
            // Each user is written as the password bytes, then a flag for a corporate password,
            // then the rights byte. ReadPassword reads them back in this order.
            writer.Bytes(password.PasswordBytes).Bool(password.IsCorporatePassword).Byte(rights);
        }

        private static byte ReadPassword(GaldeNoReader reader, Password password)
        {
            // The password is read as a fixed number of ASCII bytes, exactly PASSWORD_SIZE_BYTES
            // long.
            string digits = Encoding.ASCII.GetString(reader.Bytes((int)Password.PASSWORD_SIZE_BYTES));
            bool corporate = reader.Bool();
            // A corporate password is marked by appending "*" to its digits, so the flag survives
            // in the string value.
            password.Value = corporate ? digits + "*" : digits;
            // The rights byte is returned rather than applied here, because users 1 and 2-3 decode
            // it differently.
            return reader.Byte();
        }

        private static void ReadUser(GaldeNoReader reader, UserAttributes user)
        {
            byte rights = ReadPassword(reader, user.Password);
            user.AllowViewConfiguration = (rights & RIGHT_VIEW) != 0;
            user.AllowChangeConfiguration = (rights & RIGHT_CHANGE_CONFIGURATION) != 0;
            user.AllowChangeNetworkSettings = (rights & RIGHT_CHANGE_NETWORK) != 0;
        }

        #endregion

        #region Configuration

        private const byte CONFIGURATION_FACTORY_DEFAULT = 0x01;

        /// <summary>CONFIGURATION_TO_CONTROLLER: the binary and notes of the project with their CRCs.</summary>
        public static byte[] Configuration(BinaryProject binaryProject, bool factoryDefault)
        {
            // Both blocks are serialized first, because their lengths must be written ahead of
            // their bytes.
            byte[] configuration = binaryProject.ConfigurationToByteArray();
            byte[] notes = binaryProject.NotesToByteArray();
            // Layout: the factory-default flag byte, then for the configuration and then the
            // notes, a CRC, a 32-bit length and the bytes themselves.
            return new GaldeNoWriter()
                .Byte((byte)(factoryDefault ? CONFIGURATION_FACTORY_DEFAULT : 0))
                .UInt32(binaryProject.ConfigurationCRC)
                .UInt32((uint)configuration.Length)
                .Bytes(configuration)
                .UInt32(binaryProject.NotesCRC)
                .UInt32((uint)notes.Length)
                .Bytes(notes)
                .ToArray();
        }

        /// <summary>READ_FLEX_BLOCK's answer and WRITE_FLEX_BLOCK's request for flex block 1.</summary>
        public static byte[] FlexBlock1(byte[] block)
        {
            // The block is prefixed with the flex block 1 identifier, a 16-bit length and a CRC32
            // computed by GaldeNoFrame over the whole block.
            return new GaldeNoWriter()
                .Byte(ReadFlexBlocksService.FLEX_BLOCK_1)
                .UInt16((ushort)block.Length)
                .UInt32(GaldeNoFrame.Crc32(block, 0, block.Length))
                .Bytes(block)
                .ToArray();
        }

        #endregion
    }
}
