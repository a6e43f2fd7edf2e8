/*
 * Has the same members in the same order as DefaultfieldListType, so their numeric values line up.
 */
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Composer;

public enum AttachDefaultComposerFieldListType
{
    Input,
    Output,
}
