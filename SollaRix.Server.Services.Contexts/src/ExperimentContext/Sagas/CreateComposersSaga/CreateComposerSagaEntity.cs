/*
 * Response models, each built with a response id and a version number passed to ResponseBase. The
 * saga entity keeps a CreateStandardComposer command together with the default-step flag. A script
 * holds a ushort body and its input field lists, and each list holds its fields. The
 * script-composer model pairs a name with an experiment flag, and ComposerName reads it to check
 * that names are unique.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Script;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Composer;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.CreateComposersSaga;

public class CreateComposerSagaEntity : ResponseBase
{
    public CreateComposerSagaEntity(Guid responseId, long versionNumber, CreateStandardComposer createComposerCommand,
        bool createDefaultStep) : base(responseId, versionNumber)
    {
        CreateComposerCommand = createComposerCommand;
        CreateDefaultStep = createDefaultStep;
    }

    public CreateStandardComposer CreateComposerCommand { get; set; }

    public bool CreateDefaultStep { get; set; }
}

public class CreateComposerSagaField
{
    public Guid FieldId { get; set; }
    public string Name { get; set; }
    public string Unit { get; set; }
    public ScriptFieldType FieldType { get; set; }

    public CreateComposerSagaField(Guid fieldId, string name, string unit, ScriptFieldType fieldType)
    {
        FieldId = fieldId;
        Name = name;
        Unit = unit;
        FieldType = fieldType;
    }
}

public class CreateComposerSagaInputFieldList : ResponseBase
{
    public CreateComposerSagaInputFieldList(Guid responseId, long versionNumber, string? name) : base(responseId,
        versionNumber)
    {
        Name = name;
    }

    public string? Name { get; set; }
    /// <summary>
    /// This is computed rather than stored, so every instance reports Input and no setter can
    /// change it.
    /// </summary>
    public ScriptFieldListType ScriptFieldListType => ScriptFieldListType.Input;
    /// <summary>
    /// This starts as an empty list, so it is not null unless a caller assigns null.
    /// </summary>
    public IList<CreateComposerSagaField> Fields { get; set; } = new List<CreateComposerSagaField>();
}

public class CreateComposerSagaScript : ResponseBase
{
    public CreateComposerSagaScript(Guid responseId, long versionNumber, ushort[] body) : base(responseId,
        versionNumber)
    {
        Body = body;
    }

    public ushort[] Body { get; set; }
    /// <summary>
    /// This also starts empty, so a script with no field lists iterates as zero items.
    /// </summary>
    public IList<CreateComposerSagaInputFieldList> FieldLists { get; set; } = new List<CreateComposerSagaInputFieldList>();
}

public class CreateComposerSagaScriptComposer : ResponseBase
{
    public CreateComposerSagaScriptComposer(Guid responseId, long versionNumber, string name,
        bool isExperimentComposer) : base(responseId, versionNumber)
    {
        Name = name;
        IsExperimentComposer = isExperimentComposer;
    }

    public string Name { get; set; }
    /// <summary>
    /// ComposerName skips models with this flag set to true, so their names do not block a new
    /// composer.
    /// </summary>
    public bool IsExperimentComposer { get; set; }
}
