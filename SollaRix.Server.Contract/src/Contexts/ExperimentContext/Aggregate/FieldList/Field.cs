/*
 * Describes a data field by id, name, unit and type. It also carries a mapping from strings to
 * integers, which starts empty and is never touched by the constructor.
 */
using System;
using System.Collections.Generic;
using SollaRix.Server.Contract.Notification.Graph;

namespace SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.FieldList
{
    public class Field
    {
        public Dictionary<string, int> StringIntegerMapping { get; set; } = new Dictionary<string, int>();

        public Field(Guid fieldId, string name, string unit, FieldType fieldType)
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
