/*
 * Mutable record for a temperature controller as seen from one channel: its id, its name and an
 * IsFixed flag. All three members are required, so initializers must set each of them. The
 * protected copy constructor copies all three and carries SetsRequiredMembers, so `with` clones
 * need no initializer.
 */
using System.Diagnostics.CodeAnalysis;

namespace NorraVio.Device.Messages.Controllers
{
    public record TemperatureControllerInChannelStateDto
    {
        public required Guid TemperatureControllerId { get; set; }
        public required string TemperatureControllerName { get; set; }
        public required bool IsFixed { get; set; }

        [SetsRequiredMembers]
        protected TemperatureControllerInChannelStateDto(TemperatureControllerInChannelStateDto original)
        {
            TemperatureControllerId = original.TemperatureControllerId;
            TemperatureControllerName = original.TemperatureControllerName;
            IsFixed = original.IsFixed;
        }

        public TemperatureControllerInChannelStateDto()
        {
        }
    }
}
