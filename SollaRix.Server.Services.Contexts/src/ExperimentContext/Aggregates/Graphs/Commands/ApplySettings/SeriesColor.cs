
/*
 * Immutable colour value with red, green, blue and alpha channels, each a byte from 0 to 255.
 */
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Commands.ApplySettings;

public record SeriesColor(byte Red, byte Green, byte Blue, byte Alpha);
