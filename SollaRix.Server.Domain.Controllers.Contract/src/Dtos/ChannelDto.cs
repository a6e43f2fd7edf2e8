/*
 * Carries one channel's name, firmware, cell, temperature controller, board, connection and error
 * states, multimeter state and traffic sums and averages. Its static comparer treats two channels
 * as equal when Id, State and ChannelErrorState match, ignoring every other property.
 */
using System.Diagnostics.CodeAnalysis;
using SollaRix.Server.Utils.Common.Mapping;

namespace SollaRix.Server.Domain.Controllers.Contract.Dtos;

public record ChannelDto
{
    public string? Name { get; set; }
    public FirmwareDto? Firmware { get; set; }
    public CellDto? Cell { get; set; }
    public TemperatureControllerInChannelStateDto? TemperatureController { get; set; }

    [Key]
    public Guid Id { get; set; }

    public BoardDto? Board { get; set; }
    public BoardConnectionStateDto? State { get; set; }
    public string? StateDescription { get; set; }
    public MultiMeterStateDto? MultiMeter { get; set; }
    public long RxSum { get; set; }
    public long TxSum { get; set; }
    public ChannelErrorStateDto? ChannelErrorState { get; set; }
    public bool IsTesting { get; set; }
    
    public double RxAvg { get; set; }
    public double TxAvg { get; set; }
    
    public static IEqualityComparer<ChannelDto> ChannelStateComparer { get; } = new IdStateChannelErrorStateEqualityComparer();

    private sealed class IdStateChannelErrorStateEqualityComparer : IEqualityComparer<ChannelDto>
    {
        public bool Equals(ChannelDto? x, ChannelDto? y)
        {
            if (ReferenceEquals(x, y)) return true;
            if (ReferenceEquals(x, null)) return false;
            if (ReferenceEquals(y, null)) return false;
            // Instances of different runtime types are never equal, even with matching values.
            if (x.GetType() != y.GetType()) return false;
            // ChannelErrorStateDto is a record, so error states match by severity and message, and
            // two null error states count as equal.
            return x.Id.Equals(y.Id) && x.State == y.State && Equals(x.ChannelErrorState, y.ChannelErrorState);
        }

        /// <summary>
        /// Hashes exactly the three values Equals compares, so channels equal under this comparer
        /// always share a hash.
        /// </summary>
        public int GetHashCode(ChannelDto obj) => HashCode.Combine(obj.Id, obj.State, obj.ChannelErrorState);
    }
}
