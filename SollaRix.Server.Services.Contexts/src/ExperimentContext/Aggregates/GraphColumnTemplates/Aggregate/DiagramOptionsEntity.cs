/*
 * Seven display flags for a graph's diagram; all default to false, and the aggregate copies each
 * one from the event's diagram options when hydrating.
 */
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColumnTemplates.Aggregate
{
    public class DiagramOptionsEntity
    {
        public bool IsOneToOne { get; set; }

        public bool IsXLog { get; set; }

        public bool IsYLog { get; set; }

        public bool IsXInverted { get; set; }

        public bool IsYInverted { get; set; }

        public bool ShowXZero { get; set; }

        public bool ShowYZero { get; set; }
    }
}
