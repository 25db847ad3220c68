// Replacement of the Windows library System.Management (WMI) (see README, stubs/): a WQL query,
// answered from the Linux host; written from this project's callers.
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace System.Management
{
    /// <summary>
    /// Runs a WQL query of the form "SELECT a,b FROM Class [WHERE x IS [NOT] NULL [AND ...]]".
    /// The classes answered: Win32_NetworkAdapter (from /sys/class/net), Win32_Processor (from
    /// /proc/cpuinfo), Win32_DiskDrive (from /sys/block). Any other class has no instances here.
    /// </summary>
    public class ManagementObjectSearcher
    {
        private static readonly Regex selectPattern = new Regex(@"^\s*SELECT\s+(?<properties>.+?)\s+FROM\s+(?<class>\w+)(\s+WHERE\s+(?<where>.+?))?\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex conditionPattern = new Regex(@"^\s*(?<property>\w+)\s+IS\s+(?<not>NOT\s+)?NULL\s*$", RegexOptions.IgnoreCase);

        private readonly string queryString;

        public ManagementObjectSearcher(string queryString)
        {
            this.queryString = queryString;
        }

        public ManagementObjectCollection Get()
        {
            Match query = selectPattern.Match(this.queryString);
            if (!query.Success)
            {
                throw new ArgumentException("Not a WQL SELECT query: " + this.queryString);
            }

            List<string> selected = new List<string>();
            foreach (string property in query.Groups["properties"].Value.Split(','))
            {
                selected.Add(property.Trim());
            }

            List<Match> conditions = new List<Match>();
            if (query.Groups["where"].Success)
            {
                foreach (string condition in Regex.Split(query.Groups["where"].Value, @"\s+AND\s+", RegexOptions.IgnoreCase))
                {
                    Match c = conditionPattern.Match(condition);
                    if (!c.Success)
                    {
                        // Only IS NULL and IS NOT NULL tests joined by AND are handled here, and
                        // anything else throws NotSupportedException; WMI's WQL also accepts
                        // comparisons such as = or LIKE, and OR between conditions.
                        throw new NotSupportedException("WQL condition not supported here: " + condition);
                    }
                    conditions.Add(c);
                }
            }

            List<ManagementBaseObject> found = new List<ManagementBaseObject>();
            foreach (Dictionary<string, object> instance in Instances(query.Groups["class"].Value))
            {
                bool matches = true;
                foreach (Match c in conditions)
                {
                    object value;
                    instance.TryGetValue(c.Groups["property"].Value, out value);
                    if ((value == null) == c.Groups["not"].Success)
                    {
                        matches = false;
                    }
                }

                if (matches)
                {
                    Dictionary<string, object> properties = new Dictionary<string, object>();
                    foreach (KeyValuePair<string, object> property in instance)
                    {
                        if (selected.Contains("*") || selected.Exists(s => string.Equals(s, property.Key, StringComparison.OrdinalIgnoreCase)))
                        {
                            properties[property.Key] = property.Value;
                        }
                    }
                    found.Add(new ManagementObject(query.Groups["class"].Value, instance, properties));
                }
            }

            return new ManagementObjectCollection(found);
        }

        internal static List<Dictionary<string, object>> Instances(string className)
        {
            if (string.Equals(className, "Win32_NetworkAdapter", StringComparison.OrdinalIgnoreCase))
            {
                return NetworkAdapters.Instances();
            }
            if (string.Equals(className, "Win32_Processor", StringComparison.OrdinalIgnoreCase))
            {
                return Processors.Instances();
            }
            if (string.Equals(className, "Win32_DiskDrive", StringComparison.OrdinalIgnoreCase))
            {
                return Disks.Instances();
            }

            // An unknown class gives an empty collection in this stub, whereas WMI reports an
            // invalid class with a ManagementException.
            return new List<Dictionary<string, object>>();
        }

        /// <summary>
        /// Whole objects, every property there (as ManagementClass.GetInstances and GetRelated give
        /// them).
        /// </summary>
        internal static ManagementObjectCollection Objects(string className, List<Dictionary<string, object>> instances)
        {
            List<ManagementBaseObject> objects = new List<ManagementBaseObject>();
            foreach (Dictionary<string, object> instance in instances)
            {
                objects.Add(new ManagementObject(className, instance, instance));
            }
            return new ManagementObjectCollection(objects);
        }
    }
}
