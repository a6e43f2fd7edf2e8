/*
 * A response that groups MeasurementHeaderField entries under a name and a FieldListTypeEnum
 * value, alongside the id and version number kept by ResponseBase.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.FieldList;
using SollaRix.Server.Contract.Infrastructure.Queries;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.MeasurementHeaderDevice
{
    public class MeasurementHeaderFieldList : ResponseBase
    {
        public MeasurementHeaderFieldList(Guid responseId, long versionNumber, string name, FieldListTypeEnum fieldListType) :
            base(responseId, versionNumber)
        {
            FieldListType = fieldListType;
            // The constructor takes no fields and starts this as an empty list, not null, so
            // fields are added after construction.
            Fields = new List<MeasurementHeaderField>();
            Name = name;
        }
        public string Name { get; set; }
        public IList<MeasurementHeaderField> Fields { get; set; }
        public FieldListTypeEnum FieldListType { get; set; }
    }
}
