/*
 * Collects host hardware, OS, drive, network and database statistics and serves them to queries as
 * one snapshot object. RefreshAll re-reads everything, builds a new StatisticsDto and swaps it
 * into _state with Interlocked.Exchange, while readers take it with Volatile.Read, so a reader
 * gets either the old or the new snapshot whole. RefreshTableSizes only stores sizes that the next
 * RefreshAll copies in, so it must run first for fresh sizes to show. UpdateDiskUsageAsync reads
 * the drive entries of the current snapshot, so RefreshAll must have run at least once before it.
 */
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using Hardware.Info;
using SollaRix.Server.Commands;
using SollaRix.Server.Domain.Systems.Contract.Statistics;
using SollaRix.Server.Domain.Systems.Exports;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Server.Versions;

namespace SollaRix.Server.Domain.Systems.Statistics;

public class StatisticsManager :
  IQueryHandler<GetStatistics, StatisticsDto>,
  ISingleQueryHandler<GetHostName, HostNameDto>,
  IQueryHandler<GetHostName, SingleResult<HostNameDto>>
  , IStatisticsManager
{
  private const int TimeoutSeconds = 10;
  /// <summary>
  /// Reused by every refresh call; TimeoutSeconds is passed in as its timeout.
  /// </summary>
  private readonly HardwareInfo _hardwareInfo = new HardwareInfo(true, TimeSpan.FromSeconds(TimeoutSeconds));
  private readonly string _hostname = Dns.GetHostName();
  private readonly DriveInfo _exportsDriveInfo;
  /// <summary>
  /// Stays null when the database directory does not exist at construction, and the database drive
  /// entry then reports zero size and usage.
  /// </summary>
  private readonly DriveInfo? _postgresDriveInfo;
  private readonly IExportSettings _exportSettings;
  private readonly IStatisticsRepository _statisticsRepository;
  private readonly string? _databaseDirectory;
  /// <summary>
  /// Replaced whole on each RefreshAll and never changed in place.
  /// </summary>
  private StatisticsDto _state;
  /// <summary>
  /// Holds the last RefreshTableSizes result; empty until that runs.
  /// </summary>
  private TableSizeDto[] _tableSizes;
  /// <summary>
  /// Null until UpdateDiskUsageAsync first runs; otherwise a fraction from 0 to 1, not a percent.
  /// </summary>
  private double? _lastDiskUsage;
  private readonly string _serverVersion;
  private readonly string _controllerVersion;


  public StatisticsManager(IExportSettings exportSettings, IVersionNumbers versionNumbers,
    IStatisticsRepository statisticsRepository)
  {
    _exportSettings = exportSettings;
    var vN = versionNumbers;
    _statisticsRepository = statisticsRepository;
    _databaseDirectory = statisticsRepository.GetDatabaseDirectory();
    // Only the root of the export path is kept, so the figures describe the whole volume, e.g.
    // "C:\" for an export path under C:.
    _exportsDriveInfo = new DriveInfo(Path.GetPathRoot(exportSettings.Path)!);
    // Path.Exists is false for a null path, so a repository returning no directory leaves
    // _postgresDriveInfo null.
    if (Path.Exists(_databaseDirectory))
    {
      _postgresDriveInfo = new DriveInfo(Path.GetPathRoot(_databaseDirectory)!);
    }

    // Starts as an empty snapshot so readers get empty arrays and strings rather than null before
    // the first RefreshAll.
    _state = CreateEmptyStatistics();
    _tableSizes = [];
    _serverVersion = vN.GetServerVersionNumber().ToString();
    _controllerVersion = vN.GetControllerTargetVersionNumber().ToString();
  }

  public Task<StatisticsDto> HandleAsync(QueryContext<GetStatistics> context)
  {
    // Volatile.Read pairs with the Interlocked.Exchange in RefreshAll, so the latest published
    // snapshot is returned.
    return Task.FromResult(Volatile.Read(ref _state));
  }

  public Task<SingleResult<HostNameDto>> HandleAsync(QueryContext<GetHostName> context)
  {
    return Task.FromResult(new HostNameDto(_hostname).ToSingleResult());
  }

  public Task UpdateDiskUsageAsync()
  {
    var statistics = Volatile.Read(ref _state);

    // Entries are found by the same paths RefreshAll stored; on the initial empty snapshot First
    // throws InvalidOperationException.
    var exportDrive = statistics.Drives.First(item => item.ElCellDataPath == _exportSettings.Path);
    var dbDrive = statistics.Drives.First(item => item.ElCellDataPath == _databaseDirectory);

    // Takes the fuller of the two drives, e.g. exports 400 of 1000 gives 0.4 and database 900 of
    // 1000 gives 0.9, so 0.9 is stored. A zero database total, as when there is no database drive,
    // counts as 0.
    _lastDiskUsage = Math.Max(exportDrive.DiskUsage / (double)exportDrive.DiskTotal, dbDrive.DiskTotal == 0 ? 0d : dbDrive.DiskUsage / (double)dbDrive.DiskTotal);

    return Task.CompletedTask;
  }

  public double? GetDiskUsage()
  {
    return _lastDiskUsage;
  }

  public StatisticsDto GetStatistics()
  {
    return Volatile.Read(ref _state);
  }

  public void RefreshTableSizes()
  {
    var tableSizes = _statisticsRepository.GetTableSizes();
    // Not visible to queries until the next RefreshAll builds a snapshot.
    _tableSizes = tableSizes.Select(static a => new TableSizeDto(a.tablename, a.bytes)).ToArray();
  }

  public void RefreshAll()
  {
    RefreshHardwareInfo();
    // Used space is the total size minus the free space of the volume.
    var exportUsed = (_exportsDriveInfo.TotalSize - _exportsDriveInfo.TotalFreeSpace);
    var dbUsed = (_postgresDriveInfo?.TotalSize ?? 0) - (_postgresDriveInfo?.TotalFreeSpace ?? 0);
    // Matches the hardware drive by a volume name equal to the drive name with backslashes
    // removed, e.g. "C:\" becomes "C:", ignoring case; no match yields "Unknown" model and device.
    var exportDrive = _hardwareInfo.DriveList.FirstOrDefault(drive =>
      drive.PartitionList.SelectMany(part => part.VolumeList).Any(vol =>
        vol.Name.Equals(_exportsDriveInfo.Name.Replace("\\", string.Empty),
          StringComparison.InvariantCultureIgnoreCase)));
    var dbDrive = _postgresDriveInfo != null ? _hardwareInfo.DriveList.FirstOrDefault(drive =>
      drive.PartitionList.SelectMany(part => part.VolumeList).Any(vol =>
        vol.Name.Equals(_postgresDriveInfo.Name.Replace("\\", string.Empty),
          StringComparison.InvariantCultureIgnoreCase))) : null;
    // Always two entries, exports first and database second. Percentages are truncated by the
    // ushort cast, e.g. 455 used of 1000 gives 45.
    DriveDto[] drives = [
      new DriveDto
      {
        ElCellDataPath = _exportSettings.Path,
        DiskTotal = _exportsDriveInfo.TotalSize,
        DiskUsage = exportUsed,
        DiskUsagePercent = (ushort)(exportUsed / (double)_exportsDriveInfo.TotalSize * 100),
        Model = exportDrive?.Model ?? "Unknown",
        Device = exportDrive?.Name ?? "Unknown",
        DriveName = "Drive Exports"
      },
      new DriveDto
      {
        ElCellDataPath = _databaseDirectory,
        DiskTotal = _postgresDriveInfo?.TotalSize ?? 0,
        DiskUsage = dbUsed,
        DiskUsagePercent = _postgresDriveInfo != null ? (ushort)(dbUsed / (double)_postgresDriveInfo.TotalSize * 100) : (ushort)0,
        Model = dbDrive?.Model ?? "Unknown",
        Device = dbDrive?.Name ?? "Unknown",
        DriveName = "Drive Database"
      }];
    // Incremented inside Select; ToArray enumerates once, so CPUs are numbered 0, 1, 2 in list
    // order.
    ushort cpuNum = 0;
    // RAM percent is also truncated, e.g. 16 GB total with 4 GB available gives 12 GB used and 75.
    Interlocked.Exchange(ref _state, new StatisticsDto
    {
      Ram = new RamDto
      {
        RamTotal = _hardwareInfo.MemoryStatus.TotalPhysical,
        RamUsagePercent =
          (ushort)((_hardwareInfo.MemoryStatus.TotalPhysical - _hardwareInfo.MemoryStatus.AvailablePhysical) /
                   (double)_hardwareInfo.MemoryStatus.TotalPhysical * 100),
        RamUsage = _hardwareInfo.MemoryStatus.TotalPhysical - _hardwareInfo.MemoryStatus.AvailablePhysical
      },
      Os = new OsDto(_hardwareInfo.OperatingSystem.Name, _hardwareInfo.OperatingSystem.VersionString, _hostname),
      Bios = _hardwareInfo.BiosList.Select(bios => new BiosDto(bios.Name, bios.Version)).FirstOrDefault() ??
             new BiosDto("unknown", string.Empty),
      CpuList = _hardwareInfo.CpuList.Select(cpu => new CpuDto
      {
        Name = cpu.Name,
        Number = cpuNum++,
        CpuUsagePercent = (ushort)cpu.PercentProcessorTime,
        NumberOfCores = (ushort)cpu.NumberOfCores
      }).ToArray(),
      Drives = drives,
      NetworkAdapters = GetNetworkAdapterList(),
      Mainboard = _hardwareInfo.MotherboardList.Select(mb => new MainboardDto(mb.Product, mb.Manufacturer))
                    .FirstOrDefault() ?? new MainboardDto("unknown", string.Empty),
      ServerVersion = _serverVersion,
      ControllerVersion = _controllerVersion,
      DatabaseVersion = _statisticsRepository.GetDatabaseVersion(),
      TableSizes = _tableSizes
    });
  }

  /// <summary>
  /// Each list is re-read before RefreshAll reads it from _hardwareInfo.
  /// </summary>
  private void RefreshHardwareInfo()
  {
    _hardwareInfo.RefreshOperatingSystem();
    _hardwareInfo.RefreshMemoryStatus();
    _hardwareInfo.RefreshBIOSList();
    _hardwareInfo.RefreshCPUList(true);
    _hardwareInfo.RefreshDriveList();
    _hardwareInfo.RefreshMotherboardList();
    _hardwareInfo.RefreshNetworkAdapterList(false, true);
  }

  /// <summary>
  /// Any platform other than Windows or Linux gets an empty adapter list.
  /// </summary>
  private NetworkAdapterDto[] GetNetworkAdapterList()
  {
    if (OperatingSystem.IsWindows())
    {
      return GetNetworkAdapterListWindows();
    }

    if (OperatingSystem.IsLinux())
    {
      return GetNetworkAdapterListLinux();
    }

    return [];
  }

  /// <summary>
  /// Uses the HardwareInfo adapter list; adapters are numbered 0, 1, 2 in list order and only IPv4
  /// addresses are kept, each shown with the subnet at the same index.
  /// </summary>
  private NetworkAdapterDto[] GetNetworkAdapterListWindows()
  {
    ushort adapterNum = 0;
    return _hardwareInfo.NetworkAdapterList
      .Select(net => new NetworkAdapterDto
      {
        Type = net.AdapterType,
        Name = net.Name,
        Speed = (long)net.Speed,
        DhcpServer = net.DHCPServer.ToString(),
        MacAddress = net.MACAddress,
        Addresses = net.IPAddressList
          .Where(add => add.AddressFamily == AddressFamily.InterNetwork)
          .Select((address, i) => $"{address} ({net.IPSubnetList[i]})").ToArray(),
        DnsList = net.DNSServerSearchOrderList.ToStringArray(),
        GateWays = net.DefaultIPGatewayList.ToStringArray(),
        Number = adapterNum++
      })
      .ToArray();
  }

  private NetworkAdapterDto[] GetNetworkAdapterListLinux()
  {
    // Throws NotSupportedException when not running on Linux.
    if (!OperatingSystem.IsLinux())
    {
      throw new NotSupportedException();
    }

    var adapters = new List<NetworkAdapterDto>();
    var adapterNum = (ushort)0;
    // The interface named "lo" is skipped; all others are listed with IPv4 addresses only.
    foreach (var net in NetworkInterface.GetAllNetworkInterfaces().Where(net => net.Name != "lo"))
    {
      var ipProperties = net.GetIPProperties();
      var unicastAddresses =
        ipProperties.UnicastAddresses.Where(add => add.Address.AddressFamily == AddressFamily.InterNetwork)
          .ToList();
      // DhcpServer is the first DHCP server address or an empty string, and the MAC is the hex
      // form PhysicalAddress.ToString gives.
      var dto = new NetworkAdapterDto
      {
        Name = net.Name,
        Number = adapterNum++,
        Speed = net.Speed,
        Addresses = unicastAddresses.Select(add => $"{add.Address.ToString()} ({add.IPv4Mask})").ToArray(),
        DhcpServer =
          ipProperties.DhcpServerAddresses.Select(add => add.ToString()).FirstOrDefault() ?? string.Empty,
        DnsList = ipProperties.DnsAddresses.Select(add => add.ToString()).ToArray(),
        GateWays = ipProperties.GatewayAddresses.Select(add => add.Address.ToString()).ToArray(),
        MacAddress = net.GetPhysicalAddress().ToString().Trim(),
        Type = net.NetworkInterfaceType.ToString()
      };

      adapters.Add(dto);
    }

    return adapters.ToArray();
  }

  /// <summary>
  /// Gives the placeholder snapshot used until the first RefreshAll, with no drives, so drive
  /// lookups fail until then.
  /// </summary>
  private StatisticsDto CreateEmptyStatistics()
  {
    return new StatisticsDto
    {
      CpuList = [],
      Drives = [],
      NetworkAdapters = [],
      Os = new OsDto(string.Empty, string.Empty, string.Empty),
      Bios = new BiosDto(string.Empty, string.Empty),
      Mainboard = new MainboardDto(string.Empty, string.Empty),
      Ram =
      new RamDto
      {
        RamUsagePercent = 0,
        RamUsage = 0,
        RamTotal = 0
      },
      ServerVersion = string.Empty,
      ControllerVersion = string.Empty,
      DatabaseVersion = string.Empty,
      TableSizes = []
    };
  }
}
