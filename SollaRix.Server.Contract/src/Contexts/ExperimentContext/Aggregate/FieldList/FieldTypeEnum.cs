/*
 * Field data types, in the same order as MeasurementValueType, so the numbers coincide.
 */
namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.FieldList;

public enum FieldTypeEnum
{
	Text,
	Decimal,
	Integer,
	Timespan
}
