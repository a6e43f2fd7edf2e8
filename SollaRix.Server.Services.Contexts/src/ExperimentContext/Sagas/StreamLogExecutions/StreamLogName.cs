/*
 * Names the collection holding one log measurement's entries: measurementlog- followed by the
 * measurement Guid.
 */
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.StreamLogExecutions;

public static class StreamLogName
{
    public static string GetCollectionName(Guid logMeasurementId)
    {
        return $"measurementlog-{logMeasurementId}";
    }
}
