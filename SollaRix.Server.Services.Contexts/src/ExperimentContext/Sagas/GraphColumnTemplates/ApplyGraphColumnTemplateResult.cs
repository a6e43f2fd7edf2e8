/*
 * Holds a success flag, one column version, and a version number for each Guid key.
 */
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.GraphColumnTemplates;

public class ApplyGraphColumnTemplateResult
{
    public bool Success { get; set; }
    public long ColumnVersion { get; set; }
    /// <summary>
    /// Starts as an empty dictionary, so entries can be added without a null check.
    /// </summary>
    public Dictionary<Guid, long> GraphVersions { get; set; } = new Dictionary<Guid, long>();
}
