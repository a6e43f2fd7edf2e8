/*
 * Named group of ExperimentField entries, identified by an id and classified by a
 * FieldListTypeEnum value.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.FieldList;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ExperimentExecutions
{
    public class ExperimentFieldList
    {
        public ExperimentFieldList(Guid fieldListId, string name, FieldListTypeEnum fielListType)
        {
            FieldListId = fieldListId;
            // The constructor takes no fields, so Fields starts empty and is filled in after
            // construction.
            Fields = new List<ExperimentField>();
            Name = name;
            FielListType = fielListType;
        }

        public Guid FieldListId { get; set; }
        public string Name { get; set; }
        public IList<ExperimentField> Fields { get; set; }
        public FieldListTypeEnum FielListType { get; set; }
    }
}
