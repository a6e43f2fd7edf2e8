// Stand-in for the Hardware.Info package: HardwareInfo with the Refresh* members its callers use,
// read on Linux from /proc, /sys and /etc/os-release (network details through
// System.Net.NetworkInformation). On other systems the lists stay empty.

using System.Globalization;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;

namespace Hardware.Info;

public class HardwareInfo
{
    private static readonly TimeSpan CpuSampleTime = TimeSpan.FromMilliseconds(250);

    public HardwareInfo()
    {
    }

    /// <summary>
    /// The arguments tune Windows management queries, which this stand-in does not make.
    /// </summary>
    public HardwareInfo(bool useAsteriskInWMI, TimeSpan timeoutInWMI)
    {
    }

    /// <summary>
    /// Only these lists exist in this stub; the real HardwareInfo also offers lists such as memory
    /// modules, video controllers, monitors and batteries.
    /// </summary>
    public OS OperatingSystem { get; private set; } = new();
    public MemoryStatus MemoryStatus { get; private set; } = new();
    public List<BIOS> BiosList { get; private set; } = new();
    public List<CPU> CpuList { get; private set; } = new();
    public List<Drive> DriveList { get; private set; } = new();
    public List<Motherboard> MotherboardList { get; private set; } = new();
    public List<NetworkAdapter> NetworkAdapterList { get; private set; } = new();

    /// <summary>
    /// Off Linux the name falls back to RuntimeInformation.OSDescription and the version stays
    /// empty here, while the real library also reads both on Windows and macOS.
    /// </summary>
    public void RefreshOperatingSystem()
    {
        var release = ReadKeyValues("/etc/os-release", '=');
        var kernel = ReadText("/proc/sys/kernel/osrelease");
        OperatingSystem = new OS
        {
            Name = Unquote(release.GetValueOrDefault("NAME")) ?? RuntimeInformation.OSDescription,
            VersionString = Unquote(release.GetValueOrDefault("VERSION")) ??
                            Unquote(release.GetValueOrDefault("VERSION_ID")) ?? kernel ?? string.Empty
        };
    }

    public void RefreshMemoryStatus()
    {
        // /proc/meminfo gives kB.
        var info = ReadKeyValues("/proc/meminfo", ':');
        // Without /proc/meminfo, as on Windows or macOS, both figures stay 0 here, while the real
        // library also reports memory on those systems.
        MemoryStatus = new MemoryStatus
        {
            TotalPhysical = KiloBytes(info.GetValueOrDefault("MemTotal")),
            AvailablePhysical = KiloBytes(info.GetValueOrDefault("MemAvailable") ?? info.GetValueOrDefault("MemFree"))
        };
    }

    public void RefreshBIOSList()
    {
        var vendor = ReadText("/sys/class/dmi/id/bios_vendor");
        var version = ReadText("/sys/class/dmi/id/bios_version");
        BiosList = vendor is null && version is null
            ? new List<BIOS>()
            : new List<BIOS> { new() { Name = vendor ?? string.Empty, Version = version ?? string.Empty } };
    }

    public void RefreshMotherboardList()
    {
        var vendor = ReadText("/sys/class/dmi/id/board_vendor");
        // Boards without DMI (most ARM boards) name themselves in the device tree.
        var product = ReadText("/sys/class/dmi/id/board_name") ?? ReadText("/sys/firmware/devicetree/base/model");
        MotherboardList = vendor is null && product is null
            ? new List<Motherboard>()
            : new List<Motherboard> { new() { Manufacturer = vendor ?? string.Empty, Product = product ?? string.Empty } };
    }

    /// <summary>
    /// One entry per processor package. With <paramref name="includePercentProcessorTime"/> the
    /// busy share is measured over a quarter of a second.
    /// </summary>
    public void RefreshCPUList(bool includePercentProcessorTime = true)
    {
        // Without /proc/cpuinfo the list comes back empty here, while the real library also lists
        // processors on Windows and macOS.
        if (!File.Exists("/proc/cpuinfo"))
        {
            CpuList = new List<CPU>();
            return;
        }

        // /proc/cpuinfo has one block per logical processor.
        var processors = new List<Dictionary<string, string>>();
        var current = new Dictionary<string, string>();
        foreach (var line in File.ReadLines("/proc/cpuinfo").Append(string.Empty))
        {
            var colon = line.IndexOf(':');
            if (colon < 0)
            {
                if (current.Count > 0) processors.Add(current);
                current = new Dictionary<string, string>();
                continue;
            }

            current[line[..colon].Trim()] = line[(colon + 1)..].Trim();
        }

        var header = processors.FirstOrDefault(p => !p.ContainsKey("processor")) ?? new Dictionary<string, string>();
        var logical = processors.Where(p => p.ContainsKey("processor")).ToList();
        var packages = logical.GroupBy(p => p.GetValueOrDefault("physical id") ?? "0").ToList();

        Dictionary<int, double>? busy = includePercentProcessorTime ? MeasureBusyShare() : null;

        CpuList = packages.Select(package =>
        {
            var first = package.First();
            var cores = package.Select(p => p.GetValueOrDefault("core id")).Distinct().Count();
            if (first.TryGetValue("cpu cores", out var coresText) && uint.TryParse(coresText, out var declared))
                cores = (int)declared;
            else if (!first.ContainsKey("core id"))
                cores = package.Count();

            ulong percent = 0;
            if (busy is not null)
            {
                var shares = package
                    .Select(p => int.TryParse(p["processor"], out var n) && busy.TryGetValue(n, out var share) ? share : 0d)
                    .ToList();
                percent = (ulong)Math.Round(shares.Count == 0 ? 0 : shares.Average());
            }

            return new CPU
            {
                Name = first.GetValueOrDefault("model name") ?? header.GetValueOrDefault("Hardware") ??
                       header.GetValueOrDefault("Processor") ?? $"{RuntimeInformation.ProcessArchitecture} processor",
                NumberOfCores = (uint)cores,
                PercentProcessorTime = percent
            };
        }).ToList();
    }

    /// <summary>
    /// Disks from /sys/block (loop, RAM and compressed-RAM devices left out), their partitions, and
    /// the mount points of each partition from /proc/mounts.
    /// </summary>
    public void RefreshDriveList()
    {
        if (!Directory.Exists("/sys/block"))
        {
            DriveList = new List<Drive>();
            return;
        }

        var mounts = ReadMounts();
        var drives = new List<Drive>();
        foreach (var path in Directory.GetDirectories("/sys/block").OrderBy(p => p, StringComparer.Ordinal))
        {
            var name = Path.GetFileName(path);
            if (name.StartsWith("loop", StringComparison.Ordinal) || name.StartsWith("ram", StringComparison.Ordinal) ||
                name.StartsWith("zram", StringComparison.Ordinal))
                continue;

            var partitions = Directory.GetDirectories(path)
                .Where(p => File.Exists(Path.Combine(p, "partition")))
                .Select(Path.GetFileName)
                .OrderBy(p => p, StringComparer.Ordinal)
                .ToList();
            // A disk used without a partition table is its own single partition.
            if (partitions.Count == 0) partitions.Add(name);

            drives.Add(new Drive
            {
                Name = "/dev/" + name,
                Model = ReadText(Path.Combine(path, "device", "model")) ??
                        ReadText(Path.Combine(path, "device", "name")) ?? string.Empty,
                PartitionList = partitions.Select(partition => new Partition
                {
                    Name = "/dev/" + partition,
                    VolumeList = mounts.Where(m => m.Device == "/dev/" + partition)
                        .Select(m => new Volume { Name = m.MountPoint }).ToList()
                }).ToList()
            });
        }

        DriveList = drives;
    }

    /// <summary>
    /// The network interfaces other than loopback. With
    /// <paramref name="includeNetworkAdapterConfiguration"/> their addresses, masks, gateways, DNS
    /// and DHCP servers are filled in too.
    /// </summary>
    public void RefreshNetworkAdapterList(bool includeBytesPerSec = true, bool includeNetworkAdapterConfiguration = true)
    {
        // includeBytesPerSec is ignored in this stub. The real library uses it to fill per-second
        // sent and received byte counts, and this NetworkAdapter has no members for those.
        var adapters = new List<NetworkAdapter>();
        foreach (var nic in NetworkInterface.GetAllNetworkInterfaces()
                     .Where(n => n.NetworkInterfaceType != NetworkInterfaceType.Loopback))
        {
            // /sys gives the link speed in Mbit/s, -1 when the link is down.
            var speedText = ReadText($"/sys/class/net/{nic.Name}/speed");
            // Off Linux the /sys speed file is missing, so Speed stays 0 here, unlike the real
            // library, which on Windows takes the speed from WMI.
            var adapter = new NetworkAdapter
            {
                Name = nic.Name,
                AdapterType = nic.NetworkInterfaceType.ToString(),
                MACAddress = nic.GetPhysicalAddress().ToString(),
                Speed = long.TryParse(speedText, out var mbits) && mbits > 0 ? (ulong)mbits * 1_000_000UL : 0UL
            };

            if (includeNetworkAdapterConfiguration)
            {
                var properties = nic.GetIPProperties();
                // IPv4 first, so the IPv4 entries and their masks share the leading indexes.
                foreach (var unicast in properties.UnicastAddresses.OrderBy(u => u.Address.AddressFamily != AddressFamily.InterNetwork))
                {
                    adapter.IPAddressList.Add(unicast.Address);
                    adapter.IPSubnetList.Add(unicast.Address.AddressFamily == AddressFamily.InterNetwork
                        ? unicast.IPv4Mask
                        : PrefixMask(unicast.PrefixLength, 16));
                }

                adapter.DNSServerSearchOrderList = Try(() => properties.DnsAddresses.ToList()) ?? new List<IPAddress>();
                adapter.DefaultIPGatewayList =
                    Try(() => properties.GatewayAddresses.Select(g => g.Address).ToList()) ?? new List<IPAddress>();
                adapter.DHCPServer = Try(() => properties.DhcpServerAddresses.ToList())?.FirstOrDefault() ?? IPAddress.None;
            }

            adapters.Add(adapter);
        }

        NetworkAdapterList = adapters;
    }

    /// <summary>
    /// Busy share in percent of each logical processor, from two readings of /proc/stat.
    /// </summary>
    private static Dictionary<int, double> MeasureBusyShare()
    {
        var before = ReadCpuTimes();
        Thread.Sleep(CpuSampleTime);
        var after = ReadCpuTimes();

        var result = new Dictionary<int, double>();
        foreach (var (cpu, (idle, total)) in after)
        {
            if (!before.TryGetValue(cpu, out var start)) continue;
            var totalDelta = total - start.Total;
            var idleDelta = idle - start.Idle;
            result[cpu] = totalDelta == 0 ? 0 : 100d * (totalDelta - idleDelta) / totalDelta;
        }

        return result;
    }

    private static Dictionary<int, (ulong Idle, ulong Total)> ReadCpuTimes()
    {
        var result = new Dictionary<int, (ulong, ulong)>();
        if (!File.Exists("/proc/stat")) return result;
        foreach (var line in File.ReadLines("/proc/stat"))
        {
            // "cpuN user nice system idle iowait irq softirq steal ..."; the summary line "cpu" is
            // skipped.
            if (!line.StartsWith("cpu", StringComparison.Ordinal) || line.Length < 4 || !char.IsDigit(line[3]))
                continue;
            var fields = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            var values = fields.Skip(1).Take(8).Select(v => ulong.TryParse(v, out var n) ? n : 0UL).ToArray();
            var idle = values.ElementAtOrDefault(3) + values.ElementAtOrDefault(4);
            result[int.Parse(fields[0][3..], CultureInfo.InvariantCulture)] = (idle, values.Aggregate(0UL, (a, b) => a + b));
        }

        return result;
    }

    private static List<(string Device, string MountPoint)> ReadMounts()
    {
        if (!File.Exists("/proc/mounts")) return new List<(string, string)>();
        return File.ReadLines("/proc/mounts")
            .Select(line => line.Split(' '))
            .Where(fields => fields.Length >= 2)
            // Spaces in mount points are written as \040.
            .Select(fields => (fields[0], fields[1].Replace("\\040", " ")))
            .ToList();
    }

    private static IPAddress PrefixMask(int prefixLength, int bytes)
    {
        var mask = new byte[bytes];
        for (var i = 0; i < bytes * 8 && i < prefixLength; i++)
            mask[i / 8] |= (byte)(0x80 >> (i % 8));
        return new IPAddress(mask);
    }

    private static Dictionary<string, string> ReadKeyValues(string path, char separator)
    {
        var result = new Dictionary<string, string>();
        if (!File.Exists(path)) return result;
        foreach (var line in File.ReadLines(path))
        {
            var index = line.IndexOf(separator);
            if (index > 0) result[line[..index].Trim()] = line[(index + 1)..].Trim();
        }

        return result;
    }

    private static ulong KiloBytes(string? value)
    {
        var number = value?.Split(' ', StringSplitOptions.RemoveEmptyEntries).FirstOrDefault();
        return ulong.TryParse(number, out var kb) ? kb * 1024UL : 0UL;
    }

    private static string? Unquote(string? value) => value?.Trim('"');

    /// <summary>
    /// Trimmed content of a small text file (device-tree strings end in NUL), or null when it
    /// cannot be read or is empty.
    /// </summary>
    private static string? ReadText(string path)
    {
        try
        {
            if (!File.Exists(path)) return null;
            var text = File.ReadAllText(path).Trim('\0', ' ', '\n', '\r', '\t');
            return text.Length == 0 ? null : text;
        }
        catch (Exception e) when (e is IOException or UnauthorizedAccessException)
        {
            return null;
        }
    }

    private static T? Try<T>(Func<T> read) where T : class
    {
        try
        {
            return read();
        }
        catch (Exception e) when (e is NetworkInformationException or PlatformNotSupportedException)
        {
            return null;
        }
    }
}
