/*
 * Reports whether any active local TCP listener already holds the given port. Only the port number
 * is compared, so a listener on any address counts.
 */
using System.Net;
using System.Net.NetworkInformation;

namespace AldeVia.Monitor.Helpers;

public static class Utility
{
    public static bool PortInUse(int port)
    {
        IPGlobalProperties ipGlobalProperties = IPGlobalProperties.GetIPGlobalProperties();
        IPEndPoint[] ipEndPoints = ipGlobalProperties.GetActiveTcpListeners();

        foreach (var ipEndPoint in ipEndPoints)
        {
            if (ipEndPoint.Port == port)
            {
                return true;
            }
        }

        return false;
    }
}
