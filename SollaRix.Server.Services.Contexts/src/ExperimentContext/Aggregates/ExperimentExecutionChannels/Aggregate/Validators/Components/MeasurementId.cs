/*
 * Reusable rule set for IMeasurementId types; MeasurementId must be non-null and must differ from
 * new Guid(), which equals Guid.Empty, so a measurement id left unset fails validation.
 */
using System;
using FluentValidation;
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate.Validators.Components
{
    public class MeasurementId<T> : ValidatorBase<T> where T : IMeasurementId
    {
        public MeasurementId()
        {
            this.RuleFor(item => item.MeasurementId).NotNull().BuildWithError();
            this.RuleFor(item => item.MeasurementId).NotEqual(new Guid()).BuildWithError();
        }
    }
}
