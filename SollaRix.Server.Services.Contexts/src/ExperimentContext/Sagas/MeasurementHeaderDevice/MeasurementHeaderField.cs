/*
 * Describes one measurement header field by an id, name, unit and FieldType, all set by the
 * constructor and writable afterwards, plus a string-to-integer lookup.
 */
using SollaRix.Server.Contract.Notification.Graph;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.MeasurementHeaderDevice
{
    public class MeasurementHeaderField
    {
        /// <summary>
        /// Starts as an empty dictionary rather than null, and the constructor leaves it empty, so
        /// entries are added later.
        /// </summary>
        public Dictionary<string, int> StringIntegerMapping { get; set; } = new();

        public MeasurementHeaderField(Guid fieldId, string name, string unit, FieldType fieldType)
        {
            FieldId = fieldId;
            Name = name;
            Unit = unit;
            FieldType = fieldType;
        }

        public Guid FieldId { get; set; }

        public string Name { get; set; }

        public string Unit { get; set; }

        public FieldType FieldType { get; set; }
    }
}
