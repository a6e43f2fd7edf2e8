/*
 * Query records and DTOs for server statistics and the host name. StatisticsDto gathers CPU, RAM,
 * drive, network, OS, BIOS, mainboard, version and table size records. Its members are required
 * init properties, so every part must be set when the snapshot is built.
 */
using SollaRix.Server.Utils.Common.CQRS;

namespace SollaRix.Server.Domain.Systems.Contract.Statistics;

/// <summary>
/// A snapshot of the server machine: hardware, drives of the exports and the database, network
/// adapters, versions and database table sizes. Sizes are in bytes.
/// </summary>
[EntityInformation(Name = "Statistics")]
public record GetStatistics : IQuery<StatisticsDto>;

/// <summary>
/// The name of the machine the server runs on.
/// </summary>
[EntityInformation(Name = "Statistics")]
public record GetHostName : ISingleQuery<HostNameDto>;

public record HostNameDto(string HostName) : IServerDto;

public record StatisticsDto : IServerDto
{
    public required CpuDto[] CpuList { get; init; }

    public required DriveDto[] Drives { get; init; }

    public required NetworkAdapterDto[] NetworkAdapters { get; init; }

    public required OsDto Os { get; init; }

    public required BiosDto Bios { get; init; }

    public required MainboardDto Mainboard { get; init; }

    public required RamDto Ram { get; init; }

    public required string ServerVersion { get; init; }

    public required string ControllerVersion { get; init; }

    public required string DatabaseVersion { get; init; }

    public required TableSizeDto[] TableSizes { get; init; }
}

public record CpuDto
{
    public required string Name { get; init; }

    /// <summary>
    /// Number is an index kept as ushort, like the usage percentages and core counts.
    /// </summary>
    public required ushort Number { get; init; }

    public required ushort CpuUsagePercent { get; init; }

    public required ushort NumberOfCores { get; init; }
}

public record RamDto
{
    public required ushort RamUsagePercent { get; init; }

    /// <summary>
    /// RAM figures are ulong, while the drive figures below are long.
    /// </summary>
    public required ulong RamUsage { get; init; }

    public required ulong RamTotal { get; init; }
}

/// <summary>
/// ElCellDataPath is the folder the drive holds (exports or database).
/// </summary>
public record DriveDto
{
    /// <summary>
    /// Required yet nullable, so it must be set explicitly, and null is allowed.
    /// </summary>
    public required string? ElCellDataPath { get; init; }

    public required string Device { get; init; }

    public required string DriveName { get; init; }

    public required string Model { get; init; }

    public required long DiskUsage { get; init; }

    /// <summary>
    /// Usage percent is given beside the raw usage and total of the drive.
    /// </summary>
    public required ushort DiskUsagePercent { get; init; }

    public required long DiskTotal { get; init; }
}

public record NetworkAdapterDto
{
    public required string Name { get; init; }

    public required ushort Number { get; init; }

    /// <summary>
    /// Speed is a long; addresses, DNS servers and gateways are arrays, so an adapter can list
    /// several.
    /// </summary>
    public required long Speed { get; init; }

    public required string[] Addresses { get; init; }

    public required string DhcpServer { get; init; }

    public required string[] DnsList { get; init; }

    public required string[] GateWays { get; init; }

    public required string MacAddress { get; init; }

    public required string Type { get; init; }
}

/// <summary>
/// The OS, BIOS and mainboard records are positional, with all values set through the constructor.
/// </summary>
public record OsDto(string Name, string Version, string Hostname);

public record BiosDto(string Name, string Version);

public record MainboardDto(string Name, string Manufacturer);

/// <summary>
/// One entry per table, its size held as ulong.
/// </summary>
public record TableSizeDto(string TableName, ulong Size);
