using System;
using CALVAVO.Device;
using CALVAVO.GaldeNo;
using CALVAVO.Networking;
using Xunit;

namespace CALVAVO.Tests.Common
{
    public class DeviceValuesTests
    {
        [Fact]
        public void IPv4AddressTextRoundTripsAndItsValidityRulesHold()
        {
            var address = new IPv4Address { Text = "10.1.2.254" };
            Assert.Equal(0x0A0102FEu, address.AsUINT);
            Assert.Equal("10.1.2.254", new IPv4Address(0x0A0102FEu).Text);
            Assert.True(address.DoesMatch(new IPv4Address(10, 1, 2, 254)));

            Assert.Throws<ArgumentOutOfRangeException>(() => address.Text = "10.1.2.256");
            Assert.Throws<Exception>(() => address.Text = "10.1.2");
            Assert.Throws<ArgumentNullException>(() => address.DoesMatch(null));

            Assert.True(IPv4Address.IsIPAddressValid(IPv4Address.DefaultIPAddress));
            Assert.False(IPv4Address.IsIPAddressValid(new IPv4Address(224, 0, 0, 1)));
            Assert.False(IPv4Address.IsGateAddressValid(new IPv4Address(127, 0, 0, 1)));
            Assert.True(IPv4Address.IsSubNetMaskValid(IPv4Address.DefaultSubnetMask));
            Assert.False(IPv4Address.IsSubNetMaskValid(new IPv4Address(255, 255, 255, 255)));
        }

        [Fact]
        public void PasswordKeepsFourCharactersAndTheCorporateFlag()
        {
            Assert.Equal("0000", new Password().Value);

            var corporate = new Password("1234*");
            Assert.True(corporate.IsCorporatePassword);
            Assert.Equal("1234*", corporate.Value);
            Assert.Equal(new byte[] { (byte)'1', (byte)'2', (byte)'3', (byte)'4' }, corporate.PasswordBytes);

            var other = new Password("1234x");
            Assert.False(other.IsCorporatePassword);
            Assert.Equal("1234", other.Value);

            Assert.Throws<ArgumentOutOfRangeException>(() => new Password("123"));
            Assert.Throws<ArgumentOutOfRangeException>(() => new Password("123456"));
            Assert.Throws<ArgumentNullException>(() => new Password(null));
        }

        [Fact]
        public void SoftwareVersionTextJoinsItsPartsWithDots()
        {
            Assert.Equal("1.2.30", new SoftwareVersion(1, 2, 30).AsText);
        }

        [Fact]
        public void SuccessCodeNamesKnownCodesAndKeepsUnknownOnes()
        {
            Assert.Equal(SuccessCodeType.ERROR_PASSWORD_INCORRECT, new SuccessCode(6).Type);
            Assert.Equal(SuccessCodeType.ERROR_NVRAM_CONTENT_INVALID, new SuccessCode(23).Type);
            var unknown = new SuccessCode(24);
            Assert.Equal(SuccessCodeType.ERROR_UNKNOWN_SUCCESS_CODE_VALUE, unknown.Type);
            Assert.Equal(24, unknown.NumericID);
        }

        [Fact]
        public void UserGivenChangeRightsMayAlsoView()
        {
            var user = new UserAttributes { AllowChangeConfiguration = true };
            Assert.True(user.AllowViewConfiguration);
            Assert.Equal("0000", new MasterUserAttributes().Password.Value);
            Assert.True(BaseUserAttributes.ByteToBoolean(BaseUserAttributes.BooleanToByte(true)));
            Assert.False(BaseUserAttributes.ByteToBoolean(2));
        }
    }
}
