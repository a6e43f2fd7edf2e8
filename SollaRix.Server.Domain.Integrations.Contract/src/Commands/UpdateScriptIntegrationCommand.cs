/*
 * Describes a request to change the name or description of a script, found by its Ref, with a
 * required target saying whether the script is a master data script or one scoped to an experiment
 * and group. The class holds only data. Two private builders each return a sample instance with a
 * description and a label, one per target kind. The documentation attribute points to these
 * builders by method name.
 */
using SollaRix.Server.Commands.Contract;
using SollaRix.Server.Domain.Integrations.Contract.References;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Integration;

namespace SollaRix.Server.Domain.Integrations.Contract.Commands
{
    /// <summary>
    /// The entity name comes from IntegrationConstants.ScriptName, so it stays in step with that
    /// shared constant.
    /// </summary>
    [EntityInformation(Name = IntegrationConstants.ScriptName)]
    [ApiVersion("integration-v1-alpha")]
    [ApiDocumentation(nameof(BuildDocumentationForMasterData), nameof(BuildDocumentationForExperiment))]
    public class UpdateScriptIntegrationCommand : BaseCommand
    {
        public required Ref Ref { get; set; }
        public required IIntegrationScriptTarget ScriptTarget { get; set; }
        /// <summary>
        /// Name and Description are both optional; the builders' descriptions say the name, the
        /// description or both may be updated.
        /// </summary>
        public string? Name { get; set; }
        public string? Description { get; set; }
        private static ApiDocumentationResult BuildDocumentationForMasterData()
        {
            var example = new UpdateScriptIntegrationCommand
            {
                Ref = new NameRef { Value = IntegrationExampleValues.TargetScriptName },
                ScriptTarget = new IntegrationMasterDataScriptTarget(),
                Name = IntegrationExampleValues.TargetScriptName,
                Description = IntegrationExampleValues.ScriptDescription
            };

            const string description = "Updates the name and/or description of a master data script.";
            // The label differs from the experiment builder's "for-experiment", so the two samples
            // can be told apart.
            return new ApiDocumentationResult(example, description, "for-master-data");
        }

        private static ApiDocumentationResult BuildDocumentationForExperiment()
        {
            var example = new UpdateScriptIntegrationCommand
            {
                Ref = new NameRef { Value = IntegrationExampleValues.TargetScriptName },
                ScriptTarget = new IntegrationExperimentScriptTarget
                {
                    ExperimentRef = new NameRef { Value = IntegrationExampleValues.ExperimentName },
                    GroupRef = new NameRef { Value = IntegrationExampleValues.GroupNameA }
                },
                Name = IntegrationExampleValues.TargetScriptName,
                Description = IntegrationExampleValues.ScriptDescription
            };

            const string description = "Updates the name and/or description of an experiment-scoped script.";
            return new ApiDocumentationResult(example, description, "for-experiment");
        }
    }
}
