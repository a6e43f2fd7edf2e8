/*
 * Immutable pair of a target version and a root password string.
 */
namespace SollaRix.Server.PatTester.Controller.Updates;

public record UpdateStateParameter(
    Version TargetVersion,
    string RootPassword);
