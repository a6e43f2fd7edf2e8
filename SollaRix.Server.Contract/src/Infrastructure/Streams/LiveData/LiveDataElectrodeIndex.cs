using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.FieldLists;

namespace SollaRix.Server.Contract.Infrastructure.Streams.LiveData;

/// <summary>
/// Where the connection matrix publisher finds its values in a field list's records: the
/// positions of the step mode, step type, connection matrix, step number and cycle number fields.
/// Without a field list (absent, or not allowed to publish live connection data) it is invalid
/// and its records are skipped.
/// </summary>
public class LiveDataElectrodeIndex
{
    public int StepModeIndex { get; init; }

    public int StepTypeIndex { get; init; }

    public int MatrixIndex { get; init; }

    public int StepNumberIndex { get; init; }

    public int CycleNumberIndex { get; init; }

    public FieldList? FieldList { get; init; }

    public bool IsValid => FieldList is not null;
}
