// Replacement of the Windows library System.Management (WMI) (see README, stubs/): the instances of
// Win32_Processor, read from Linux's /proc/cpuinfo; written from this project's callers.
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace System.Management
{
    /// <summary>
    /// One Win32_Processor per physical processor (the "physical id" of /proc/cpuinfo): DeviceID
    /// ("CPU0"), Name ("model name"), Manufacturer ("vendor_id", e.g. GenuineIntel),
    /// MaxClockSpeed (MHz, uint: cpufreq's maximum, else "cpu MHz"), ProcessorId (as WMI gives it
    /// on x86: CPUID leaf 1's EDX then EAX in hex, built from the flags, family, model and
    /// stepping; null elsewhere) and UniqueId (null, as WMI leaves it on x86). A property the file
    /// does not give is null.
    /// </summary>
    internal static class Processors
    {
        internal static string CpuInfo = "/proc/cpuinfo";

        /// <summary>
        /// CPUID leaf 1 EDX bits 0-31 by their /proc/cpuinfo names ("" for reserved bits).
        /// </summary>
        private static readonly string[] edxFlags =
        {
            "fpu", "vme", "de", "pse", "tsc", "msr", "pae", "mce", "cx8", "apic", "", "sep", "mtrr", "pge", "mca", "cmov",
            "pat", "pse36", "pn", "clflush", "", "dts", "acpi", "mmx", "fxsr", "sse", "sse2", "ss", "ht", "tm", "ia64", "pbe"
        };

        internal static List<Dictionary<string, object>> Instances()
        {
            List<Dictionary<string, object>> processors = new List<Dictionary<string, object>>();
            List<string> physicalIds = new List<string>();
            string text;
            try
            {
                text = File.ReadAllText(CpuInfo);
            }
            catch (IOException)
            {
                return processors;
            }

            foreach (string block in text.Replace("\r", "").Split(new[] { "\n\n" }, StringSplitOptions.RemoveEmptyEntries))
            {
                Dictionary<string, string> fields = new Dictionary<string, string>();
                foreach (string line in block.Split('\n'))
                {
                    int colon = line.IndexOf(':');
                    if (colon > 0)
                    {
                        fields[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
                    }
                }
                if (!fields.ContainsKey("processor"))
                {
                    continue;
                }

                string physicalId = Field(fields, "physical id") ?? "0";
                if (physicalIds.Contains(physicalId))
                {
                    continue;
                }
                physicalIds.Add(physicalId);

                Dictionary<string, object> processor = new Dictionary<string, object>();
                processor["DeviceID"] = "CPU" + (physicalIds.Count - 1);
                processor["Name"] = Field(fields, "model name");
                processor["Manufacturer"] = Field(fields, "vendor_id");
                processor["MaxClockSpeed"] = MaxClockSpeed(fields);
                processor["ProcessorId"] = ProcessorId(fields);
                processor["UniqueId"] = null;
                processors.Add(processor);
            }
            return processors;
        }

        private static string Field(Dictionary<string, string> fields, string name)
        {
            string value;
            return fields.TryGetValue(name, out value) && value != "" ? value : null;
        }

        private static object MaxClockSpeed(Dictionary<string, string> fields)
        {
            try
            {
                string khz = File.ReadAllText(NetworkAdapters.SysRoot + "/devices/system/cpu/cpu" + fields["processor"] + "/cpufreq/cpuinfo_max_freq").Trim();
                return (uint)(ulong.Parse(khz, CultureInfo.InvariantCulture) / 1000);
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }

            double mhz;
            string text = Field(fields, "cpu MHz");
            if (text != null && double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out mhz))
            {
                return (uint)Math.Round(mhz);
            }
            return null;
        }

        /// <summary>
        /// EAX: stepping | model(low 4 bits) &lt;&lt; 4 | family(up to 15) &lt;&lt; 8 | model(high bits) &lt;&lt; 16 |
        /// (family - 15) &lt;&lt; 20.
        /// </summary>
        private static string ProcessorId(Dictionary<string, string> fields)
        {
            string flags = Field(fields, "flags");
            uint family, model, stepping;
            if (flags == null
                || !uint.TryParse(Field(fields, "cpu family"), out family)
                || !uint.TryParse(Field(fields, "model"), out model)
                || !uint.TryParse(Field(fields, "stepping"), out stepping))
            {
                return null;
            }

            uint eax = stepping | (model & 0xF) << 4 | Math.Min(family, 15) << 8 | (model >> 4) << 16 | (family > 15 ? family - 15 : 0) << 20;
            uint edx = 0;
            List<string> set = new List<string>(flags.Split(' '));
            for (int bit = 0; bit < edxFlags.Length; bit++)
            {
                if (edxFlags[bit] != "" && set.Contains(edxFlags[bit]))
                {
                    edx |= 1u << bit;
                }
            }
            return edx.ToString("X8") + eax.ToString("X8");
        }
    }
}
