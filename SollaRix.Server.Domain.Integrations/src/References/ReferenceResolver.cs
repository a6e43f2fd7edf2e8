/*
 * Turns group and script references into Guids for experiment definitions. IdRef values pass
 * through, and NewRef yields a fresh Guid. A NameRef is matched by exact, case-sensitive name. If
 * the experiment is null or nothing matches, a fresh Guid is returned instead, so a caller cannot
 * tell a newly made id from one that was found.
 */
namespace SollaRix.Server.Domain.Integrations.References;

using System.Linq;
using SollaRix.Server.Domain.Integrations.Contract.References;
using SollaRix.Server.Domain.Experiments.Definition.Models;
using SollaRix.Server.Domain.Common.Contract.Scripts;

public static class ReferenceResolver
{
    public static System.Guid ResolveGroup(Ref groupRef, Experiment experiment) => groupRef switch
    {
        IdRef id => id.Value,
        NameRef nr => ResolveGroupByName(nr.Value, experiment),
        NewRef => System.Guid.NewGuid(),
        _ => throw new System.NotSupportedException($"Unsupported reference type: {groupRef.GetType().Name}")
    };

    public static System.Guid ResolveScript(Ref scriptRef, System.Guid experimentId, System.Guid groupId, Experiment experiment, IScript[] scripts) => scriptRef switch
    {
        IdRef id => id.Value,
        NameRef nr => ResolveScriptByName(nr.Value, experimentId, groupId, experiment, scripts),
        NewRef => System.Guid.NewGuid(),
        _ => throw new System.NotSupportedException($"Unsupported reference type: {scriptRef.GetType().Name}")
    };

    private static System.Guid ResolveGroupByName(string name, Experiment experiment)
    { 
        if (experiment == null) return System.Guid.NewGuid();
        var group = experiment.Groups.FirstOrDefault(g => g.Name == name); 
        return group?.Id ?? System.Guid.NewGuid(); 
    }

    private static System.Guid ResolveScriptByName(string name, System.Guid experimentId, System.Guid groupId, Experiment experiment, IScript[] scripts)
    { 
        if (experiment == null) return System.Guid.NewGuid();
        // A script matches only if its target is an experiment script target with both the given
        // experiment id and group id, so a script with the same name in another group or
        // experiment is ignored.
        var script = scripts.FirstOrDefault(s => s.Name == name && s.Target is ExperimentScriptTarget t && t.ExperimentId == experimentId && t.ExperimentCellGroupId == groupId); 
        return script?.Id ?? System.Guid.NewGuid(); 
    }
}
