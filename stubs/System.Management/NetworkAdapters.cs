// Replacement of the Windows library System.Management (WMI) (see README, stubs/): the instances of
// Win32_NetworkAdapter, read from Linux's /sys/class/net; written from this project's callers.
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

namespace System.Management
{
    /// <summary>
    /// One Win32_NetworkAdapter per entry of /sys/class/net, listed by interface index:
    /// DeviceID (the index), MACAddress ("02:FC:00:00:00:01", upper case as WMI writes it; null
    /// when the interface has none) and PNPDeviceID (null for virtual interfaces; "PCI\VEN_xxxx&amp;
    /// DEV_yyyy\&lt;slot&gt;" for a card on the PCI bus, virtio cards included, as Windows sees them;
    /// "&lt;BUS&gt;\&lt;device&gt;" for any other bus, e.g. USB).
    /// </summary>
    internal static class NetworkAdapters
    {
        /// <summary>
        /// Where sysfs is mounted.
        /// </summary>
        internal static string SysRoot = "/sys";

        private static readonly Regex pciSlot = new Regex(@"^[0-9a-f]{4}:[0-9a-f]{2}:[0-9a-f]{2}\.[0-7]$", RegexOptions.IgnoreCase);

        [DllImport("libc", SetLastError = true)]
        private static extern int readlink(string path, byte[] buffer, int size);

        internal static List<Dictionary<string, object>> Instances()
        {
            List<Dictionary<string, object>> adapters = new List<Dictionary<string, object>>();
            string netDirectory = SysRoot + "/class/net";
            if (!Directory.Exists(netDirectory))
            {
                return adapters;
            }

            foreach (string entry in Directory.GetFileSystemEntries(netDirectory))
            {
                Dictionary<string, object> adapter = new Dictionary<string, object>();
                adapter["DeviceID"] = ReadText(entry + "/ifindex");

                string mac = ReadText(entry + "/address");
                adapter["MACAddress"] = (mac == null || mac == "" || mac == "00:00:00:00:00:00") ? null : mac.ToUpperInvariant();

                adapter["PNPDeviceID"] = PnpDeviceId(netDirectory, entry);
                adapters.Add(adapter);
            }

            adapters.Sort((a, b) => Index(a).CompareTo(Index(b)));
            return adapters;
        }

        private static int Index(Dictionary<string, object> adapter)
        {
            int index;
            int.TryParse((string)adapter["DeviceID"], out index);
            return index;
        }

        /// <summary>
        /// The entry links to the interface's device folder: ../../devices/&lt;path of the card&gt;/net/&lt;name&gt;.
        /// </summary>
        private static string PnpDeviceId(string netDirectory, string entry)
        {
            string target = ReadLink(entry);
            if (target == null)
            {
                return null;
            }

            string[] parts = Path.GetFullPath(Path.Combine(netDirectory, target)).Split('/');
            int net = Array.LastIndexOf(parts, "net");
            if (net < 1 || Array.IndexOf(parts, "virtual") >= 0)
            {
                return null;
            }

            string device = parts[net - 1];
            string deviceDirectory = string.Join("/", parts, 0, net);
            if (!pciSlot.IsMatch(device) && device.StartsWith("virtio") && net >= 2 && pciSlot.IsMatch(parts[net - 2]))
            {
                device = parts[net - 2];
                deviceDirectory = string.Join("/", parts, 0, net - 1);
            }

            if (pciSlot.IsMatch(device))
            {
                return @"PCI\VEN_" + PciId(deviceDirectory + "/vendor") + "&DEV_" + PciId(deviceDirectory + "/device") + @"\" + device;
            }

            string bus = ReadLink(deviceDirectory + "/subsystem");
            if (bus == null)
            {
                return null;
            }

            return Path.GetFileName(bus).ToUpperInvariant() + @"\" + device;
        }

        /// <summary>
        /// "0x1af4" -> "1AF4".
        /// </summary>
        private static string PciId(string file)
        {
            string id = ReadText(file) ?? "";
            if (id.StartsWith("0x"))
            {
                id = id.Substring(2);
            }
            return id.ToUpperInvariant();
        }

        private static string ReadText(string file)
        {
            try
            {
                return File.ReadAllText(file).Trim();
            }
            catch (IOException)
            {
                return null;
            }
            catch (UnauthorizedAccessException)
            {
                return null;
            }
        }

        internal static string ReadLink(string path)
        {
            byte[] buffer = new byte[4096];
            int length = readlink(path, buffer, buffer.Length);
            if (length < 0)
            {
                return null;
            }
            return Encoding.UTF8.GetString(buffer, 0, length);
        }
    }
}
