/*
 * Script kinds Composer and CustomScript, numbered 0 and 1 as in the composer enum.
 */
namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Script;

public enum ScriptTypeEnum { Composer, CustomScript }
