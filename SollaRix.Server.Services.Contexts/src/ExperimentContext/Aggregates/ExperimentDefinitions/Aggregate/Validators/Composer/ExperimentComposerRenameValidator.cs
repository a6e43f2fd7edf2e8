/*
 * Checks the rename-composer command using only CommandValidator<ExperimentRenameComposer>.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Commands.Composer;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate.Validators.Composer
{
    public class ExperimentComposerRenameValidator : CommandValidator<ExperimentRenameComposer>
    {
        /// <summary>
        /// The constructor adds no rules, so a rename command fails only on rules that the base
        /// constructor registers.
        /// </summary>
        public ExperimentComposerRenameValidator() : base()
        {


        }
    }
}
