/*
 * Ties a script to an experiment and a cell group, with a position and a template source, and
 * optionally a start temperature.
 */
namespace SollaRix.Server.Domain.Common.Contract.Scripts;

public record ExperimentScriptTarget : IScriptTarget
{
    public required Guid ExperimentId { get; set; }

    /// <summary>
    /// The initial names start as empty strings, not null.
    /// </summary>
    public string ExperimentInitialName { get; set; } = "";

    public Guid ExperimentCellGroupId { get; set; }

    public string ExperimentCellGroupInitialName { get; set; } = "";

    public int Position { get; set; }

    /// <summary>
    /// Not required, so this stays null unless it is assigned.
    /// </summary>
    public ITemplateSource TemplateTarget { get; set; } = default!;

    /// <summary>
    /// Null when no start temperature is given.
    /// </summary>
    public ExperimentScriptStartTemperature? StartTemperature { get; set; }
}
