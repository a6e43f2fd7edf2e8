/*
 * Command that carries a cell's tag, its EEPROM content and two flags to an existing
 * ChannelAggregate; isCreationCommand is false.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate;
using SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate.Validators.Components;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Commands
{
    [BelongsToAggregate(type: typeof(ChannelAggregate), isCreationCommand: false)]
    public class ChangeCellInfo : CommandBase,
        ICellTag, 
        IEepromContent
    {
        public string CellTag { get; set; }
        public string EepromContent { get; set; }
        /// <summary>
        /// HasPatButton and IsAssignable are outside the ICellTag and IEepromContent interfaces
        /// that the class implements.
        /// </summary>
        public bool HasPatButton { get; set; }
        public bool IsAssignable { get; set; }
    }
}
