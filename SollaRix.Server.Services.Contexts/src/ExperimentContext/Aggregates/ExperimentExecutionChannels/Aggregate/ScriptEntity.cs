/*
 * Models one script run on a channel and the measurement files it produces. Setting a script's
 * status to any status that counts as completed in some way marks every measurement then in its
 * list as complete. Measurements added afterwards are not marked.
 */
using System;
using System.Collections.Generic;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.ExperimentExecutionChannels;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentExecutionChannels.Aggregate
{
    public class MeasurementEntity
    {
        public Guid MeasurementId { get; set; }
        
        public string FileName { get; set; }
            
        public bool IsComplete { get; set; }
        
        public bool WasComplete { get; set; }
        
        /// <summary>
        /// Compares the lowercased name, so "Log.TXT" counts as a log too. FileName must be set
        /// before this is read, because ToLower is called on it directly.
        /// </summary>
        public bool IsLog => FileName.ToLower() == "log.txt";
        
    }
    
    public class ScriptEntity
    {
        public Guid ScriptId { get; set; }
            
        public Guid ComposerId { get; set; }
            
        public IList<MeasurementEntity> Measurements { get; set; } = new List<MeasurementEntity>();

        private ScriptExecutionStatusEnum _currentStatus;

        public ScriptExecutionStatusEnum CurrentStatus
        {
            get => _currentStatus;
            set
            {
                // The status is stored before the check. The cascade only ever sets IsComplete to
                // true. A later non-completed status leaves measurements complete, and WasComplete
                // is not touched.
                _currentStatus = value;
                if (_currentStatus.IsCompletedInAnyWay())
                {
                    foreach (var i in Measurements)
                        i.IsComplete = true;
                }
            }
        }

        public decimal Percentage { get; set; }

        public int PositionInList { get; set; }

        public ScriptExecutionStatusEnum LastStatus { get; set; }
        
        public string ComposerName { get; set; }
    }
}
