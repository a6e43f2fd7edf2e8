/*
 * Pairs an experiment with a cell group as a tree item payload; being a record, two payloads are
 * equal when both values are equal.
 */
using SollaRix.Server.Domain.Experiments.Contract.Dtos;

namespace SollaRix.Server.WebUi.Domains.DataViews.DataSources.DataSourceTreeSelection;

public record ExperimentCellGroupPayload(ExperimentDto Experiment, ExperimentCellGroupDto CellGroup) : IGenericTreeItemPayload;
