/*
 * Lists two default composer field list kinds, Input (0) and Output (1).
 */
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Events.Composer;

public enum DefaultComposerFieldListType
{
    Input,
    Output
}
