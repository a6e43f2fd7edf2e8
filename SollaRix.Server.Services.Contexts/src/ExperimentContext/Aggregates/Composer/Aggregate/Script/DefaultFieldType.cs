/*
 * Lists the kinds of field value. The members take implicit values zero through three, in order.
 */
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Script;

public enum DefaultFieldType
{
	Text,
	Decimal,
	Integer,
	Timespan
}
