/*
 * Event data for a test cell whose channel got a new name, carrying the new channel name and the
 * experiment id.
 */
using System;
using SollaRix.Server.Contract.Infrastructure;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Events.TestCell
{
    public class TestCellChannelRenamed : EventBase
    {
        public Guid   ExperimentId { get; set; }
        public string ChannelName  { get; set; }
    }
}
