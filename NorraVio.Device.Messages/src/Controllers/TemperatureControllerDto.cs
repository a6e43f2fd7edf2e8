/*
 * Mutable record describing one temperature controller: its identity, assignment mode, type,
 * current temperature and optional set-point temperature. Any object initializer must set the four
 * required members. The protected copy constructor copies all six properties and is the one `with`
 * expressions use to clone. SetsRequiredMembers on that constructor means callers of it need not
 * supply the required members again.
 */
using System.Diagnostics.CodeAnalysis;
using SollaRix.Server.Utils.Common.Mapping;

namespace NorraVio.Device.Messages.Controllers
{
    public record TemperatureControllerDto
    {
        [Key] public required Guid TemperatureControllerId { get; set; }
        public required string TemperatureControllerName { get; set; }
        public required TemperatureControllerAssignmentModeDto AssignmentMode { get; set; }
        public required TemperatureControllerTypeDto Type { get; set; }

        public double Temperature { get; set; }
        /// <summary>
        /// Null when no set point is held, whereas Temperature has no empty state and defaults to
        /// 0.
        /// </summary>
        public double? SetPointTemperature { get; set; }

        [SetsRequiredMembers]
        protected TemperatureControllerDto(TemperatureControllerDto original)
        {
            TemperatureControllerId = original.TemperatureControllerId;
            TemperatureControllerName = original.TemperatureControllerName;
            AssignmentMode = original.AssignmentMode;
            Type = original.Type;
            Temperature = original.Temperature;
            SetPointTemperature = original.SetPointTemperature;
        }

        public TemperatureControllerDto()
        {
        }
    }
}
