/*
 * Links a channel to an experiment through the experiment id, the cell tag and the experiment cell
 * id. All values are stored as passed to the constructor, and nothing is checked.
 */
using System;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;

namespace SollaRix.Server.Contract.Contexts.DeviceContext.Saga.ChannelInfos
{
    public class ChannelExperiment : ResponseBase
    {
        public ChannelExperiment(Guid responseId, long versionNumber, Guid experimentId, string cellTag, Guid experimentCellId) : base(responseId, versionNumber)
        {
            ExperimentId = experimentId;
            CellTag = cellTag;
            ExperimentCellId = experimentCellId;
        }

        public Guid ExperimentId { get; set; }
        public string CellTag { get; set; }
        public Guid ExperimentCellId { get; set; }
    }
}
