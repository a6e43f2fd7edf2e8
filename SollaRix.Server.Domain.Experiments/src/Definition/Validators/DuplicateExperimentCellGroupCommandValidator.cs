/*
 * Validates a request to copy a cell group within an experiment under a new name. Both ids must be
 * set, and the name must conform to file-name rules and differ from the names of the experiment's
 * existing groups. The uniqueness check loads the experiment from the repository, using the
 * repository and SharedTransaction found in the validation context data.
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
    public class DuplicateExperimentCellGroupCommandValidator : ContextAbstractValidator<DuplicateExperimentCellGroupCommand, DynamicValidationContext>
    {
        public DuplicateExperimentCellGroupCommandValidator()
        {
            RuleFor(x => x.ExperimentId).NotNull().NotEmpty();
            RuleFor(x => x.ExperimentCellGroupId).NotNull().NotEmpty();
            RuleFor(x => x.Name)
                .IsFileNameConform()
                .CustomAsync(BeUniqueNameAsync);
        }

        private async Task BeUniqueNameAsync(string name, ValidationContext<DuplicateExperimentCellGroupCommand> context,
            CancellationToken cancellationToken)
        {
            // The rule sees only the Name value, so the ExperimentId is taken from the enclosing
            // command. If that command is absent, the method throws instead of adding a failure.
            var command = context.GetAncestorWithValueType<DuplicateExperimentCellGroupCommand>()
                          ?? throw new ArgumentNullException("DuplicateExperimentCellGroupCommand expected");
            var sharedTransaction = context.GetFromContextData<Utils.Server.Database.SharedTransaction>();
            var experimentRepository = context.GetFromContextData<IExperimentRepository>();

            var experiment = await experimentRepository.LoadAsync(command.ExperimentId, sharedTransaction)
                .ConfigureAwait(false);

            // An experiment that cannot be loaded adds no failure here. Names are compared with
            // ordinal equality and without trimming, so "Group A" clashes with an existing "Group
            // A" but "group a" does not.
            if (experiment != null)
            {
                var existsExperimentGroupWithTheSameName = experiment.Groups.Any(i => i.Name == name);

                if (existsExperimentGroupWithTheSameName)
                {
                    context.AddFailure(context.PropertyPath, $"A cell group with the name '{name}' already exists in this experiment.");
                }
            }
        }
    }
}
