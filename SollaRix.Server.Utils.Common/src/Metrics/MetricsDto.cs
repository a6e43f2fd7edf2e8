/*
 * Holds a metrics snapshot for data-contract serialization, with members written under the
 * camelCase names set by each DataMember attribute.
 */
using System.Runtime.Serialization;

namespace SollaRix.Server.Utils.Common.Metrics;

[DataContract]
public record struct MetricsDto
{
    [DataMember(Name = "count")]
    public long Count { get; set; }

    [DataMember(Name = "sum")]
    public long Sum { get; set; }

    /// <summary>
    /// Count and Sum stay exact longs, while the sliding figures are doubles so averages keep
    /// fractional parts.
    /// </summary>
    [DataMember(Name = "slidingAvg")]
    public double SlidingAvg { get; set; }

    [DataMember(Name = "slidingSum")]
    public double SlidingSum { get; set; }

    [DataMember(Name = "slidingSumOverTime")]
    public double SlidingSumOverTime { get; set; }
    
    [DataMember(Name = "slidingAvgOverTime")]
    public double SlidingAvgOverTime { get; set; }
}
