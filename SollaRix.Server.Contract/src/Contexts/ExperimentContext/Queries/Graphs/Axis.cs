namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.Graphs;

/// <summary>
/// Model for a axis for a series.
/// </summary>
public class Axis
{
    /// <summary>
    /// Name of the axis.
    /// </summary>
    public string Name { get; set; }

    /// <summary>
    /// Unit of the axis.
    /// </summary>
    public string Unit { get; set; }

    /// <summary>
    /// FieldId of the axis.
    /// </summary>
    public Guid FieldId { get; set; }

    /// <summary>
    /// True if FieldId is not <c>Guid.Empty</c>.
    /// </summary>
    public bool IsComplete
    {
        // An axis counts as complete on its FieldId alone; Name and Unit may still be null.
        get { return FieldId != Guid.Empty; }
    }

    /// <summary>
    /// Resets the fieldId, name and unit.
    /// </summary>
    public void Reset()
    {
        // After a reset IsComplete is false, because FieldId goes back to Guid.Empty.
        Name = null;
        Unit = null;
        FieldId = Guid.Empty;
    }
}
