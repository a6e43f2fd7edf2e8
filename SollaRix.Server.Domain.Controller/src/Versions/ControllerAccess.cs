namespace SollaRix.Server.Domain.Controller.Versions;

/// <summary>
/// Host and login used to update a controller over SSH.
/// </summary>
public record ControllerAccess(string Hostname, string User, string Password);
