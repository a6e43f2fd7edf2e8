/*
 * Data classes that System.Text.Json maps from sysstat-style monitoring JSON. HardwareMonitorData
 * is the root: its Sysstat holds a list of Hosts, each Hosts holds Statistics entries, and each
 * entry holds one AvgCpu plus a Disk list. Every reference-typed property starts as an empty
 * string, list or new object, so a JSON document that omits a property leaves a non-null default.
 * Navigation code therefore does not need null checks for absent keys.
 */
using System.Text.Json;
using Microsoft.Extensions.Logging;
using System.Text.Json.Serialization;

namespace NorraVio.Device.Monitors.HelperClasses;

/// <summary>
/// CPU time breakdown, with one double per JSON key.
/// </summary>
public class AvgCpu
{
    [JsonPropertyName("user")]
    public double User { get; set; }

    [JsonPropertyName("nice")]
    public double Nice { get; set; }

    [JsonPropertyName("system")]
    public double System { get; set; }

    [JsonPropertyName("iowait")]
    public double Iowait { get; set; }

    [JsonPropertyName("steal")]
    public double Steal { get; set; }

    [JsonPropertyName("idle")]
    public double Idle { get; set; }
}

/// <summary>
/// Per-device I/O figures. The JSON keys contain slashes and hyphens, which cannot appear in C#
/// identifiers, so each property is bound to its key by JsonPropertyName.
/// </summary>
public class Disk
{
    [JsonPropertyName("disk_device")]
    public string DiskDevice { get; set; } = string.Empty;

    /// <summary>
    /// For example, the key "r/s" binds to the property r_s.
    /// </summary>
    [JsonPropertyName("r/s")]
    public double r_s { get; set; }

    [JsonPropertyName("w/s")]
    public double w_s { get; set; }

    [JsonPropertyName("rkB/s")]
    public double rkB_s { get; set; }

    [JsonPropertyName("wkB/s")]
    public double wkB_s { get; set; }

    [JsonPropertyName("rrqm/s")]
    public double rrqm_s { get; set; }

    [JsonPropertyName("wrqm/s")]
    public double wrqm_s { get; set; }

    [JsonPropertyName("rrqm")]
    public double rrqm { get; set; }

    [JsonPropertyName("wrqm")]
    public double wrqm { get; set; }

    [JsonPropertyName("r_await")]
    public double r_await { get; set; }

    [JsonPropertyName("w_await")]
    public double w_await { get; set; }

    [JsonPropertyName("aqu-sz")]
    public double aqu_sz { get; set; }

    [JsonPropertyName("rareq-sz")]
    public double rareq_sz { get; set; }

    [JsonPropertyName("wareq-sz")]
    public double wareq_sz { get; set; }

    [JsonPropertyName("svctm")]
    public double svctm { get; set; }

    [JsonPropertyName("util")]
    public double util { get; set; }
}

public class HardwareMonitorData
{
    [JsonPropertyName("sysstat")]
    public Sysstat Sysstat { get; set; } = new();
}

public class Hosts
{
    [JsonPropertyName("nodename")]
    public string Nodename { get; set; } = string.Empty;
    [JsonPropertyName("sysname")]
    public string Sysname { get; set; } = string.Empty;

    [JsonPropertyName("release")]
    public string Release { get; set; } = string.Empty;

    [JsonPropertyName("machine")]
    public string Machine { get; set; } = string.Empty;

    /// <summary>
    /// Bound as an int, so this key's JSON value must be an integer number.
    /// </summary>
    [JsonPropertyName("numberofcpus")]
    public int Numberofcpus { get; set; }

    [JsonPropertyName("date")]
    public string Date { get; set; } = string.Empty;

    /// <summary>
    /// A host can carry several Statistics entries, and an empty list is the default when the key
    /// is absent.
    /// </summary>
    [JsonPropertyName("statistics")]
    public IList<Statistics> Statistics { get; set; } = new List<Statistics>();
}

public class Statistics
{
    [JsonPropertyName("avg-cpu")]
    public AvgCpu Avgcpu { get; set; } = new();

    [JsonPropertyName("disk")]
    public IList<Disk> Disk { get; set; } = new List<Disk>();

}

public class Sysstat
{
    /// <summary>
    /// The root's host list, which starts empty so a missing "hosts" key still yields a usable
    /// collection.
    /// </summary>
    [JsonPropertyName("hosts")]
    public IList<Hosts> Hosts { get; set; } = new List<Hosts>();
}
