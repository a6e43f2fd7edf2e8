namespace SollaRix.Server.WebUi.Domains.ExperimentContexts;

/// <summary>The page shown inside the experiment's frame; the outline marks it.</summary>
public enum ExperimentContextPage
{
	Experiment,
	Script,
	SingleCellDataView,
}
