/*
 * Record for one data view slot, pairing a required id, name and full script execution reference
 * with an optional chart series style.
 */
using System;

using SollaRix.Server.Domain.Measurements.Charts.Models;
using SollaRix.Server.Domain.Measurements.Models;

namespace SollaRix.Server.Domain.Measurements.DataViews.Models;

public record DataViewSlot()
{
    #region Properties

    public required Guid SlotId
    {
        get;
        init;
    }

    public required string Name
    {
        get;
        init;
    }

    public required FullScriptExecutionReference ScriptExecution
    {
        get;
        init;
    }

    /// <summary>
    /// Unlike the required init-only properties, Style may stay null and has a public setter, so it
    /// can change after construction.
    /// </summary>
    public ChartSeriesStyle? Style
    {
        get;
        set;
    }

    #endregion
}
