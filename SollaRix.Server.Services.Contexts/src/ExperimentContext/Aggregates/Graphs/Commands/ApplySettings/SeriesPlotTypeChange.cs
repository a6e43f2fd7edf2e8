/*
 * Carries the target series id together with the PlotType to switch that series to.
 */
using System;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Commands.ApplySettings;

public record SeriesPlotTypeChange(Guid SeriesId, PlotType PlotType) : SeriesIdentification(SeriesId);
