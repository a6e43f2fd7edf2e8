/*
 * Input or output kind of a script's field list.
 */
namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Script;


public enum ScriptFieldListType
{
	Input,
	Output
}
