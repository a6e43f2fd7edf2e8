/*
 * Two script kinds, Composer (0) and CustomScript (1), with the same members as the
 * ExperimentDefinitions enum.
 */
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutions;

public enum ScriptTypeEnum
{
    Composer,
    CustomScript
}
