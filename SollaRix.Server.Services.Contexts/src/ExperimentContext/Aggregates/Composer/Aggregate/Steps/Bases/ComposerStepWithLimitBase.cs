/*
 * Adds limits to a step that has no electrodes or value by wrapping one LimitImplementation, in
 * the same way as the limit-and-value base. Changes to limits and conditions are delegated and
 * then followed by CheckComplete, while the flags and counters read or write the wrapped object
 * directly.
 */
using System;
using System.Collections.Generic;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using Newtonsoft.Json;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Steps.Bases
{
    public abstract class ComposerStepWithLimitBase : ComposerStepBase, IComposerStepWithLimits
    {
        private readonly LimitImplementation _limits;

        /// <summary>
        /// The constructor is public, but the class is abstract, so only derived constructors can
        /// call it; the index resolver goes to the limits and can be replaced later through
        /// SetIndexResolver.
        /// </summary>
        public ComposerStepWithLimitBase(Func<Guid, int> indexResolver)
        {
            _limits = new LimitImplementation(indexResolver);
        }


        [JsonIgnore] protected string ScriptLimitString => _limits.ScriptLimitString;

        public IList<Limit> Limits => _limits.Limits;

        public void AddLimit(Limit limit)
        {
            _limits.AddLimit(limit);
            CheckComplete();
        }

        public void ChangeLimit(Limit limit)
        {
            _limits.ChangeLimit(limit);
            CheckComplete();
        }

        public void RemoveLimit(Guid limitId)
        {
            _limits.RemoveLimit(limitId);
            CheckComplete();
        }

        public void AddLimitCondition(LimitCondition limitCondition)
        {
            _limits.AddLimitCondition(limitCondition);
            CheckComplete();
        }

        public void ChangeLimitCondition(LimitCondition limitCondition)
        {
            _limits.ChangeLimitCondition(limitCondition);
            CheckComplete();
        }

        public void RemoveLimitCondition(Guid limitConditionId)
        {
            _limits.RemoveLimitCondition(limitConditionId);
            CheckComplete();
        }

        /// <summary>
        /// Does not rerun CheckComplete, unlike the limit mutators.
        /// </summary>
        public void SetIndexResolver(Func<Guid, int> indexResolver)
        {
            _limits.SetIndexResolver(indexResolver);
        }

        public bool GotLimitWithLoops => _limits.GotLimitWithLoops;


        public bool ProgressPossible => _limits.ProgressPossible;


        public bool GotLimitWithSwitchNextOnly => _limits.GotLimitWithSwitchNextOnly;

        public int NumberOfSteps
        {
            get => _limits.NumberOfSteps;
            set => _limits.NumberOfSteps = value;
        }

        public bool AddProgress
        {
            get => _limits.AddProgress;
            set => _limits.AddProgress = value;
        }
        /// <summary>
        /// Completion here depends only on the limits, since the root check always returns true.
        /// </summary>
        protected override bool CheckComplete()
        {
            return _limits.CheckComplete() && base.CheckComplete();
        }
    }
}
