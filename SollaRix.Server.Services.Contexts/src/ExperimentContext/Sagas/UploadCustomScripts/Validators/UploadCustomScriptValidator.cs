/*
 * Checks an UploadCustomScript command with three rules: composer name against the known
 * composers, description, and the uploaded script. The command handler stops on any error found
 * here.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.UploadCustomScripts.Validators.Components;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.UploadCustomScripts.Validators
{
    public class UploadCustomScriptValidator : CommandValidator<UploadCustomScript>
    {
        public UploadCustomScriptValidator(IReadModelReader<UploadCustomScriptSagaScriptComposer> reader)
        {
            Include(new ComposerName<UploadCustomScript>(reader));
            Include(new ComposerDescription<UploadCustomScript>());
            Include(new UploadScript<UploadCustomScript>());
        }
    }
}
