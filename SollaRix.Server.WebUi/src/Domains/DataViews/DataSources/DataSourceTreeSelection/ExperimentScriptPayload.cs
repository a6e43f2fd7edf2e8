/*
 * Bundles an experiment, a cell group and a script as a tree item payload, with record equality
 * comparing all three values.
 */
using SollaRix.Server.Domain.Experiments.Contract.Dtos;

namespace SollaRix.Server.WebUi.Domains.DataViews.DataSources.DataSourceTreeSelection;

public record ExperimentScriptPayload(ExperimentDto Experiment, ExperimentCellGroupDto CellGroup, ExperimentScriptDto Script) : IGenericTreeItemPayload;
