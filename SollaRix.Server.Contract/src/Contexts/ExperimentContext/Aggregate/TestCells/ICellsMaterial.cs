/*
 * A material reference made of its id and its name.
 */
namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.TestCells;

public interface ICellsMaterial
{
	Guid MaterialId { get; set; }
	string Name { get; set; }
}
