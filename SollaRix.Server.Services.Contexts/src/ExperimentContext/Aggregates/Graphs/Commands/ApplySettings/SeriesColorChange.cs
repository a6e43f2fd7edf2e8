/*
 * Pairs the target series id with the colour to give it, inheriting the id from
 * SeriesIdentification.
 */
using System;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Commands.ApplySettings;

public record SeriesColorChange(Guid SeriesId, SeriesColor SeriesColor) : SeriesIdentification(SeriesId);
