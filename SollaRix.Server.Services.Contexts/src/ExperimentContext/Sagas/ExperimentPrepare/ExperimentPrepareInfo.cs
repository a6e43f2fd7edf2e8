/*
 * Holds a versioned response for experiment preparation. It keeps a string-keyed count of series
 * to create and the scripts started so far, each with its prepared measurements, and both
 * collections start empty.
 */
using System;
using System.Collections.Generic;
using SollaRix.Server.Contract.Infrastructure.Queries;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ExperimentPrepare;

public class ExperimentPrepareInfo : ResponseBase
{
    public Dictionary<string, int> NumberOfSeriesToCreateInFieldLists { get; set; } = new();
    public List<StartedScript> StartedScripts { get; set; } = new();


    public ExperimentPrepareInfo(Guid responseId, long versionNumber) : base(responseId, versionNumber)
    {
    }
}
