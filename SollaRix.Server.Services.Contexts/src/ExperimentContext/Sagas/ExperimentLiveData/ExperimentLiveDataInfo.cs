/*
 * A ResponseBase read model entry that carries the experiment, cell, composer and field list ids
 * of one live data stream; ExperimentLiveDataProcessor stamps these ids on every record it
 * forwards.
 */
using SollaRix.Server.Contract.Infrastructure.Queries;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ExperimentLiveData
{
    public class ExperimentLiveDataInfo : ResponseBase
    {
        public Guid ExperimentCellId { get; set; }
        public Guid ComposerId { get; set; }
        public Guid FieldListId { get; set; }
        public Guid ExperimentId { get; set; }

        public ExperimentLiveDataInfo(Guid responseId, long versionNumber, Guid experimentCellId, Guid composerId, Guid fieldListId, Guid experimentId) : base(responseId, versionNumber)
        {
            ExperimentCellId = experimentCellId;
            ComposerId = composerId;
            FieldListId = fieldListId;
            ExperimentId = experimentId;
        }
    }
}
