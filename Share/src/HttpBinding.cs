/*
 * Parses an HTTP listener prefix into its scheme, port and host, and resolves that host to an IP
 * address. The constructor cuts the string at "://", drops everything from the first slash after
 * it, and then takes a port from after the last colon that follows any closing bracket.
 * GetIpAddress maps the wildcard hosts to the any address, parses literal addresses and asks DNS
 * for anything else. The firewall dialog builds its port list from Port.
 */
namespace Quavezo.Share
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Net;
    using System.Net.Sockets;

    /// <summary>
    /// The scheme, host and port of an HTTP listener prefix such as http://+:8500/. Wildcard
    /// hosts make such prefixes invalid as Uri, so they are cut apart by hand.
    /// </summary>
    public class HttpBinding
    {
        private readonly string host;

        public HttpBinding(string url)
        {
            int delimiter = url.IndexOf("://", StringComparison.Ordinal);
            if (delimiter <= 0) {
                throw new ArgumentException("No scheme specified: " + url);
            }
            Schema = url.Substring(0, delimiter).ToLowerInvariant();

            string authority = url.Substring(delimiter + 3);
            int slash = authority.IndexOf('/');
            if (slash >= 0) {
                authority = authority.Substring(0, slash);
            }

            int colon = authority.LastIndexOf(':');
            if (colon > authority.LastIndexOf(']')) {
                Port = int.Parse(authority.Substring(colon + 1), CultureInfo.InvariantCulture);
                authority = authority.Substring(0, colon);
            }
            else {
                Port = Schema == Uri.UriSchemeHttps ? 443 : 80;
            }

            // The brackets are trimmed so that an IPv6 literal can be parsed by IPAddress.TryParse
            // below.
            host = authority.Trim('[', ']');
            if (host.Length == 0) {
                throw new ArgumentException("No host specified: " + url);
            }
        }

        public string Schema { get; private set; }

        public int Port { get; private set; }

        public IPAddress GetIpAddress()
        {
            if (host == "+" || host == "*") {
                return IPAddress.Any;
            }

            IPAddress address;
            if (IPAddress.TryParse(host, out address)) {
                return address;
            }

            // Only IPv4 addresses are taken, and First throws when DNS returns none.
            return Dns.GetHostAddresses(host).First(a => a.AddressFamily == AddressFamily.InterNetwork);
        }
    }
}
