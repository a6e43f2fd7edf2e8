/*
 * Records, per started experiment, which scripts were started and, for each script, its graph
 * column, its series definitions, the field lists matching a graph template and the measurements
 * with their assigned series.
 */
using System;
using System.Collections.Generic;
using SollaRix.Server.Contract.Infrastructure.Queries;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.GraphColumnTemplates;

[CollectionName(nameof(GraphColumnTemplateStartedExperimentInfo))]
public class GraphColumnTemplateStartedExperimentInfo : ResponseBase
{
    public GraphColumnTemplateStartedExperimentInfo(Guid responseId, long versionNumber,
        List<StartedScriptInfo> list) : base(responseId,
        versionNumber)
    {
        // The list passed in is stored as the same reference, not copied.
        StartedScriptsInfo = list;
    }

    public List<StartedScriptInfo> StartedScriptsInfo { get; set; }
}

public class StartedScriptInfo
{
    public Guid ScriptId { get; set; }
    public Guid GraphColumnId { get; set; }

    /// <summary>
    /// The collections start empty, so a new StartedScriptInfo can be filled in without null
    /// checks.
    /// </summary>
    public List<SeriesDefinitionInStartedScript> SeriesDefinitionsInStartedScript { get; set; } = new();

    public List<FieldListMatchingGraphTemplate> FieldListsMatchingGraphTemplate { get; set; }
        = new();

    public List<MeasurementInStartedScript> MeasurementsInStartedScript { get; set; } = new();
}

public class MeasurementInStartedScript
{
    public Guid MeasurementId { get; set; }
    public Guid ExperimentCellId { get; set; }
    public Guid FieldListId { get; set; }

    public List<Guid> AssignedSeries { get; set; } = new();
}

public class SeriesDefinitionInStartedScript
{
    public Guid GraphId { get; set; }
    public Guid SeriesId { get; set; }
    public string Name { get; set; }
    public Guid FieldListId { get; set; }
}
