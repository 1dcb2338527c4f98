/*
 * Tests IPv4Address text and integer conversions and its address, gateway and mask validity
 * checks, and that UserAttributes with change rights also reports view rights.
 */
using System;
using CALVAVO.Device;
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
            // The octets become bytes from the high end down: 10, 1, 2 and 254 are 0A, 01, 02 and
            // FE.
            Assert.Equal(0x0A0102FEu, address.AsUINT);
            Assert.Equal("10.1.2.254", new IPv4Address(0x0A0102FEu).Text);
            Assert.True(address.DoesMatch(new IPv4Address(10, 1, 2, 254)));

            // Rejected cases: an octet above 255 and text with only three parts. Assert.Throws
            // needs the exact exception type, so the second must throw a plain Exception.
            Assert.Throws<ArgumentOutOfRangeException>(() => address.Text = "10.1.2.256");
            Assert.Throws<Exception>(() => address.Text = "10.1.2");
            Assert.Throws<ArgumentNullException>(() => address.DoesMatch(null));

            Assert.True(IPv4Address.IsIPAddressValid(IPv4Address.DefaultIPAddress));
            // A multicast address fails as a host address, loopback fails as a gateway, and an
            // all-ones mask fails as a subnet mask.
            Assert.False(IPv4Address.IsIPAddressValid(new IPv4Address(224, 0, 0, 1)));
            Assert.False(IPv4Address.IsGateAddressValid(new IPv4Address(127, 0, 0, 1)));
            Assert.True(IPv4Address.IsSubNetMaskValid(IPv4Address.DefaultSubnetMask));
            Assert.False(IPv4Address.IsSubNetMaskValid(new IPv4Address(255, 255, 255, 255)));
        }

        [Fact]
        public void UserGivenChangeRightsMayAlsoView()
        {
            var user = new UserAttributes { AllowChangeConfiguration = true };
            Assert.True(user.AllowViewConfiguration);
        }
    }
}
