/*
 * Requires a command's EepromContent to be non-empty, which rejects null, empty and default
 * values.
 */
using SollaRix.Server.Contract;
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.Validators.TestCell.Components
{
    public class EepromContent<T> : ValidatorBase<T> where T : IEepromContent
    {
        public EepromContent()
        {
            this.RuleFor(item => item.EepromContent)
                .NotEmpty()
                .BuildWithError();
        }
    }
}
