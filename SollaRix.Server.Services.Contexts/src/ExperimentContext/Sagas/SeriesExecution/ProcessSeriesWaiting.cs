/*
 * Holds the settings of a series waiting to be plotted, together with a flag that says whether all
 * five identifiers a measurement needs have been set. Each identifier setter stores its value and
 * then recomputes the flag from all five, so they can be assigned in any order.
 */
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Notification.Graph;
using System;
using System.Collections.Generic;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.SeriesExecution
{
    public class ProcessSeriesWaiting : ResponseBase
    {
        private Guid _fieldListId;
        private Guid _graphId;
        private Guid _xFieldId;
        private Guid _yFieldId;
        private Guid _pointInTimeFieldId;

        /// <summary>
        /// Starts as an empty list, so callers can add ids without a null check.
        /// </summary>
        public List<Guid> AttributeFieldIds { get; set; } = new List<Guid>();

        public ProcessSeriesWaiting(Guid responseId, long versionNumber) : base(responseId, versionNumber)
        {

        }

        public Guid YFieldId
        {
            get => _yFieldId;
            set
            {
                _yFieldId = value;
                Calculate();
            }
        }

        public Guid PointInTimeFieldId
        {
            get => _pointInTimeFieldId;
            set
            {
                _pointInTimeFieldId = value;
                Calculate();
            }
        }

        public Guid XFieldId
        {
            get => _xFieldId;
            set
            {
                _xFieldId = value;
                Calculate();
            }
        }

        public Guid FieldListId
        {
            get => _fieldListId;
            set
            { 
                _fieldListId = value;
                Calculate();
            }
        }

        public Guid GraphId
        {
            get => _graphId;
            set
            {
                _graphId = value;
                Calculate();
            }
        }

        /// <summary>
        /// Sets the flag true only when all five ids differ from Guid.Empty. For example, with X,
        /// Y, field list and graph set but point-in-time still empty, it stays false.
        /// AttributeFieldIds is not part of the check.
        /// </summary>
        private void Calculate()
        {
            WaitingForMeasurement = YFieldId != Guid.Empty && XFieldId != Guid.Empty && FieldListId != Guid.Empty && GraphId != Guid.Empty && PointInTimeFieldId != Guid.Empty;
        }

        /// <summary>
        /// Has a public setter, but the next id assignment overwrites any value written here
        /// directly.
        /// </summary>
        public bool WaitingForMeasurement { get; set; }

        public string SeriesName { get; set; }

        public string XAxisName { get; set; }

        public string XAxisUnit { get; set; }

        public string YAxisName { get; set; }

        public string YAxisUnit { get; set; }

        public PlotType PlotType { get; set; }

        public Guid ExperimentId { get; set; }

        public Guid ComposerId { get; set; }

    }
}
