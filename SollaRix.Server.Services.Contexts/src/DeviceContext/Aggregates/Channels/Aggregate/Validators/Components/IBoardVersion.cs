/*
 * Contract for commands carrying board version, firmware version and firmware date strings.
 * Implementing it is what lets BoardVersion<T> be included for a command, as
 * ChangeBoardInfoValidator does for ChangeBoardInfo.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate.Validators.Components
{
    public interface IBoardVersion : ICommand, ICommunicationObject
    {
        /// <summary>
        /// 
        /// 【必】
        /// 
        /// </summary>
        public string BoardVersion { get; set; }

        /// <summary>
        /// 
        /// 【必】
        /// 
        /// </summary>
        public string FirmwareVersion { get; set; }

        /// <summary>
        /// 
        /// 【必】
        /// 
        /// </summary>
        public string FirmwareDate { get; set; }
    }
}
