/*
 * Reusable rule set for ILogMeasurementId types; LogMeasurementId must be non-null and must differ
 * from new Guid(), which equals Guid.Empty, so a log measurement id left unset fails validation.
 */
using System;
using FluentValidation;
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate.Validators.Components
{
    public class LogMeasurementId<T> : ValidatorBase<T> where T : ILogMeasurementId
    {
        public LogMeasurementId()
        {
            this.RuleFor(item => item.LogMeasurementId).NotNull().BuildWithError();
            this.RuleFor(item => item.LogMeasurementId).NotEqual(new Guid()).BuildWithError();
        }
    }
}
