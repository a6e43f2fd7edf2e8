/*
 * Reads Linux host metrics. RAM and root-disk figures come in megabytes from parsing free -m and
 * df -m output, and CPU temperature comes from a coretemp sysfs file read through bash. A CPU load
 * ratio comes from /proc/stat. The CPU figure compares two /proc/stat samples and keeps the
 * previous one in static state, so the first call only primes it.
 */
using System.Diagnostics;

namespace NorraVio.HardwareMonitor.Bash;

public static class HardwareHelper
{
    public static (double Total, double Used, double Free) GetRamUsageInMb()
    {
        var process = new Process()
        {
            StartInfo = new ProcessStartInfo
            {
                FileName = "free",
                Arguments = "-m",
                RedirectStandardOutput = true,
                UseShellExecute = false,
                CreateNoWindow = true
            }
        };

        process.Start();
        var output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();

        var lines = output.Split(['\r','\n'], StringSplitOptions.RemoveEmptyEntries);
        // The second non-empty line is the memory row, split on runs of spaces: index 1 is total,
        // 2 is used and 6 is the seventh field.
        var memLine = lines[1].Split(' ', StringSplitOptions.RemoveEmptyEntries);

        double total = double.Parse(memLine[1]);
        double used = double.Parse(memLine[2]);
        double free = double.Parse(memLine[6]);
        return (total, used, free);
    }
    

     /// <summary>
     /// Previous sample shared across calls; (0, 0, 0) means no sample has been taken yet.
     /// </summary>
     private static (long total, long idle, long timeStamp) _lastCpuUsage = (0, 0, 0);

    public static double GetCpuUsage()
    {
        if (_lastCpuUsage == (0, 0, 0))
        {
            // Initialwert setzen
            _lastCpuUsage = GetCpuUsageInternal();
            return 0.0;
        }

        var currentUsage = GetCpuUsageInternal();
        var totalDifference = currentUsage.total - _lastCpuUsage.total;
        var idleDifference = currentUsage.idle - _lastCpuUsage.idle;

        

        // Example: totals 1000 then 1400 and second fields 300 then 400 give 100 / 400 = 0.25. Two
        // identical samples give 0 / 0, which is NaN.
        var usage = (double)idleDifference / totalDifference;
        _lastCpuUsage = currentUsage;
        
        return Math.Round(usage, 2);
    }

    private static (long total, long idle, long timeStamp) GetCpuUsageInternal()
    {
        var cpuLine = File.ReadLines("/proc/stat")
            .ToList()
            .FirstOrDefault(l => l.StartsWith("cpu "));

        if (cpuLine == null)
        {
            throw new Exception("Failed to read CPU usage from /proc/stat.");
        }

        // Drops the "cpu" label and parses the remaining tick counters.
        var cpuValues = cpuLine
            .Split(' ', StringSplitOptions.RemoveEmptyEntries)
            .Skip(1)
            .Select(long.Parse)
            .ToList();

        // Sums the first seven counters; index 3 is the idle counter, so the second returned value
        // is the non-idle time.
        var totalTime = cpuValues.Take(7).Sum();
        var idleTime = cpuValues[3];

        var idleFraction = totalTime - idleTime;

        return (totalTime, idleFraction, Stopwatch.GetTimestamp());
    }


    public static double GetCpuTemperature()
    {
        // Integer shell arithmetic divides the millidegree reading by 1000, so 45500 becomes 45.
        var cpuTempFile = "echo $(($(cat /sys/devices/platform/coretemp.0/hwmon/hwmon*/temp1_input) / 1000))";
        var process = new Process()
        {
            StartInfo = new ProcessStartInfo
            {
                FileName = "/bin/bash",
                Arguments = $"-c \"{cpuTempFile}\"",
                RedirectStandardOutput = true,
                UseShellExecute = false,
                CreateNoWindow = true
            }
        };
        process.Start();
        var result = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        
        return double.Parse(result); 
    }

    public static (double total, double used, double free) GetDiskUsage()
    {

        var process = new Process()
        {
            StartInfo = new ProcessStartInfo
            {
                FileName = "df",
                Arguments = "-m /",
                RedirectStandardOutput = true,
                UseShellExecute = false,
                CreateNoWindow = true
            }
        };

        process.Start();
        var result = process.StandardOutput.ReadToEnd();
        process.WaitForExit();

        var lines = result.Split(['\r', '\n'], StringSplitOptions.RemoveEmptyEntries);
        // The second line is the root filesystem row: fields 1 to 3 are total, used and available
        // megabytes.
        var diskLine = lines[1].Split(' ', StringSplitOptions.RemoveEmptyEntries);
        double total = double.Parse(diskLine[1]);
        double used = double.Parse(diskLine[2]);
        double free = double.Parse(diskLine[3]);
        return (total, used, free);
    }
}
