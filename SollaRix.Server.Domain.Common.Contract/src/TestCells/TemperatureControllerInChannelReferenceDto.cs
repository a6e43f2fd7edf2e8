/*
 * Identifies a channel's temperature controller by id and name, with an IsFixed flag.
 */
namespace SollaRix.Server.Domain.Common.Contract.TestCells;

public record TemperatureControllerInChannelReferenceDto(Guid TemperatureControllerId, string TemperatureControllerName, bool IsFixed);
