/*
 * Positional record holding a firmware version and date, both as strings.
 */
namespace SollaRix.Server.Domain.Controllers.Contract.Dtos;

public record FirmwareDto(string Version, string Date);
