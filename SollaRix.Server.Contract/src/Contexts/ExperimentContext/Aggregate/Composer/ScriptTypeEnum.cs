/*
 * Names the script kinds: composer-built, custom, random and multiple random.
 */
namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;

public enum ScriptTypeEnum { Composer, CustomScript, Random, MultipleRandom }
