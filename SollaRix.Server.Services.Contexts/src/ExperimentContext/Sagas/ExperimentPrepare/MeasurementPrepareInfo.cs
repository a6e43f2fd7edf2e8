/*
 * Collects the identifiers, names and flags that describe one measurement being prepared, along
 * with its field details and nested string-to-integer maps; StartedScript keeps a list of these
 * for each script.
 */
using System;
using System.Collections.Generic;
using SollaRix.Server.Contract.Infrastructure.Experiments;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ExperimentPrepare;

public class MeasurementPrepareInfo
{
    /// <summary>
    /// Each scalar property carries a LogPropertyKey attribute with a short key; the two
    /// collections at the end carry none.
    /// </summary>
    [LogPropertyKey("ece")]
    public Guid ExperimentExecutionId { get; set; }

    /// <summary>
    /// The null! initializers only silence nullable warnings, so each string property stays null
    /// until something assigns it.
    /// </summary>
    [LogPropertyKey("ecn")]
    public string ExperimentName { get; set; } = null!;

    [LogPropertyKey("ceci")]
    public Guid ExperimentCellId { get; set; }
    
    [LogPropertyKey("cetag")]
    public string CellTag { get; set; } = null!;

    [LogPropertyKey("cegi")]
    public Guid CellGroupId { get; set; }
    
    [LogPropertyKey("cegn")]
    public string CellGroupName { get; set; } = null!;

    [LogPropertyKey("scid")]
    public Guid ScriptId { get; set; }
    
    [LogPropertyKey("cmpi")]
    public Guid ComposerId { get; set; }

    [LogPropertyKey("cmpn")]
    public string ComposerName { get; set; } = null!;

    [LogPropertyKey("devi")]
    public Guid DeviceId { get; set; }

    [LogPropertyKey("chi")]
    public Guid ChannelId { get; set; }

    [LogPropertyKey("fli")]
    public Guid FieldListId { get; set; }

    [LogPropertyKey("mi")]
    public Guid MeasurementId { get; set; }

    [LogPropertyKey("isAdded")]
    public bool IsAddedToCell { get; set; }

    [LogPropertyKey("islog")]
    public bool IsLogfile { get; set; }

    [LogPropertyKey("fn")]
    public string FileName { get; set; } = null!;

    [LogPropertyKey("ci")]
    public Guid CorrelationId { get; set; }

    [LogPropertyKey("ei")]
    public Guid EventId { get; set; }
    public List<FieldDetails> FieldDetailsList { get; set; } = new();
    /// <summary>
    /// Only the outer Guid-keyed dictionary starts out existing; each inner string-to-int map must
    /// be created before values are added under that Guid.
    /// </summary>
    public Dictionary<Guid, Dictionary<string, int>> StringIntegerMapping { get; set; } = new();
}
