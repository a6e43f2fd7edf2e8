/*
 * Plain data holder describing one measurement field: identifier, name, value type and unit, with
 * both strings starting empty.
 */
using System;
using SollaRix.Server.Contract.Infrastructure.Streams.Events;

namespace SollaRix.Server.Contract.Infrastructure.Experiments;

public class FieldDetails
{
    public Guid FieldId { get; set; }
    public string FieldName { get; set; } = string.Empty;
    public MeasurementValueType ValueType { get; set; }
    public string Unit { get; set; } = string.Empty;
}
