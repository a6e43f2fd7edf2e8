/*
 * Pairs one script id with the measurements prepared for it, and the list starts empty.
 */
using System;
using System.Collections.Generic;


namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ExperimentPrepare;

public class StartedScript
{
    public Guid ScriptId { get; set; }
    public List<MeasurementPrepareInfo> PreparedMeasurements { get; set; } = new();
}
