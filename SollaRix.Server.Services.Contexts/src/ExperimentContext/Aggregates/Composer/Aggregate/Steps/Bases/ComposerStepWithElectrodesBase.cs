/*
 * Gives a step an electrode connection that receives its electrode mode changes, and ties the
 * step's completion to that connection. Each SetElectrode call returns the connection's result and
 * then reruns CheckComplete. Reset replaces the connection with a new state machine chosen by
 * Mode, so anything held by the old connection is dropped.
 */
using System.Collections.Generic;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Steps.Electrodes;
using Microsoft.Extensions.Logging;
using ComposerStepModeEnum = SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Composer.ComposerStepModeEnum;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Composer.Aggregate.Steps.Bases
{
    public abstract class ComposerStepWithElectrodesBase : ComposerStepBase, IComposerStepWithElectrodes
    {
        /// <summary>
        /// Connection must be non-null before any setter or electrode call, because CheckComplete
        /// reads Connection.IsComplete.
        /// </summary>
        protected ComposerStepWithElectrodesBase(IStateMachineElectrodeConnection connection)
        {
            Connection = connection;
        }

        public IStateMachineElectrodeConnection Connection { get; set; }
        public ElectrodeState InitState { get; set; }

        public IList<KeyValuePair<ElectrodeState, ElectrodeState>> HistoryStates { get; set; }

        public bool SetElectrode1To(ElectrodeModeEnum electrodeMode)
        {
           
            var result = Connection.SetElectrode1To(electrodeMode);
            CheckComplete();
            return result;
        }

        public bool SetElectrode2To(ElectrodeModeEnum electrodeMode)
        {
            var result = Connection.SetElectrode2To(electrodeMode);
            CheckComplete();
            return result;
        }

        public bool SetElectrodeRTo(ElectrodeModeEnum electrodeMode)
        {
            var result = Connection.SetElectrodeRTo(electrodeMode);
            CheckComplete();
            return result;
        }

        /// <summary>
        /// Always returns true; for a Mode other than Galvanostat or Potentiostat the current
        /// Connection is kept unchanged.
        /// </summary>
        public bool Reset(ILogger logger)
        {
            SetStateMachine(logger);
            CheckComplete();

            return true;
        }

        /// <summary>
        /// Affects only the current connection; a connection created later by Reset gets the logger
        /// passed to Reset instead.
        /// </summary>
        public void SetLoggerForStateMachine(ILogger logger)
        {
            Connection.SetLogger(logger);
        }

        private void SetStateMachine(ILogger logger)
        {
        
            switch (Mode)
            {
                case ComposerStepModeEnum.Galvanostat:
                {
                    var connection = new GalvanoStaticStateMachine(logger);
                        Connection = connection;
                        break;
                    }
                case ComposerStepModeEnum.Potentiostat:
                    {
                        var connection = new PotentioStaticStateMachine(logger);
                        Connection = connection;
                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// The &amp;&amp; short-circuits, so the base check runs only when the connection reports
        /// complete.
        /// </summary>
        protected override bool CheckComplete()
        {
            return Connection.IsComplete && base.CheckComplete();
        }
    }
}
