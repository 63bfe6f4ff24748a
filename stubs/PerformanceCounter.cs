// Stands in for the Windows performance counters off Windows, reading /proc.
// It knows only the counters and members that Program uses.
using System.IO;
using System.Linq;

namespace System.Diagnostics
{
    public class PerformanceCounter
    {
        private readonly string counterName;
        private long lastTotal;
        private long lastPart;

        public PerformanceCounter(string categoryName, string counterName, string instanceName) : this(categoryName, counterName)
        {
        }

        public PerformanceCounter(string categoryName, string counterName)
        {
            bool cpuCounter = categoryName == "Processor Information" && (counterName == "% Processor Time" || counterName == "% Idle Time");
            bool memCounter = categoryName == "Memory" && counterName == "Available MBytes";
            if (!cpuCounter && !memCounter)
            {
                throw new InvalidOperationException("Counter '" + counterName + "' does not exist in category '" + categoryName + "'.");
            }
            this.counterName = counterName;
        }

        public float NextValue()
        {
            if (counterName == "Available MBytes")
            {
                string line = File.ReadLines("/proc/meminfo").First(l => l.StartsWith("MemAvailable:"));
                return long.Parse(line.Split(' ', StringSplitOptions.RemoveEmptyEntries)[1]) / 1024;
            }

            // The cpu line holds user, nice, system, idle, iowait, irq, softirq and steal time;
            // the guest columns after them are already counted in user and nice.
            long[] times = File.ReadLines("/proc/stat").First().Split(' ', StringSplitOptions.RemoveEmptyEntries)
                .Skip(1).Take(8).Select(long.Parse).ToArray();
            long total = times.Sum();
            long idle = times[3] + times[4];
            long part = counterName == "% Idle Time" ? idle : total - idle;

            // A rate counter gives 0 on its first read, then the share of the time since its last read.
            float value = lastTotal > 0 && total > lastTotal ? 100f * (part - lastPart) / (total - lastTotal) : 0;
            lastTotal = total;
            lastPart = part;
            return value;
        }
    }
}
