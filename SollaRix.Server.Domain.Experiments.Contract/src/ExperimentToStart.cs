/*
 * Names an experiment to start, with cell group and test cell id filters.
 */
namespace SollaRix.Server.Domain.Experiments.Contract;

public record ExperimentToStart(
    Guid ExperimentId,
    Guid[] CellGroupsFilter,
    Guid[] TestCellFilter);
