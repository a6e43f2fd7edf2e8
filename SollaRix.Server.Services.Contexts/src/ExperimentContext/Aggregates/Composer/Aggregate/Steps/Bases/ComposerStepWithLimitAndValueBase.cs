/*
 * Combines value and electrode handling with a set of limits held in a wrapped
 * LimitImplementation. Each change to a limit or limit condition is delegated and then followed by
 * CheckComplete. The flags and counters pass straight through to the wrapped object.
 */
using System;
using System.Collections.Generic;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Steps.Electrodes;
using Newtonsoft.Json;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Steps.Bases
{
    public abstract class ComposerStepWithLimitAndValueBase : ComposerStepWithValueBase,
        IComposerStepWithLimits
    {
        /// <summary>
        /// Assigned in the constructor body after the base constructors have run, so no base
        /// constructor may reach CheckComplete, which would find this field null.
        /// </summary>
        private readonly LimitImplementation _limits;

        protected ComposerStepWithLimitAndValueBase(Func<Guid, int> indexResolver,
            IStateMachineElectrodeConnection connection) : base(connection)
        {
            _limits = new(indexResolver);
        }

        [JsonIgnore]
        protected string ScriptLimitString => _limits.ScriptLimitString;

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
        /// Unlike the limit and condition mutators, this does not rerun CheckComplete.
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
        /// Limits are checked first, and with &amp;&amp; a failing limit check skips the connection
        /// check. A step passes only when the limits are complete, Connection.IsComplete is true
        /// and the root returns true.
        /// </summary>
        protected override bool CheckComplete()
        {
            return _limits.CheckComplete() && base.CheckComplete();
        }
    }
}
