/*
 * Base record holding the Guid of the series that a settings change targets.
 */
using System;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Commands.ApplySettings;

public record SeriesIdentification(Guid SeriesId);
