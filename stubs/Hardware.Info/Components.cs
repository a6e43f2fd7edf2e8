// Stand-in for the Hardware.Info package: the hardware descriptions its callers read.

using System.Net;

namespace Hardware.Info;

/// <summary>
/// The running operating system. (Not named OperatingSystem, which would clash with
/// System.OperatingSystem in the callers.)
/// </summary>
public class OS
{
    public string Name { get; set; } = string.Empty;
    public string VersionString { get; set; } = string.Empty;
}

/// <summary>
/// Physical memory in bytes.
/// </summary>
public class MemoryStatus
{
    public ulong TotalPhysical { get; set; }
    public ulong AvailablePhysical { get; set; }
}

public class BIOS
{
    public string Name { get; set; } = string.Empty;
    public string Version { get; set; } = string.Empty;
}

/// <summary>
/// One processor package.
/// </summary>
public class CPU
{
    public string Name { get; set; } = string.Empty;
    public uint NumberOfCores { get; set; }

    /// <summary>
    /// Busy share of the package in percent; filled only when RefreshCPUList is asked for it.
    /// </summary>
    public ulong PercentProcessorTime { get; set; }
}

/// <summary>
/// One disk, with its partitions and, through them, the mounted volumes.
/// </summary>
public class Drive
{
    /// <summary>
    /// Device path, e.g. /dev/sda.
    /// </summary>
    public string Name { get; set; } = string.Empty;
    public string Model { get; set; } = string.Empty;
    public List<Partition> PartitionList { get; set; } = new();
}

public class Partition
{
    public string Name { get; set; } = string.Empty;
    public List<Volume> VolumeList { get; set; } = new();
}

/// <summary>
/// A mounted file system; its Name is the mount point, as System.IO.DriveInfo.Name gives it.
/// </summary>
public class Volume
{
    public string Name { get; set; } = string.Empty;
}

public class Motherboard
{
    public string Manufacturer { get; set; } = string.Empty;
    public string Product { get; set; } = string.Empty;
}

public class NetworkAdapter
{
    public string Name { get; set; } = string.Empty;
    public string AdapterType { get; set; } = string.Empty;
    public string MACAddress { get; set; } = string.Empty;

    /// <summary>
    /// Link speed in bits per second (0 when unknown).
    /// </summary>
    public ulong Speed { get; set; }

    public IPAddress DHCPServer { get; set; } = IPAddress.None;
    public List<IPAddress> IPAddressList { get; set; } = new();

    /// <summary>
    /// Subnet mask of each entry of IPAddressList, at the same index.
    /// </summary>
    public List<IPAddress> IPSubnetList { get; set; } = new();
    public List<IPAddress> DNSServerSearchOrderList { get; set; } = new();
    public List<IPAddress> DefaultIPGatewayList { get; set; } = new();
}
