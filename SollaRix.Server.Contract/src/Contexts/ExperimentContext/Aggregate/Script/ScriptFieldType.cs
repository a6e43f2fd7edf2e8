/*
 * Script field data types, ordered like FieldTypeEnum so the numeric values match.
 */
namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Script;

public enum ScriptFieldType
{
	Text,
	Decimal,
	Integer,
	Timespan
}
