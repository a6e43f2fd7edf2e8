/*
 * Lists four default composer field value kinds: Text, Decimal, Integer and Timespan, numbered 0
 * to 3.
 */
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Events.Composer;

public enum DefaultComposerFieldType
{
    Text,
    Decimal,
    Integer,
    Timespan
}
