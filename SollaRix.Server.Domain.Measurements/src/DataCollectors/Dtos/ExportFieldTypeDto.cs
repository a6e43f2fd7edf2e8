/*
 * Mutable value record naming one exported field with its type and unit.
 */
namespace SollaRix.Server.Domain.Measurements.DataCollectors.Dtos;

public record struct ExportFieldTypeDto
{
    public string FieldType { get; set; }

    public string Unit { get; set; }

    public string Name { get; set; }
}
