/*
 * Immutable snapshot of a machine's hardware and usage figures: arrays of CPU, drive and network
 * adapter records plus single OS, BIOS, mainboard and RAM records. Every property is required and
 * init-only, so it must be set in the object initializer and cannot change afterwards. Record
 * equality compares the arrays by reference, not by their contents.
 */
namespace NorraVio.Device.Messages.Messages;

public record StatisticsDto
{
	public required CpuDto[] CpuList { get; init; }
	public required DriveDto[] Drives { get; init; }
	public required NetworkAdapterDto[] NetworkAdapters { get; init; }
	public required OsDto Os { get; init; }
	public required BiosDto Bios { get; init; }
	public required MainboardDto Mainboard { get; init; }
	public required RamDto Ram { get; init; }
}

public record CpuDto
{
	public CpuDto()
	{
		Name = string.Empty;
	}

	public required string Name { get; init; }
	/// <summary>
	/// These counts are unsigned 16-bit values, so they cannot hold negative numbers.
	/// </summary>
	public required ushort CpuUsagePercent { get; init; }
	public required ushort NumberOfCores { get; init; }
	public required ushort Number { get; init; }
	public required double Temperature { get; init; }
}

public record RamDto
{
	public required ushort RamUsagePercent { get; init; }
	public required ulong RamUsage { get; init; }
	public required ulong RamTotal { get; init; }
}

public record DriveDto
{
	public required string Device { get; init; }
	public required string DriveName { get; init; }
	public required string Model { get; init; }
	/// <summary>
	/// Drive sizes use signed long, while RamDto uses unsigned ulong.
	/// </summary>
	public required long DiskUsage { get; init; }
	public required ushort DiskUsagePercent { get; init; }
	public required long DiskTotal { get; init; }
}
