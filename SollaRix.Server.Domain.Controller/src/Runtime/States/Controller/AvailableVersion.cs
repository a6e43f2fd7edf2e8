/*
 * Pairs a current version string with a target version string.
 */
namespace SollaRix.Server.Domain.Controller.Runtime.States.Controller;

public record AvailableVersion(string CurrentVersion, string TargetVersion);
