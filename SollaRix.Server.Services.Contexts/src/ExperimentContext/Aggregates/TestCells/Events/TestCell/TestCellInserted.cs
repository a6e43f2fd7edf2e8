/*
 * Event data for a test cell placed into a device channel. It records the cell tag, the device and
 * channel ids and names, and the experiment, cell group and experiment cell the cell serves. It
 * also holds the PAT button flag, the inserted state, the capabilities and a hash string.
 */
using System;
using System.Collections.Generic;
using SollaRix.Server.Contract.Connections.Query.TestCellInterface.Capabilities;
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Contract.Notification.SignalR.TestCells;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Events.TestCell
{
    public class TestCellInserted : EventBase
    {
        public string              CellTag              { get; set; }
        public Guid                DeviceId             { get; set; }
        public Guid                ChannelId            { get; set; }
        public string              DeviceName           { get; set; }
        public string              ChannelName          { get; set; }
        public Guid                ExperimentId         { get; set; }
        public Guid                CellGroupId          { get; set; }
        public Guid                ExperimentCellId     { get; set; }
        public bool                HasPatButton         { get; set; }
        public InsertedStateEnum   InsertedStateEnum    { get; set; }
        public IList<ITestCellCapability> Capabilities { get; set; }
        /// <summary>
        /// Hash is a plain string here, and this event does not implement ITestCellHash.
        /// </summary>
        public string Hash { get; set; }

        /// <summary>
        /// A flag of the same name is also carried by TestCellExperimentStarted.
        /// </summary>
        public bool IsReusableCell { get; set; }

    }
}
