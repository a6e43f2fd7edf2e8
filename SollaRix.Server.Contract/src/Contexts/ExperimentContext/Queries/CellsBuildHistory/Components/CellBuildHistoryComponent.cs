/*
 * One build history entry: a date with its event data as text.
 */
using System;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.CellsBuildHistory.Components;

public class CellBuildHistoryComponent : ICellBuildHistory
{
    public DateTimeOffset Date { get; set; }

    public string EventData { get; set; }
}
