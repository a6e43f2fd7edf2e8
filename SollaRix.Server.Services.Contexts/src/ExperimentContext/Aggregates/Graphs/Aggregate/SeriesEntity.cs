/*
 * Describes one plotted series by its ids, its name, a name flag, and an X and Y axis.
 */
using System;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.Graphs.Aggregate
{
    public class SeriesEntity
    {
        /// <summary>
        /// Both axes are created here, so XAxis and YAxis stay non-null unless a caller assigns
        /// null.
        /// </summary>
        public SeriesEntity()
        {
            XAxis = new AxisEntity();
            YAxis = new AxisEntity();
        }

        public Guid SeriesId { get; set; }

        public Guid MeasurementId { get; set; }

        public AxisEntity XAxis { get; set; }

        public AxisEntity YAxis { get; set; }

        public Guid FieldListId { get; set; }

        public string Name { get; set; }

        public bool NameIsEmpty { get; set; }
    }
}
