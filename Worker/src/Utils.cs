/*
 * Static helpers shared by the worker: telling whether a host belongs to this machine, converting
 * between listener prefixes, URLs and Windows file paths, serializing objects and XML elements,
 * dumping HTTP listener traffic as text, and reading OS version, file attributes, directory write
 * rights, IPv4 addresses and exception chains. FilePathToUrlString and UrlToFilepath are paired:
 * the first drops the drive colon and turns backslashes into slashes, the second puts the colon
 * back before the first backslash. The only state is this host's address list, resolved once when
 * the class is first used.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Text;
using System.Web;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Worker
{
    using System.Collections.Generic;
    using System.Diagnostics;

    internal class Utils
    {
        /// <summary>
        /// Resolved once at type initialization; addresses the machine gains later are not seen by
        /// IsLocalAddressHost.
        /// </summary>
        private static readonly IPAddress[] LocalIpAdresses = Dns.GetHostAddresses(Dns.GetHostName());

        public static bool IsConsole()
        {
            // GetConsoleWindow returns a zero handle when the process has no console window.
            return NativeMethods.GetConsoleWindow() != IntPtr.Zero;
        }

        /// <summary>
        /// Turns an HttpListener-style prefix into a Uri. Prefixes Uri can parse are read directly;
        /// others are split by hand below. In both cases a * or + host becomes IPAddress.Any,
        /// 0.0.0.0.
        /// </summary>
        public static Uri UrlPrefixToUri(string urlPrefix)
        {
            var isSsl = false;
            string host = "";
            int port = -1;
            string path = "";
            if (!string.IsNullOrEmpty(urlPrefix)) {
                Uri parsedUri;
                if (Uri.TryCreate(urlPrefix, UriKind.Absolute, out parsedUri)) {
                    isSsl = parsedUri.Scheme == Uri.UriSchemeHttps;
                    host = parsedUri.Host;
                    port = parsedUri.Port;
                    path = parsedUri.PathAndQuery;
                }
                else {
                    int defaultPort = 80;
                    if (urlPrefix.StartsWith("https://", StringComparison.Ordinal)) {
                        defaultPort = 443;
                        isSsl = true;
                    }
                    int length = urlPrefix.Length;
                    int delimiter = urlPrefix.IndexOf(':') + 3;
                    if (delimiter >= length) {
                        throw new ArgumentException("No host specified.");
                    }
                    int colon = urlPrefix.LastIndexOf(':');
                    int pathStartIndex;
                    if (colon > delimiter) {
                        host = urlPrefix.Substring(delimiter, colon - delimiter);
                        pathStartIndex = urlPrefix.IndexOf('/', colon, length - colon);
                        port = int.Parse(urlPrefix.Substring(colon + 1, (pathStartIndex - colon) - 1), System.Globalization.CultureInfo.InvariantCulture);
                    }
                    else {
                        pathStartIndex = urlPrefix.IndexOf('/', delimiter, length - delimiter);
                        host = urlPrefix.Substring(delimiter, pathStartIndex - delimiter);
                        port = defaultPort;
                    }
                    path = urlPrefix.Substring(pathStartIndex);

                    // The trailing slash is dropped unless the path is just "/", so /app/ becomes
                    // /app.
                    if (path.Length != 1) {
                        path = path.Substring(0, path.Length - 1);
                    }
                }

                if (host == "*" || host == "+") {
                    host = IPAddress.Any.ToString();
                }
            }

            var builder = new UriBuilder(isSsl ? "https" : "http", host, port, path);
            return builder.Uri;
        }

        public static string CombineUri(params string[] uriParts)
        {
            string uri = string.Empty;
            if (uriParts != null && uriParts.Length > 0) {
                char[] trims = new char[] { '\\', '/' };
                uri = (uriParts[0] ?? string.Empty).TrimEnd(trims);
                for (int i = 1; i < uriParts.Length; i++) {
                    uri = string.Format("{0}/{1}", uri.TrimEnd(trims), (uriParts[i] ?? string.Empty).TrimStart(trims));
                }
            }
            return uri;
        }

        public static string AddTrailingSlash(string url, bool expectFile)
        {
            if (string.IsNullOrEmpty(url)) {
                url = string.Empty;
            }

            // Split drops a leading slash, so it is remembered here; "/" alone is left to the
            // final append.
            bool startsWithSlash = url.StartsWith("/") && !url.Equals("/");

            string[] parts = url.Split(new[] { "/" }, StringSplitOptions.RemoveEmptyEntries);

            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < parts.Length; i++) {
                sb.Append(parts[i]);
                // A first segment with a colon is taken as a scheme and gets its "//" back.
                if (i == 0 && parts[i].Contains(":")) {
                    sb.Append("//");
                }
                else if (i != parts.Length - 1) {
                    sb.Append("/");
                }
            }
            url = sb.ToString();

            if (startsWithSlash) {
                url = "/" + url;
            }

            if (expectFile && parts.Length > 0 && parts.Last().Contains(".")) {
                return url;
            }

            return url + "/";
        }

        public static string FilePathToUrlString(string fullname)
        {
            // Drops colons, turns backslashes into slashes, URL-encodes, restores the slashes from
            // the lowercase %2f that HttpUtility.UrlEncode emits, and percent-codes spaces,
            // parentheses and apostrophes: C:\My Docs\a(1).txt becomes C/My%20Docs/a%281%29.txt.
            return HttpUtility.UrlEncode(fullname.Replace(":", "").Replace('\\', '/')).Replace("%2f", "/").Replace("+", "%20").Replace("(", "%28").Replace(")", "%29").Replace("'", "%27").Replace(" ", "%20");
        }

        public static string UrlToFilepath(Uri url)
        {
            string ret = url.LocalPath.TrimStart('/').Replace('/', '\\');

            int index = ret.IndexOf(':');
            if (index >= 0) {
                // Colons are valid only on drive roots.
                // http://msdn.microsoft.com/en-us/library/windows/desktop/aa365247(v=vs.85).aspx#fully_qualified_vs._relative_paths
                ret = ret.Remove(index, 1);
            }
            if (string.IsNullOrEmpty(ret)) {
                return ret;
            }

            // Whatever Uri put in its fragment, such as text after a literal '#' in the name, is
            // decoded and appended back.
            string fragment = url.Fragment;
            if (!string.IsNullOrEmpty(fragment)) {
                ret += HttpUtility.UrlDecode(fragment);
            }

            index = ret.IndexOf('?');

            if (index > 0) {
                ret = ret.Substring(0, index);
            }
            
            if (ret.Length > 0) {
                index = ret.IndexOf('\\');
                if (index >= 0) {
                    ret = ret.Substring(0, index) + ":" + ret.Substring(index);
                }
            }
            
            return ret;
        }

        /// <summary>
        /// Gives "(C:)" plus the volume label when the drive is ready and labelled, else plus the
        /// drive type for drives neither fixed nor removable, such as "(D:) CDRom".
        /// </summary>
        public static string GetDriveName(DriveInfo drive)
        {
            string name = drive.Name.Replace("\\", "");
            name = "(" + name + ")";
            if (drive.IsReady && !string.IsNullOrEmpty(drive.VolumeLabel)) {
                name = name + " " + drive.VolumeLabel;
            }
            else if (!(drive.DriveType == DriveType.Fixed || drive.DriveType == DriveType.Removable)) {
                name = name + " " + drive.DriveType.ToString();
            } 
            return name;
        }

        public static T DeserializeFromXmlFile<T>(string fileName)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));

            using (TextReader textReader = new StreamReader(fileName)) {
                return (T)xmlSerializer.Deserialize(textReader);
            }
        }

        public static T DeserializeFromXml<T>(string toDeserialize)
        {
            XmlSerializer xmlSerializer = new XmlSerializer(typeof(T));

            using (TextReader textReader = new StringReader(toDeserialize)) {
                return (T)xmlSerializer.Deserialize(textReader);
            }
        }

        public static byte[] SerializeToXml(object obj, bool serializeWithotDeclaration = false)
        {
            byte[] serialized = null;
            var serializer = new XmlSerializer(obj.GetType(), string.Empty);

            var namespaces = new XmlSerializerNamespaces();
            if (!serializeWithotDeclaration) {
                namespaces.Add("", "http://tempuri.org/meta.xsd");

                using (MemoryStream buffer = new MemoryStream()) {
                    serializer.Serialize(buffer, obj, namespaces);
                    serialized = buffer.ToArray();
                }
            }
            else {
                namespaces.Add("", "");
                using (MemoryStream buffer = new MemoryStream()) {
                    XmlWriterSettings settings = new XmlWriterSettings {
                        OmitXmlDeclaration = true
                    };

                    using (XmlWriter xmlWriter = XmlWriter.Create(buffer, settings)) {
                        serializer.Serialize(xmlWriter, obj, namespaces);
                        serialized = buffer.ToArray();
                    }
                }
            }

            return serialized;
        }

        /// <summary>
        /// Same two modes as the byte overload, writing into target; disposing the XmlWriter
        /// flushes it and, as CloseOutput defaults to false, leaves target open for the caller.
        /// </summary>
        public static void SerializeToXml(Stream target, object obj, bool serializeWithotDeclaration = false)
        {
            var serializer = new XmlSerializer(obj.GetType(), string.Empty);

            var namespaces = new XmlSerializerNamespaces();
            if (!serializeWithotDeclaration) {
                namespaces.Add("", "http://tempuri.org/meta.xsd");
                serializer.Serialize(target, obj, namespaces);
            }
            else {
                namespaces.Add("", "");
                XmlWriterSettings settings = new XmlWriterSettings {
                    OmitXmlDeclaration = true
                };

                using (XmlWriter xmlWriter = XmlWriter.Create(target, settings)) {
                    serializer.Serialize(xmlWriter, obj, namespaces);
                }
            }
        }

        /// <summary>
        /// Saving to the stream keeps the XML declaration; the other branch omits it and disposes
        /// the writer before ToArray so its buffered output is included.
        /// </summary>
        public static byte[] SerializeToXml(XElement el, bool serializeWithotDeclaration = false)
        {
            byte[] serialized = null;
            if (!serializeWithotDeclaration) {
                using (MemoryStream mem = new MemoryStream()) {
                    el.Save(mem);
                    serialized = mem.ToArray();
                }
            }
            else {
                using (MemoryStream mem = new MemoryStream()) {
                    XmlWriterSettings settings = new XmlWriterSettings {
                        OmitXmlDeclaration = true
                    };

                    using (XmlWriter xmlWriter = XmlWriter.Create(mem, settings)) {
                        el.Save(xmlWriter);
                    }
                    serialized = mem.ToArray();
                }
            }

            return serialized;
        }

        /// <summary>
        /// Writes the request line and one line per header. With dumpBody the body is read in the
        /// request's content encoding, and disposing the reader closes InputStream, so the handler
        /// can't read the body afterwards.
        /// </summary>
        public static string DumpHttpRequest(HttpListenerRequest req, bool dumpBody = false)
        {
            var reqBody = new StringBuilder();
            var firstLine = string.Format("{0} {1} HTTP/{2}", req.HttpMethod, req.Url, req.ProtocolVersion);
            reqBody.AppendLine(firstLine);

            var headers = req.Headers;
            foreach (var name in headers.AllKeys) {
                var val = headers[name];
                reqBody.AppendLine(name + ":" + val);
            }

            if (dumpBody) {
                var body = "";
                Encoding encoding = req.ContentEncoding;
                using (TextReader reader = new StreamReader(req.InputStream, encoding)) {
                    body = reader.ReadToEnd();
                }

                if (!string.IsNullOrEmpty(body)) {
                    reqBody.AppendLine(body);
                }
            }

            return reqBody.ToString();
        }

        /// <summary>
        /// Status line and headers only; the response body is not included.
        /// </summary>
        public static string DumpHttpResponse(HttpListenerResponse resp)
        {
            var respBody = new StringBuilder();
            var firstLine = string.Format("HTTP/{0} {1} {2}", resp.ProtocolVersion, resp.StatusCode, resp.StatusDescription);
            respBody.AppendLine(firstLine);

            var headers = resp.Headers;
            foreach (var name in headers.AllKeys) {
                var val = headers[name];
                respBody.AppendLine(name + ":" + val);
            }
            return respBody.ToString();
        }

        public enum OperationSystemVersion {
            Windows95,
            Windows98SE,
            Windows98,
            WindowsMe,
            WindowsNT,
            Windows2000,
            WindowsXP,
            WindowsVista,
            Windows7
        }

        /// <summary>
        /// Win9x platforms are told apart by minor version and NT by major. Any 6.x other than 6.0
        /// maps to Windows7, and combinations not listed keep WindowsXP.
        /// </summary>
        public static OperationSystemVersion GetOSVersion()
        {
            OperatingSystem osInfo = System.Environment.OSVersion;
            Version osVersion = osInfo.Version;
            OperationSystemVersion ret = OperationSystemVersion.WindowsXP;

            if (osInfo.Platform == PlatformID.Win32Windows) {
                switch (osVersion.Minor) {
                    case 0:
                        ret = OperationSystemVersion.Windows95;
                        break;
                    case 10:
                        if (osVersion.Build == 2222) {
                            ret = OperationSystemVersion.Windows98SE;
                        }
                        else {
                            ret = OperationSystemVersion.Windows98;
                        }
                        break;
                    case 90:
                        ret = OperationSystemVersion.WindowsMe;
                        break;
                }
            }
            else if (osInfo.Platform == PlatformID.Win32NT) {
                switch (osVersion.Major) {
                    case 3:
                        ret = OperationSystemVersion.WindowsNT;
                        break;
                    case 4:
                        ret = OperationSystemVersion.WindowsNT;
                        break;
                    case 5:
                        if (osVersion.Minor == 0) {
                            ret = OperationSystemVersion.Windows2000;
                        }
                        else {
                            ret = OperationSystemVersion.WindowsXP;
                        }
                        break;
                    case 6:
                        if (osVersion.Minor == 0) {
                            ret = OperationSystemVersion.WindowsVista;
                        }
                        else {
                            ret = OperationSystemVersion.Windows7;
                        }
                        break;
                }
            }

            return ret;
        }

        public static bool IsWindows7OrGreater
        {
            get
            {
                // True for NT platforms reporting version 6.1 or higher.
                return (Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.CompareTo(new Version(6, 1)) >= 0);
            }
        }
        
        /// <summary>
        /// The file is first set to Normal; if it was read-only, its original attributes minus
        /// ReadOnly are written back, otherwise it stays Normal. The file must exist, or
        /// GetAttributes throws.
        /// </summary>
        public static void RemoveReadOnlyAttr(string filePath)
        {
            FileAttributes attributes = File.GetAttributes(filePath);
            
            var fileInfo = new FileInfo(filePath);
            fileInfo.Attributes = FileAttributes.Normal;

            if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly) {
                attributes = attributes & ~FileAttributes.ReadOnly;
                File.SetAttributes(filePath, attributes);
            }
        }

        /// <summary>
        /// A literal address is local if it is loopback or one of this host's addresses; a name is
        /// local if any resolved address is. A failed lookup is traced and gives false.
        /// </summary>
        public static bool IsLocalAddressHost(string host)
        {
            bool isLocal = false;
            try {
                IPAddress ip;
                if (IPAddress.TryParse(host, out ip)) {
                    isLocal = IPAddress.IsLoopback(ip) || LocalIpAdresses.Contains(ip);
                }
                // host is domain name
                else {
                    foreach (IPAddress ip1 in Dns.GetHostAddresses(host)) {
                        if (IPAddress.IsLoopback(ip1)) {
                            isLocal = true;
                        }
                        else {
                            isLocal = LocalIpAdresses.Contains(ip1);
                        }
                        if (isLocal) {
                            break;
                        }
                    }
                }
            }
            catch (Exception e) {
                Trace.WriteLine(e.Message);
            }

            return isLocal;
        }

        public static bool IsSystemOrHidden(FileSystemInfo f)
        {
            return f.Attributes.HasFlag(FileAttributes.Hidden) || f.Attributes.HasFlag(FileAttributes.System);
        }

        /// <summary>
        /// True when zipFile opens as a zip and has an entry whose last name segment equals
        /// zipEntry ignoring case; a missing or unreadable file gives false.
        /// </summary>
        public static bool IsZipFile(string zipFile, string zipEntry)
        {
            var ret = false;

            try {
                using (ZipArchive archive = ZipFile.Open(zipFile, ZipArchiveMode.Read, System.Text.Encoding.UTF8)) {
                    ret = archive.Entries.Any(e => e.Name.Equals(zipEntry, StringComparison.OrdinalIgnoreCase));
                }
            }
            catch (Exception e) {
                Trace.WriteLine(e.Message);
            }

            return ret;
        }
        
        /// <summary>
        /// Judges write access by the ACL of the file's directory: rules for the current user or
        /// its groups that grant every Write bit count, inherited ones included. Any such Deny
        /// gives false, else an Allow gives true; a path with no parent directory gives false.
        /// </summary>
        public static bool HasWritePermissionOnFile(string path)
        {
            FileInfo fileinfo = new FileInfo(path);
            if (fileinfo.Directory == null) {
                return false;
            }

            string directory = fileinfo.Directory.ToString();
            bool writeAllowed = false;
            bool writeDenied = false;

            var acl = Directory.GetAccessControl(directory);
            var rules = acl.GetAccessRules(true, true, typeof(System.Security.Principal.SecurityIdentifier));
            var identity = System.Security.Principal.WindowsIdentity.GetCurrent();

            foreach (System.Security.AccessControl.FileSystemAccessRule rule in rules) {
                if (!rule.IdentityReference.Equals(identity.User) && !identity.Groups.Contains(rule.IdentityReference)) {
                    continue;
                }
                if ((System.Security.AccessControl.FileSystemRights.Write & rule.FileSystemRights) == System.Security.AccessControl.FileSystemRights.Write) {
                    
                    if (rule.AccessControlType == System.Security.AccessControl.AccessControlType.Allow) {
                        writeAllowed = true;
                    }
                    else if (rule.AccessControlType == System.Security.AccessControl.AccessControlType.Deny) {
                        writeDenied = true;
                        break;
                    }
                }
            }

            return writeAllowed && !writeDenied;
        }

        /// <summary>
        /// Every interface is included, whatever its status, loopback included.
        /// </summary>
        public static IEnumerable<IPAddress> GetLocalIPv4AddressList()
        {
            List<IPAddress> ipv4Ips = new List<IPAddress>();
            NetworkInterface[] interfaces = NetworkInterface.GetAllNetworkInterfaces();
            foreach (NetworkInterface i in interfaces) {
                IPInterfaceProperties properies = i.GetIPProperties();
                var ipv4IpsInner = properies.UnicastAddresses.Select(uni => uni.Address).Where(ip => ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork);
                ipv4Ips.AddRange(ipv4IpsInner);
            }
            return ipv4Ips;
        }

        /// <summary>
        /// One message per line for the exception and each inner exception, with a dashed line
        /// between them; a null exception throws.
        /// </summary>
        public static string GetExceptionMessage(Exception exception)
        {
            StringBuilder builder = new StringBuilder();
            Exception inner = exception;
            builder.AppendLine(inner.Message);
            while (inner.InnerException != null) {
                builder.AppendLine("---------------------");
                builder.AppendLine(inner.InnerException.Message);
                inner = inner.InnerException;
            }
            return builder.ToString();
        }
    }
}
