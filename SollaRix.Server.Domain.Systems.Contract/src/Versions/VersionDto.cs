namespace SollaRix.Server.Domain.Systems.Contract.Versions;

/// <summary>
/// The server's version as text, e.g. "1.2.3.4".
/// </summary>
public record VersionDto(string Version);
