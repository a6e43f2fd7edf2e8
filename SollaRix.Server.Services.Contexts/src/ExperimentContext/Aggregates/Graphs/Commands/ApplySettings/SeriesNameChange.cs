/*
 * Carries the target series id together with the new Name to give that series.
 */
using System;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Commands.ApplySettings;

public record SeriesNameChange(Guid SeriesId, string Name) : SeriesIdentification(SeriesId);
