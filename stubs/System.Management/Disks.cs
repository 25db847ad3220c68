// Replacement of the Windows library System.Management (WMI) (see README, stubs/): the instances of
// Win32_DiskDrive and their related Win32_DiskPartition and Win32_LogicalDisk, read from Linux's
// /sys/block and mounted volumes (/proc/mounts); written from this project's callers.
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace System.Management
{
    /// <summary>
    /// Win32_DiskDrive: one per disk of /sys/block that has a device (loop and RAM disks have
    /// none): DeviceID ("/dev/sdb"), Caption and Model ("&lt;vendor&gt; &lt;model&gt;" as the disk
    /// names itself, and " USB Device" after it for a disk on USB, as Windows writes them; null
    /// when the disk gives no model). Win32_DiskPartition: its partitions, or the disk itself when
    /// it has none (a volume over the whole disk): DeviceID and Name ("/dev/sdb1").
    /// Win32_LogicalDisk: where a partition is mounted: DeviceID and Name (the mount point, e.g.
    /// "/media/user/GARMIN"; Linux has no drive letters).
    /// </summary>
    internal static class Disks
    {
        internal static string Mounts = "/proc/mounts";

        internal static List<Dictionary<string, object>> Instances()
        {
            List<Dictionary<string, object>> disks = new List<Dictionary<string, object>>();
            string blockDirectory = NetworkAdapters.SysRoot + "/block";
            if (!Directory.Exists(blockDirectory))
            {
                return disks;
            }

            List<string> entries = new List<string>(Directory.GetFileSystemEntries(blockDirectory));
            entries.Sort(StringComparer.Ordinal);
            foreach (string entry in entries)
            {
                if (!Directory.Exists(entry + "/device"))
                {
                    continue;
                }

                string model = ReadText(entry + "/device/model");
                string caption = null;
                if (model != null)
                {
                    caption = ((ReadText(entry + "/device/vendor") ?? "") + " " + model).Trim();
                    // The entry links to the disk's place among the devices: ../devices/.../usb1/....
                    string target = NetworkAdapters.ReadLink(entry);
                    if (target != null && target.Contains("/usb"))
                    {
                        caption += " USB Device";
                    }
                }

                Dictionary<string, object> disk = new Dictionary<string, object>();
                disk["DeviceID"] = "/dev/" + Path.GetFileName(entry);
                disk["Caption"] = caption;
                disk["Model"] = caption;
                disks.Add(disk);
            }
            return disks;
        }

        internal static List<Dictionary<string, object>> Related(string className, IDictionary<string, object> instance, string relatedClass)
        {
            List<Dictionary<string, object>> related = new List<Dictionary<string, object>>();
            if (string.Equals(className, "Win32_DiskDrive", StringComparison.OrdinalIgnoreCase)
                && string.Equals(relatedClass, "Win32_DiskPartition", StringComparison.OrdinalIgnoreCase))
            {
                string name = Path.GetFileName((string)instance["DeviceID"]);
                List<string> partitions = new List<string>();
                foreach (string entry in Directory.GetDirectories(NetworkAdapters.SysRoot + "/block/" + name))
                {
                    if (File.Exists(entry + "/partition"))
                    {
                        partitions.Add(Path.GetFileName(entry));
                    }
                }
                partitions.Sort((a, b) => PartitionNumber(a).CompareTo(PartitionNumber(b)));
                if (partitions.Count == 0)
                {
                    partitions.Add(name);
                }

                foreach (string partition in partitions)
                {
                    Dictionary<string, object> p = new Dictionary<string, object>();
                    p["DeviceID"] = "/dev/" + partition;
                    p["Name"] = "/dev/" + partition;
                    related.Add(p);
                }
            }
            else if (string.Equals(className, "Win32_DiskPartition", StringComparison.OrdinalIgnoreCase)
                && string.Equals(relatedClass, "Win32_LogicalDisk", StringComparison.OrdinalIgnoreCase))
            {
                foreach (string line in File.ReadAllLines(Mounts))
                {
                    string[] fields = line.Split(' ');
                    if (fields.Length > 1 && fields[0] == (string)instance["DeviceID"])
                    {
                        // Spaces and the like are written as octal escapes: "\040".
                        string mountPoint = Regex.Replace(fields[1], @"\\([0-7]{3})", m => ((char)Convert.ToInt32(m.Groups[1].Value, 8)).ToString());
                        Dictionary<string, object> logicalDisk = new Dictionary<string, object>();
                        logicalDisk["DeviceID"] = mountPoint;
                        logicalDisk["Name"] = mountPoint;
                        related.Add(logicalDisk);
                        break;
                    }
                }
            }
            return related;
        }

        /// <summary>
        /// "sdb12" -> 12, "nvme0n1p2" -> 2.
        /// </summary>
        private static int PartitionNumber(string partition)
        {
            return int.Parse(Regex.Match(partition, @"\d+$").Value);
        }

        private static string ReadText(string file)
        {
            try
            {
                string text = File.ReadAllText(file).Trim();
                return text == "" ? null : text;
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
    }
}
