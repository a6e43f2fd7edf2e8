/*
 * Holds the read-model records a composer-creation saga works with, each carrying the response id
 * and version number passed to ResponseBase. The saga entity pairs a CreateStandardComposer
 * command with a flag for whether a default step is also created. A script record holds an
 * optional body and a list of input field lists. Each field list holds named fields with a unit
 * and a ScriptFieldType. The composer record stores name, experiment, cell group and an
 * experiment-composer flag, and the creation validator reads this record type through an
 * IReadModelReader.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Script;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Commands.Composer;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.CreateComposerInExperiments
{
    public class CreateComposerInExperimentSagaEntity : ResponseBase
    {
        public CreateComposerInExperimentSagaEntity(
            Guid responseId, 
            long versionNumber, 
            CreateStandardComposer createStandardComposer, 
            bool createDefaultStep) : base(responseId, versionNumber)
        {
            CreateStandardComposer = createStandardComposer;
            CreateDefaultStep = createDefaultStep;
        }

        public CreateStandardComposer CreateStandardComposer { get; set; }
        public bool CreateDefaultStep { get; set; }
    }

    public class CreateComposerInExperimentSagaField
    {
        public Guid FieldId { get; set; }
        public string Name { get; set; }
        public string Unit { get; set; }
        public ScriptFieldType FieldType { get; set; }

        public CreateComposerInExperimentSagaField(Guid fieldId,
            string name,
            string unit,
            ScriptFieldType fieldType)
        {
            FieldId = fieldId;
            Name = name;
            Unit = unit;
            FieldType = fieldType;
        }
    }

    public class CreateComposerInExperimentSagaInputFieldList : ResponseBase
    {
        public string Name { get; set; }
        /// <summary>
        /// This is computed rather than stored, so every instance reports Input. A caller cannot
        /// set another list type.
        /// </summary>
        public ScriptFieldListType ScriptFieldListType => ScriptFieldListType.Input;
        /// <summary>
        /// Starts as an empty list that the constructor leaves untouched, so callers add fields
        /// after construction without a null check.
        /// </summary>
        public IList<CreateComposerInExperimentSagaField> Fields { get; set; } = new List<CreateComposerInExperimentSagaField>();


        public CreateComposerInExperimentSagaInputFieldList(Guid responseId, long versionNumber, string name) : base(responseId, versionNumber)
        {
            Name = name;
        }
    }

    public class CreateComposerInExperimentSagaScript : ResponseBase
    {
        /// <summary>
        /// Nullable, and the constructor assigns it unchanged, so a script record may exist without
        /// any body.
        /// </summary>
        public ushort[]? Body { get; set; }
        /// <summary>
        /// Starts empty, like Fields on each list, and is filled by callers rather than by the
        /// constructor.
        /// </summary>
        public IList<CreateComposerInExperimentSagaInputFieldList> FieldLists { get; set; } = new List<CreateComposerInExperimentSagaInputFieldList>();

        public CreateComposerInExperimentSagaScript(Guid responseId, long versionNumber, ushort[]? body) : base(responseId, versionNumber)
        {
            Body = body;
        }
    }

    public class CreateComposerInExperimentSagaScriptComposer : ResponseBase
    {
        public string? Name { get; set; }
        public Guid ExperimentId { get; set; }
        public Guid CellGroupId { get; set; }
        public bool IsExperimentComposer { get; set; } = false;

        /// <summary>
        /// The name may be null here, while the experiment and cell group ids are required values.
        /// </summary>
        public CreateComposerInExperimentSagaScriptComposer(Guid responseId, long versionNumber, string? name, Guid experimentId, Guid cellGroupId, bool isExperimentComposer) : base(responseId, versionNumber)
        {
            Name = name;
            ExperimentId = experimentId;
            CellGroupId = cellGroupId;
            IsExperimentComposer = isExperimentComposer;
        }
    }
}
