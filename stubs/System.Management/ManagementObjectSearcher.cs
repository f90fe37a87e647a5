// Stand-in for System.Management (WMI), which Mono leaves unimplemented: answers the processor
// query (Win32_Processor) from this machine's /proc/cpuinfo, one object per physical processor.
// Only the members the project calls.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementObjectSearcher : IDisposable
    {
        private const string ProcessorClass = "Win32_Processor";
        private const string CpuInfoPath = "/proc/cpuinfo";

        private readonly string className;

        public ManagementObjectSearcher(string queryString)
        {
            // Only the class name after FROM is kept, so a select list or a WHERE clause is
            // ignored, where WMI would apply them to the result.
            Match match = Regex.Match(queryString, @"\bFROM\s+(\w+)", RegexOptions.IgnoreCase);
            className = match.Success ? match.Groups[1].Value : string.Empty;
        }

        public ManagementObjectCollection Get()
        {
            // Any class other than Win32_Processor throws NotSupportedException here, while WMI
            // answers any class it knows.
            if (!string.Equals(className, ProcessorClass, StringComparison.OrdinalIgnoreCase))
            {
                throw new NotSupportedException("The stand-in answers only " + ProcessorClass + " queries.");
            }

            return new ManagementObjectCollection(ReadProcessors());
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// /proc/cpuinfo has one block per logical processor; blocks sharing a physical id form one
        /// processor. x86 names its model and family; ARM gives implementer, part and architecture.
        /// </summary>
        private static List<ManagementObject> ReadProcessors()
        {
            var logical = Regex.Split(File.ReadAllText(CpuInfoPath).Trim(), @"\n\s*\n")
                .Select(block => block.Split('\n')
                    .Select(line => line.Split(new[] { ':' }, 2))
                    .Where(pair => pair.Length == 2)
                    .GroupBy(pair => pair[0].Trim())
                    .ToDictionary(group => group.Key, group => group.First()[1].Trim()));

            return logical
                .GroupBy(block => Value(block, "physical id") ?? "0")
                .Select(package =>
                {
                    Dictionary<string, string> first = package.First();
                    return new ManagementObject(new Dictionary<string, object>
                    {
                        ["Name"] = Value(first, "model name") ?? string.Join(" ", Value(first, "CPU implementer"), Value(first, "CPU part")),
                        ["Family"] = ushort.Parse(Value(first, "cpu family") ?? Value(first, "CPU architecture") ?? "2"),
                        ["Architecture"] = ArchitectureCode(RuntimeInformation.OSArchitecture),
                        ["NumberOfCores"] = uint.Parse(Value(first, "cpu cores") ?? package.Count().ToString()),
                    });
                })
                .ToList();
        }

        private static string Value(Dictionary<string, string> block, string key)
        {
            return block.TryGetValue(key, out string value) ? value : null;
        }

        /// <summary>The Win32_Processor codes: 0 x86, 5 ARM, 9 x64, 12 ARM64.</summary>
        private static ushort ArchitectureCode(Architecture architecture)
        {
            switch (architecture)
            {
                case Architecture.X86: return 0;
                case Architecture.Arm: return 5;
                case Architecture.X64: return 9;
                default: return 12;
            }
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

    public class ManagementObject
    {
        private readonly Dictionary<string, object> properties;

        internal ManagementObject(Dictionary<string, object> properties)
        {
            this.properties = properties;
        }

        /// <summary>
        /// Only the four properties built in ReadProcessors exist; any other name throws
        /// KeyNotFoundException from the dictionary, where System.Management throws
        /// ManagementException.
        /// </summary>
        public object this[string propertyName] => properties[propertyName];
    }
}
