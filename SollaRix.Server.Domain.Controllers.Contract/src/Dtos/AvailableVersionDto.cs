namespace SollaRix.Server.Domain.Controllers.Contract.Dtos;

/// <summary>
/// Data object representing an available firmware update from the perspective of the backend.
/// </summary>
/// <param name="CurrentVersion">
/// The firmware version currently detected on the system.
/// </param>
/// <param name="TargetVersion">
/// The version of the firmware update that will be installed.
/// </param>
public record AvailableVersionDto(string CurrentVersion, string TargetVersion);
