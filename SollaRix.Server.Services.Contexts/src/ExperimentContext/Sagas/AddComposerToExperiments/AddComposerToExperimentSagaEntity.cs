/*
 * Three data carriers for the add-composer-to-experiment saga, each passing its response id and
 * version number to ResponseBase and keeping the other constructor arguments in settable
 * properties. None of them checks or transforms its input. The validator in this document reads
 * AddComposerToExperimentSagaScriptComposer records to resolve composers by ResponseId and to test
 * name clashes within an experiment and cell group.
 */
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Script;
using SollaRix.Server.Contract.Infrastructure.Queries;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.AddComposerToExperiments
{
    /// <summary>
    /// Saga state: the target experiment, ids for the new graph column and new script, the composer
    /// entries to add, and the script's type, configuration, body and hash. Every property has a
    /// public setter, so the constructor values can be replaced after construction.
    /// </summary>
    public class AddComposerToExperimentSagaEntity : ResponseBase
    {
        public AddComposerToExperimentSagaEntity
            (Guid responseId, long versionNumber, Guid experimentId, Guid newGraphColumnId, Guid newScriptId,
            IList<AddComposerToExperimentEntity> composerList, string composerDescription, ScriptTypeEnum scriptType,
            bool isProgressPossible, bool isComposerComplete, string scriptConfiguration, UInt16[] scriptBody,
            string scriptHash, Guid writeProtectionCorrelationId) : base(responseId, versionNumber)
        {
            this.ExperimentId = experimentId;
            this.NewGraphColumnId = newGraphColumnId;
            this.NewScriptId = newScriptId;
            // The list and the script body array are assigned by reference, not copied, so later
            // changes made by the caller to them are visible through this entity.
            this.ComposerList = composerList;
            this.ComposerDescription = composerDescription;
            this.ScriptType = scriptType;
            this.IsProgressPossible = isProgressPossible;
            this.IsComposerComplete = isComposerComplete;
            this.ScriptConfiguration = scriptConfiguration;
            this.ScriptBody = scriptBody;
            this.ScriptHash = scriptHash;
            this.WriteProtectionCorrelationId = writeProtectionCorrelationId;
        }

        public Guid ExperimentId { get; set; }
        public Guid NewGraphColumnId { get; set; }
        public Guid NewScriptId { get; set; }
        public IList<AddComposerToExperimentEntity> ComposerList { get; set; }
        public string ComposerDescription { get; set; }
        public ScriptTypeEnum ScriptType { get; set; }
        public bool IsProgressPossible { get; set; }
        public bool IsComposerComplete { get; set; }
        public string ScriptConfiguration { get; set; }
        public UInt16[] ScriptBody { get; set; }
        public string ScriptHash { get; set; }
        public Guid WriteProtectionCorrelationId { get; set; }
    }

    /// <summary>
    /// Script snapshot holding the body as 16-bit units, its hash and its type.
    /// </summary>
    public class AddComposerToExperimentSagaScript : ResponseBase
    {
        public UInt16[] Body { get; set; }
        public string Hash { get; set; }
        public ScriptTypeEnum ScriptType { get; set; }

        /// <summary>
        /// The ushort[] parameter and the UInt16[] property are the same type, so the body is
        /// assigned directly.
        /// </summary>
        public AddComposerToExperimentSagaScript(Guid responseId, long versionNumber, ushort[] body, string hash, ScriptTypeEnum scriptType) : base(responseId, versionNumber)
        {
            this.Body = body;
            this.Hash = hash;
            this.ScriptType = scriptType;
        }
    }
    /// <summary>
    /// Composer read model; the validator matches ResponseId against a command's ComposerId and
    /// compares Name, ExperimentId, CellGroupId and IsExperimentComposer to detect duplicate names.
    /// </summary>
    public class AddComposerToExperimentSagaScriptComposer : ResponseBase
    {
        public string Name { get; set; }
        public Guid ExperimentId { get; set; }
        public Guid CellGroupId { get; set; }
        public Guid ScriptId { get; set; }
        public bool IsExperimentComposer { get; set; }
        public AddComposerToExperimentSagaScriptComposer(Guid responseId, long versionNumber, string name, Guid experimentId, Guid cellGroupId, Guid scriptId, bool isExperimentComposer) : base(responseId, versionNumber)
        {
            this.Name = name;
            this.ExperimentId = experimentId;
            this.CellGroupId = cellGroupId;
            this.ScriptId = scriptId;
            this.IsExperimentComposer = isExperimentComposer;
        }
    }
}
