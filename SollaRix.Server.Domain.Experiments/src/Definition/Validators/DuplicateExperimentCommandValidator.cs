/*
 * Validates a request to copy an experiment. The new name must be non-empty, must not be used by
 * any stored experiment, and must pass the shared check against directories on the file system.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Domain.Experiments.Contract.Requests;
using SollaRix.Server.Utils.Server.Validation;
using FluentValidation;

namespace SollaRix.Server.Domain.Experiments.Definition.Validators
{
    public class DuplicateExperimentCommandValidator : ContextAbstractValidator<DuplicateExperimentCommand, DynamicValidationContext>
    {
        public DuplicateExperimentCommandValidator()
        {
            RuleFor(x => x.NewName)
                .NotEmpty()
                .CustomAsync(BeUniqueNameAsync)
                .CustomAsync(ExperimentValidationHelper.BeNoDirectoryOnFileSystemAsync);
        }

        private async Task BeUniqueNameAsync(string name, ValidationContext<DuplicateExperimentCommand> context, CancellationToken cancellationToken)
        {
            // The command is used only to confirm that the validated object is a
            // DuplicateExperimentCommand. A missing ancestor throws instead of adding a failure.
            var command = context.GetAncestorWithValueType<DuplicateExperimentCommand>();
            if (command == null)
            {
                throw new ArgumentNullException("DuplicateExperimentCommand expected");
            }

            var sharedTransaction = context.GetFromContextData<Utils.Server.Database.SharedTransaction>();
            var experimentRepository = context.GetFromContextData<IExperimentRepository>();

            // The name is trimmed before the lookup, so " Exp1 " is searched as "Exp1", while the
            // failure message shows the untrimmed input. Any experiment returned by the name query
            // fails the rule.
            var experimentsWithSameName = await experimentRepository
                .LoadAllByFieldValueAsync(nameof(Models.Experiment.Name), name?.Trim(), sharedTransaction)
                .ConfigureAwait(false);

            if (experimentsWithSameName.Any())
            {
                context.AddFailure(context.PropertyPath, $"The provided name {name} already exists.");
            }
        }
    }
}
