/*
 * Reusable rule set for IExperimentCellId types; ExperimentCellId must be non-null and must differ
 * from new Guid(), which equals Guid.Empty, so an experiment cell id left unset fails validation.
 */
using System;
using FluentValidation;
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate.Validators.Components
{
    public class ExperimentCellId<T> : ValidatorBase<T> where T : IExperimentCellId
    {
        public ExperimentCellId()
        {
            this.RuleFor(item => item.ExperimentCellId).NotNull().BuildWithError();
            this.RuleFor(item => item.ExperimentCellId).NotEqual(new Guid()).BuildWithError();
        }
    }
}
