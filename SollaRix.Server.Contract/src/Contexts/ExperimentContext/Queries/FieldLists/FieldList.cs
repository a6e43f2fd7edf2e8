/*
 * Query response that describes a field list: its name, its fields, whether it is tied to a
 * composer, its type, and which live data it may publish.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.FieldList;
using SollaRix.Server.Contract.Infrastructure.Queries;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.FieldLists;

public class FieldList : ResponseBase
{
    public FieldList(
        Guid responseId,
        long versionNumber,
        string name,
        bool isComposerRelated,
        bool canPublishLiveVoltageCurrentData,
        bool canPublishLiveConnectionMatrixData,
        FieldListTypeEnum fieldListType) : base(responseId, versionNumber)
    {
        IsComposerRelated = isComposerRelated;
        FielListType = fieldListType;
        // Fields starts empty and is filled after construction.
        Fields = new List<Field>();
        Name = name;
        CanPublishLiveVoltageCurrentData = canPublishLiveVoltageCurrentData;
        CanPublishLiveConnectionMatrixData = canPublishLiveConnectionMatrixData;

        // A list named output.txt in any casing, for example "Output.TXT", is forced to publish
        // both live voltage/current data and connection matrix data, overriding the flags passed
        // in. A null name throws at ToLower.
        if (name.ToLower() == "output.txt")
        {
            CanPublishLiveVoltageCurrentData = true;
            CanPublishLiveConnectionMatrixData = true;
        }
    }

    public string Name { get; set; }

    public IList<Field> Fields { get; set; }

    public bool IsComposerRelated { get; set; }

    public bool CanPublishLiveVoltageCurrentData { get; set; }

    public bool CanPublishLiveConnectionMatrixData { get; set; }

    public FieldListTypeEnum FielListType { get; set; }
}
