/*
 * Marks whether a field list holds input or output fields.
 */
namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.FieldList;

public enum FieldListTypeEnum
{
	Input,
	Output
}
