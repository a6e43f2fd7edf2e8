/*
 * Plain data classes describing a cell group as a nested snapshot: a CellGroup holds a list of
 * Cell entries, and each Cell holds its device and channel ids and names, a tag, two electrode
 * weights and a list of Script entries. No logic runs here, so the objects only carry values.
 */
using System;
using System.Collections.Generic;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.Experiment
{
    public class Script
    {
        public Guid ScriptId { get; set; }
        public Guid ComposerId { get; set; }
        public int PositionInList { get; set; }
        public string ComposerName { get; set; }
        public Guid GraphColumnId { get; set; }
        public ScriptTypeEnum ScriptType { get; set; }
        public bool IsProgressPossible { get; set; }
        public Guid GraphColumnTemplateId { get; set; }
    }

    public class Cell
    {
        public Guid ExperimentCellId { get; set; }
        public Guid DeviceId { get; set; }
        public Guid ChannelId { get; set; }
        public string CellTag { get; set; }
        /// <summary>
        /// Not initialised here, so it stays null until a caller assigns a list.
        /// </summary>
        public IList<Script> Scripts { get; set; }
        public string ChannelName { get; set; }
        public string DeviceName { get; set; }
        public decimal Electrode1Weight { get; set; }
        public decimal Electrode2Weight { get; set; }
    }

    public class CellGroup
    {
        public Guid CellGroupId { get; set; }
        public string CellGroupName { get; set; }
        public IList<Cell> Cells { get; set; }
    }
}
