using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.StreamExportDefinitions;
using SollaRix.Server.Contract.Infrastructure.Queries;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.StreamExportDefinitions;

/// <summary>
/// Read model for StreamExportDefinition projection.
/// </summary>
public class StreamExportDefinition : ResponseBase
{
    /// <summary>
    /// Constructor for StreamExportDefinition.
    /// </summary>
    /// <param name="responseId"></param>
    /// <param name="versionNumber"></param>
    /// <param name="exportName"></param>
    public StreamExportDefinition(Guid responseId, long versionNumber, string exportName) : base(responseId, versionNumber)
    {
        // Only the name is set on construction. DestinationTemplate stays null,
        // ExportSerialisation keeps the enum default and IsAutoExportActive stays false until they
        // are set.
        ExportName = exportName;
    }

    /// <summary>
    /// Export name.
    /// </summary>
    public string ExportName { get; set; }

    /// <summary>
    /// Destination template.
    /// </summary>
    public Uri DestinationTemplate { get; set; }

    /// <summary>
    /// SerializationTarget enum.
    /// </summary>
    public ExportSerialisationEnum ExportSerialisation { get; set; }

    /// <summary>
    /// If StreamExportDefinition is active or not.
    /// </summary>
    public bool IsAutoExportActive { get; set; }
}
