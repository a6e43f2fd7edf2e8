/*
 * Snapshot state for a field list aggregate, holding its fields and the series-to-axis-field
 * pairs, with snapshots enabled and a threshold of 20 events set through the SnapshotBase
 * overrides.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.FieldList;
using SollaRix.Server.Contract.Infrastructure.Commands;
using System;
using System.Collections.Generic;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.FieldLists.Aggregate
{
    public class SeriesAxisFieldInfo
    {
        public Guid SeriesId { get; set; }
        public Guid AxisFieldId { get; set; }
    }

    public class FieldListSnaphot : SnapshotBase
    {
        public override bool AllowSnapshots => true;
        public override int NumberOfEventsBeforeSnapshot => 20;

        public IList<FieldEntity> Fields { get; set; } = new List<FieldEntity>();

		/// <summary>
		/// Each entry pairs a series Guid with its axis field Guid, and the list starts empty
		/// rather than null.
		/// </summary>
		public List<SeriesAxisFieldInfo> SeriesAxisFieldInfoList { get; set; } = new();
    }

}
