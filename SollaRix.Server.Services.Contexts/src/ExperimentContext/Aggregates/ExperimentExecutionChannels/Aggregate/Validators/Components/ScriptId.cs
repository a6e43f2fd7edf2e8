/*
 * Reusable rule set for IScriptId types; its two rules check the ComposerId property, requiring it
 * to be non-null and different from new Guid(), which equals Guid.Empty.
 */
using System;
using FluentValidation;
using static SollaRix.Server.Contract.Extentions;
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate.Validators.Components
{
    public class ScriptId<T> : ValidatorBase<T> where T : IScriptId
    {
        public ScriptId()
        {
            this.RuleFor(item => item.ComposerId).NotNull().BuildWithError();
            this.RuleFor(item => item.ComposerId).NotEqual(new Guid()).BuildWithError();
        }
    }
}
