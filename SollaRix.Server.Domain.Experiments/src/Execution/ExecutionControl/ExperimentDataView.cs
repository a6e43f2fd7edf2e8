namespace SollaRix.Server.Domain.Experiments.Execution.ExecutionControl;

/// <summary>
/// A data view showing a script execution of the experiment.
/// </summary>
public record ExperimentDataView
{
    public Guid Id { get; set; }

    public string Name { get; set; } = string.Empty;

    public string Description { get; set; } = string.Empty;

    /// <summary>
    /// True for the view the execution gets by default (the one of all its channels).
    /// </summary>
    public bool IsDefaultScriptExecutionDataView { get; set; }

    public DateTimeOffset CreatedOn { get; set; }
}
