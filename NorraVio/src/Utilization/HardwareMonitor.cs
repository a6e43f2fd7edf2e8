/*
 * Background service that, every two seconds, samples CPU usage and temperature, disk and RAM
 * usage, rebuilds a full hardware snapshot, and sends both to the controller actor in a
 * UtilisationChanged message. OS, BIOS, CPU and mainboard details are loaded once at construction,
 * while each cycle reloads only memory status, root-drive sizes and network adapters. On Windows
 * it logs a warning and stops at once. A failed cycle is logged and retried after thirty seconds,
 * and the adapter listing throws on any non-Linux system, so there every cycle fails.
 */
using System.Net.NetworkInformation;
using System.Net.Sockets;
using NorraVio.Device;
using NorraVio.Device.Messages;
using NorraVio.Device.Messages.Messages;
using NorraVio.Device.Messages.Requests;
using NorraVio.Hardware.Extensions;
using NorraVio.HardwareMonitor.Bash;
using Hardware.Info;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace NorraVio.Utilization;

public class HardwareMonitor : BackgroundService
{
    private readonly ControllerActor _controllerActor;
    private readonly Microsoft.Extensions.Logging.ILogger<HardwareMonitor> _logger;

    /// <summary>
    /// Latest snapshot, starting empty; each cycle replaces it with a whole new object instead of
    /// changing it in place.
    /// </summary>
    private StatisticsDto _statistics;
    private readonly HardwareInfo _hardwareInfo = new();
    /// <summary>
    /// Root volume, which is c: on Windows and / elsewhere; its size and free-space values are read
    /// each time they are accessed.
    /// </summary>
    private readonly DriveInfo _driveInfo;

    public HardwareMonitor(
        Microsoft.Extensions.Logging.ILogger<HardwareMonitor> logger,
        ControllerActor controllerActor)
    {
        // Wraps the injected logger with a Scope value of monitor.
        _logger = new ScopedLogger<HardwareMonitor>(logger, new Dictionary<string, object> { { "Scope", "monitor" } });
        // Gives the field a complete object with empty lists before the first refresh.
        _statistics = CreateEmptyStatistics();
        _driveInfo = new DriveInfo(OperatingSystem.IsWindows() ? "c:" : "/");
        _controllerActor = controllerActor;

        // Only memory status is reloaded later, so these static details stay as they were at
        // startup.
        InitHardwareInfo();
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        if (OperatingSystem.IsWindows())
        {
            _logger.LogWarning("{Service} does not support windows", nameof(HardwareMonitor));
            // Returning ends the service with no messages ever sent on Windows.
            return;
        }
        
        // On shutdown, the cancelled delay throws into the catch, which logs it as an error; its
        // own delay then throws again and ends ExecuteAsync with a cancellation exception.
        while (!stoppingToken.IsCancellationRequested)
        {
            try
            {
                var cpuUsage = HardwareHelper.GetCpuUsage();
                var cpuTemp = HardwareHelper.GetCpuTemperature();
                var diskUsage = HardwareHelper.GetDiskUsage();
                var ram = HardwareHelper.GetRamUsageInMb();

                // The snapshot is rebuilt before sending, so the message carries statistics from
                // this same cycle.
                RefreshHardwareInfo(cpuUsage, cpuTemp);

                // Disk and RAM are sent as used divided by total, rounded to two places, and
                // temperature is rounded too (61.237 becomes 61.24); CPU usage is sent as read.
                await _controllerActor.TellAsync(
                    new UtilisationChanged
                    {
                        CpuUtilisation = cpuUsage,
                        CpuTemperature = Math.Round(cpuTemp, 2),
                        HddUtilisation = Math.Round(diskUsage.used / diskUsage.total, 2),
                        RamUtilisation = Math.Round(ram.Used / ram.Total, 2),
                        Statistics = _statistics
                    }
                ).ConfigureAwait(false);
                
                await Task.Delay(2000, stoppingToken).ConfigureAwait(false);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Error occurred while getting hardware monitor data");
                // Waits thirty seconds after a failure instead of the usual two.
                await Task.Delay(30000, stoppingToken).ConfigureAwait(false);
            }
        }
    }

    /// <summary>
    /// Loads the hardware details that later refreshes do not reload, so every snapshot's OS, BIOS,
    /// CPU and mainboard data come from startup.
    /// </summary>
    private void InitHardwareInfo()
    {
        _hardwareInfo.RefreshOperatingSystem();
        _hardwareInfo.RefreshMemoryStatus();
        _hardwareInfo.RefreshBIOSList();
        _hardwareInfo.RefreshCPUList(false);
        _hardwareInfo.RefreshDriveList();
        _hardwareInfo.RefreshMotherboardList();
    }

    /// <summary>
    /// Builds a new StatisticsDto from the given CPU readings, fresh memory status, the root drive
    /// and the network adapters, then swaps it into _statistics.
    /// </summary>
    private void RefreshHardwareInfo(double cpuUsage, double cpuTemp)
    {
        _hardwareInfo.RefreshMemoryStatus();
        // Used bytes are total minus free, for example 500 GB total with 120 GB free gives 380 GB.
        var usedSize = _driveInfo.TotalSize - _driveInfo.TotalFreeSpace;

        // Model and device name come from the first drive HardwareInfo lists, independent of the
        // volume _driveInfo measures, and fall back to Unknown when the list is empty.
        var drive = _hardwareInfo.DriveList.FirstOrDefault();
        var drives = new[]
        {
            new DriveDto
            {
                // The percent is truncated by the ushort cast, so 380 of 500 gives 76.
                DiskTotal = _driveInfo.TotalSize,
                DiskUsage = usedSize,
                DiskUsagePercent = (ushort)(usedSize / (double)_driveInfo.TotalSize * 100d),
                Model = drive?.Model ?? "Unknown",
                Device = drive?.Name ?? "Unknown",
                DriveName = _driveInfo.Name
            }
        };

        // The counter is captured by the CPU lambda and ToArray runs it once, so CPUs are numbered
        // 0, 1, 2 in list order; every entry gets the same overall usage and temperature.
        ushort cpuNum = 0;
        // RAM used is total minus available physical memory, so 8000 total with 2000 available
        // gives 6000 used and 75 percent; BIOS and mainboard take the first entry or a
        // placeholder.
        Interlocked.Exchange(ref _statistics, new StatisticsDto
        {
            Ram = new RamDto
            {
                RamTotal = _hardwareInfo.MemoryStatus.TotalPhysical,
                RamUsagePercent =
                    (ushort)((_hardwareInfo.MemoryStatus.TotalPhysical - _hardwareInfo.MemoryStatus.AvailablePhysical) / (double)_hardwareInfo.MemoryStatus.TotalPhysical *
                             100d),
                RamUsage = _hardwareInfo.MemoryStatus.TotalPhysical - _hardwareInfo.MemoryStatus.AvailablePhysical
            },
            Os = new OsDto(_hardwareInfo.OperatingSystem.Name, _hardwareInfo.OperatingSystem.VersionString),
            Bios = _hardwareInfo.BiosList.Select(bios => new BiosDto(bios.Name, bios.Version)).FirstOrDefault() ?? new BiosDto("unknown", ""),
            CpuList = _hardwareInfo.CpuList.Select(cpu => new CpuDto
            {
                Name = cpu.Name,
                Number = cpuNum++,
                CpuUsagePercent = (ushort)(cpuUsage * 100d),
                NumberOfCores = (ushort)cpu.NumberOfCores,
                Temperature = cpuTemp
            }).ToArray(),
            Drives = drives,
            NetworkAdapters = GetNetworkAdapterList(),
            Mainboard = _hardwareInfo.MotherboardList.Select(mb => new MainboardDto(mb.Product, mb.Manufacturer)).FirstOrDefault() ?? new MainboardDto("unknown", "")
        });
    }

    /// <summary>
    /// Placeholder snapshot with empty arrays and blank names, used until the first refresh
    /// replaces it.
    /// </summary>
    private StatisticsDto CreateEmptyStatistics()
    {
        return new StatisticsDto
        {
            CpuList = [],
            Drives = [],
            NetworkAdapters = [],
            Os = new OsDto(string.Empty, string.Empty),
            Bios = new BiosDto(string.Empty, string.Empty),
            Mainboard = new MainboardDto(string.Empty, string.Empty),
            Ram = new RamDto
            {
                RamUsagePercent = 0,
                RamUsage = 0,
                RamTotal = 0
            }
        };
    }

    private NetworkAdapterDto[] GetNetworkAdapterList()
    {
        if (!OperatingSystem.IsLinux())
        {
            // Throws on every system except Linux, and ExecuteAsync treats this as a failed cycle.
            throw new NotSupportedException();
        }
        
        var infoList = new List<NetworkAdapterDto>();
        ushort num = 0;
        // Skips only the interface named lo; interfaces that are down are still listed.
        var infos =
            NetworkInterface.GetAllNetworkInterfaces()
                .Where(net => net.Name != "lo");

        foreach (var adapter in infos)
        {
            var properties = adapter.GetIPProperties();

            var adds = properties.UnicastAddresses.Where(add => add.Address.AddressFamily == AddressFamily.InterNetwork).ToList();

            // Adapters are numbered from 0 in enumeration order, the DHCP field takes the first
            // server or an empty string, and the MAC is the physical address as a hex string.
            var networkAdapter = new NetworkAdapterDto
            {
                Name = adapter.Name,
                Number = num++,
                Speed = adapter.Speed,

                Addresses = adds.Select(add => $"{add.Address.ToString()} ({add.IPv4Mask})").ToArray(),   
                
                DhcpServer = properties.DhcpServerAddresses.Select(add => add.ToString()).FirstOrDefault() ?? string.Empty,
                DnsList = properties.DnsAddresses.Select(add => add.ToString()).ToArray(),
                GateWays = properties.GatewayAddresses.Select(add => add.Address.ToString()).ToArray(),
                MacAddress = adapter.GetPhysicalAddress().ToString().Trim(),
                Type = adapter.NetworkInterfaceType.ToString()
            };

            infoList.Add(networkAdapter);
        }

        return infoList.ToArray();
    }
}
