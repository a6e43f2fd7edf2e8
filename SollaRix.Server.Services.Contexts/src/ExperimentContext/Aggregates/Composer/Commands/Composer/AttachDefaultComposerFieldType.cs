/*
 * Mirrors DefaultFieldType member for member, so any numeric cast between them depends on matching
 * order.
 */
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Composer;

public enum AttachDefaultComposerFieldType
{
    Text,
    Decimal,
    Integer,
    Timespan,
}
