/*
 * Holds one channel's traffic figures: received and transmitted sums as longs and averages as
 * doubles.
 */
using System.Diagnostics.CodeAnalysis;
using SollaRix.Server.Utils.Common.Mapping;

namespace SollaRix.Server.Domain.Controllers.Contract.Dtos;

public record ChannelUtilizationDto
{
    public long RxSum { get; set; }
    public long TxSum { get; set; }
    public double RxAvg { get; set; }
    public double TxAvg { get; set; }
}
