/*
 * Immutable positional record holding an experiment's id, name and open flag.
 */
namespace SollaRix.Server.Domain.Scripts.Scripts.CrossDomain;

public record ScriptExperiment(Guid Id, string Name, bool IsOpen);
