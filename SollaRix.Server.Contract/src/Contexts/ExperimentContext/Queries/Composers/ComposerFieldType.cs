/*
 * Composer field data types, ordered like FieldTypeEnum so the numeric values match.
 */
namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.Composers;

public enum ComposerFieldType
{
    Text,
    Decimal,
    Integer,
    Timespan
}
