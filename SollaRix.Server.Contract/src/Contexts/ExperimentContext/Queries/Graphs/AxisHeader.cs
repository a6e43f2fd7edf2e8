namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.Graphs;

/// <summary>
/// Model for an axis header used by the GraphModel.
/// </summary>
public class AxisHeader
{
    /// <summary>
    /// FieldId of the Axis.
    /// </summary>
    public Guid FieldId { get; set; }

    /// <summary>
    /// Name of the requested field.
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Unit of the requested field.
    /// </summary>
    public string Unit { get; set; }
}
