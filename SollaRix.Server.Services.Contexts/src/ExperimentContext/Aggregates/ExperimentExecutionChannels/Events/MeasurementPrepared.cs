/*
 * Event data describing a measurement that is ready to record. It identifies the cell, composer,
 * script, measurement and field list, and carries the field details, the file name, the logfile
 * and hardware reduction flags, and string-to-integer mappings. Its fields match
 * MeasurementToCellAdded one for one.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.ExperimentExecutionChannels;
using SollaRix.Server.Contract.Infrastructure;
using SollaRix.Server.Contract.Infrastructure.Experiments;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Events
{
    public class MeasurementPrepared : EventBase
    {
        public string ExperimentName { get; set; }
        public Guid DeviceId { get; set; }
        public Guid ChannelId { get; set; }
        public string CellTag { get; set; }
        public Guid CellGroupId { get; set; }
        public string CellGroupName { get; set; }

        public Guid ExperimentExecutionId { get; set; }
        public string ComposerName { get; set; }
        public Guid ComposerId { get; set; }
        public Guid ScriptId { get; set; }
        public Guid MeasurementId { get; set; }
        public Guid FieldListId { get; set; }
        /// <summary>
        /// It starts as an empty list, so readers can enumerate it without a null check unless a
        /// caller assigns null.
        /// </summary>
        public List<FieldDetails> FieldDetailsList { get; set; } = new();
        public string FileName { get; set; }
        public bool IsLogfile { get; set; }
        public bool HardwareReductionEnabled { get; set; }
        /// <summary>
        /// The outer key is a Guid, and each inner dictionary maps a string to an Int32. It starts
        /// empty, like FieldDetailsList.
        /// </summary>
        public Dictionary<Guid, Dictionary<string, Int32>> StringIntegerMapping { get; set; } = new();
    }
}
