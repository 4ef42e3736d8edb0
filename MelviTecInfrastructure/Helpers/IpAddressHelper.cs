/*
 * Network helpers: one tells whether an address is private, link-local or loopback, the other
 * finds the local IPv4 address of the interface holding the first IPv4 gateway.
 */
using System.Net.NetworkInformation;
using System.Net;
using MelviTec.Domain.Exceptions;

namespace MelviTec.Infrastructure.Helpers;

public static class IpAddressHelper
{
    public static bool IsPrivateIPAddress(IPAddress ipAddress)
    {
        // GetAddressBytes gives 4 bytes for IPv4 and 16 for IPv6, so indices 0 and 1 exist in both
        // branches.
        byte[] addressBytes = ipAddress.GetAddressBytes();

        if (ipAddress.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
        {
            if (addressBytes[0] == 10 /*10.0.0.0/8 is for a-class addresses*/
                || (addressBytes[0] == 172 && addressBytes[1] >= 16 && addressBytes[1] <= 31) /*172.16.0.0/12 is for b-class addresses*/
                || (addressBytes[0] == 192 && addressBytes[1] == 168) /*192.168.0.0/16 is for c-class addresses*/
                || IPAddress.IsLoopback(ipAddress)) /* 127.0.0.0/8 is for loopback addresses */
            {
                return true;
            }

            return false;
        }

        // IPv6
        if (ipAddress.AddressFamily == System.Net.Sockets.AddressFamily.InterNetworkV6)
        {
            // Matches any address whose first byte is 0xfd, such as fd12::1.
            if (addressBytes.First() == 0xfd)
            {
                // Unique local address (similar to IPv4 private addresses)
                return true;
            }

            // Masking the second byte with 0xc0 keeps its top two bits, so fe80 through febf give
            // 0x80; fe9a:: matches, fec0:: does not.
            if (addressBytes[0] == 0xfe && (addressBytes[1] & 0xc0) == 0x80)
            {
                // Link-local address (fe80::/10)
                return true;
            }

            return IPAddress.IsLoopback(ipAddress);
        }

        return false;
    }

    public static IPAddress GetLocalIpForDefaultRouteInterface()
    {
        // The inner query picks the first IPv4 gateway among interfaces that are up, throwing when
        // none exists; it is re-evaluated for every gateway compared. The outer search returns the
        // first interface, whether up or not, that lists that gateway.
        var networkInterface = NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(n =>
            n.GetIPProperties().GatewayAddresses.Any(it => it.Address.Equals(
                (NetworkInterface.GetAllNetworkInterfaces().Where(n => n.OperationalStatus == OperationalStatus.Up).SelectMany(n => n.GetIPProperties().GatewayAddresses)
                .FirstOrDefault(g => g.Address.AddressFamily.ToString() == "InterNetwork")
                ?? throw new SoftwareOperationException("No network interfaces with an IPv4 gateway were found.")).Address
            )
            )
        );
        // Reached when no interface lists any gateway, since then the inner query never runs.
        if (networkInterface == null)
            throw new SoftwareOperationException("No network interface found for the default gateway.");

        // Returns the first IPv4 unicast address of that interface, or null when it has none.
        return networkInterface.GetIPProperties().UnicastAddresses
            .FirstOrDefault(ip => ip.Address.AddressFamily.ToString() == "InterNetwork")
            ?.Address;
    }
}
