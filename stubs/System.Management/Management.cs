// Stand-in for System.Management (WMI), which mono does not implement. It answers the WMI
// classes and properties that SoftwareLock.Locker reads, from this machine's /etc/machine-id,
// /proc and /sys where present.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementObject
    {
        private readonly Dictionary<string, object> properties;

        internal ManagementObject(Dictionary<string, object> properties)
        {
            this.properties = properties;
        }

        public object this[string propertyName]
        {
            get
            {
                object value;
                return properties.TryGetValue(propertyName, out value) ? value : null;
            }
        }

        public ManagementObjectCollection GetRelated(string relatedClass)
        {
            return new ManagementObjectSearcher("SELECT * FROM " + relatedClass + " WHERE Index=" + this["Index"]).Get();
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementObject> objects;

        internal ManagementObjectCollection(List<ManagementObject> objects)
        {
            this.objects = objects;
        }

        public IEnumerator GetEnumerator()
        {
            return objects.GetEnumerator();
        }
    }

    public class ManagementObjectSearcher
    {
        private readonly string queryString;

        public ManagementObjectSearcher(string queryString)
        {
            this.queryString = queryString;
        }

        public ManagementObjectCollection Get()
        {
            Match query = Regex.Match(queryString, @"from\s+(\w+)(?:\s+where\s+Index\s*=\s*(\d+))?", RegexOptions.IgnoreCase);
            string className = query.Groups[1].Value.ToLowerInvariant();
            var found = new List<ManagementObject>();
            if (className == "win32_processor")
            {
                found.Add(Object("ProcessorID", CpuID()));
            }
            else if (className == "win32_baseboard")
            {
                found.Add(Object("SerialNumber", Read("/sys/class/dmi/id/board_serial") ?? MachineID()));
            }
            else if (className == "win32_bios")
            {
                found.Add(Object("SerialNumber", Read("/sys/class/dmi/id/product_serial") ?? MachineID(), "Manufacturer", Read("/sys/class/dmi/id/bios_vendor") ?? ""));
            }
            else if (className == "win32_operatingsystem")
            {
                found.Add(Object("Name", "Linux|/|\\Device\\Harddisk0\\Partition1"));
            }
            else if (className == "win32_diskdrive" || className == "win32_physicalmedia")
            {
                string[] disks = Directory.Exists("/sys/block")
                    ? Directory.GetDirectories("/sys/block").Select(Path.GetFileName).Where(name => !Regex.IsMatch(name, "^(loop|ram|zram)")).OrderBy(name => name).ToArray()
                    : new string[0];
                int index = query.Groups[2].Success ? int.Parse(query.Groups[2].Value) : 0;
                if (index < disks.Length)
                {
                    string serial = Read("/sys/block/" + disks[index] + "/device/serial") ?? Read("/sys/block/" + disks[index] + "/device/wwid") ?? disks[index];
                    found.Add(Object("Index", index, "SerialNumber", serial));
                }
            }
            return new ManagementObjectCollection(found);
        }

        private static ManagementObject Object(params object[] namesAndValues)
        {
            var properties = new Dictionary<string, object>();
            for (int i = 0; i < namesAndValues.Length; i += 2)
            {
                properties[(string)namesAndValues[i]] = namesAndValues[i + 1];
            }
            return new ManagementObject(properties);
        }

        private static string Read(string path)
        {
            try
            {
                string text = File.ReadAllText(path).Trim();
                return text.Length > 0 ? text : null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static string MachineID()
        {
            return Read("/etc/machine-id") ?? Environment.MachineName;
        }

        // The CPU's identity fields of the first processor in /proc/cpuinfo (x86 or ARM names).
        private static string CpuID()
        {
            string[] keys = { "vendor_id", "cpu family", "model", "stepping", "CPU implementer", "CPU architecture", "CPU variant", "CPU part", "CPU revision" };
            string cpuinfo = Read("/proc/cpuinfo") ?? "";
            string first = cpuinfo.Split(new[] { "\n\n" }, StringSplitOptions.None)[0];
            var values = first.Split('\n').Select(line => line.Split(':')).Where(pair => pair.Length == 2 && keys.Contains(pair[0].Trim())).Select(pair => pair[1].Trim());
            string id = string.Join("", values.ToArray());
            return id.Length > 0 ? id : MachineID();
        }
    }
}
