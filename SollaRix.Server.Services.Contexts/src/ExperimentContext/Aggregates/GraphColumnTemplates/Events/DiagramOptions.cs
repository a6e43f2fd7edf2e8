/*
 * Holds the on/off display flags of a diagram: the one-to-one flag, logarithmic and inverted flags
 * per axis, and whether each axis shows zero.
 */
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColumnTemplates.Events;

public class DiagramOptions
{
    public bool IsOneToOne { get; set; }
    public bool IsXLog { get; set; }
    public bool IsYLog { get; set; }
    public bool IsXInverted { get; set; }
    public bool IsYInverted { get; set; }
    public bool ShowXZero { get; set; }
    public bool ShowYZero { get; set; }
}
