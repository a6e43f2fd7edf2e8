/*
 * Event carrying an experiment id and a count of series to create per field list, keyed by string
 * and starting as an empty dictionary.
 */
using System;
using System.Collections.Generic;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColumnTemplates.Events;

public class ExpectedSeriesToCreateDelivered : EventBase
{
    public Guid ExperimentId { get; set; }
    public Dictionary<string, int> NumberOfSeriesToCreateInFieldLists { get; set; } = new();
}
