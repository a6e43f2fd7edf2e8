/*
 * Immutable positional reference naming a cell group and the experiment it belongs to.
 */
namespace SollaRix.Server.Domain.TestCells.Contract.Dtos;

public record CellGroupReferenceDto( Guid ExperimentId, string ExperimentName, Guid CellGroupId, string CellGroupName );
