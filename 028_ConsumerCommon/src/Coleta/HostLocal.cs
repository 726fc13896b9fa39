/*
 * Decides whether a host name refers to this machine. Blank input, "localhost", the IPv4 and IPv6
 * loopback addresses, the machine name and the DNS host name all count as local, compared after
 * trimming and ignoring case.
 */
using System;
using System.Net;
using System.Net.Sockets;

namespace Consumer.Common.Coleta
{
    public static class HostLocal
    {
        public static bool EhLocal(string host)
        {
            if (string.IsNullOrWhiteSpace(host))
                return true;

            string valor = host.Trim();

            return valor.Equals("localhost", StringComparison.OrdinalIgnoreCase)
                || valor.Equals("127.0.0.1", StringComparison.OrdinalIgnoreCase)
                || valor.Equals("::1", StringComparison.OrdinalIgnoreCase)
                || valor.Equals(Environment.MachineName, StringComparison.OrdinalIgnoreCase)
                || valor.Equals(ObterNomeHostDns(), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Returns null when the DNS lookup throws a socket error, so the last comparison in
        /// EhLocal is simply false instead of failing.
        /// </summary>
        private static string ObterNomeHostDns()
        {
            try
            {
                return Dns.GetHostName();
            }
            catch (SocketException)
            {
                return null;
            }
        }
    }
}
