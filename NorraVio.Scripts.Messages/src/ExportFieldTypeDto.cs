/*
 * Value record describing one export field; every property may be null.
 */
namespace NorraVio.Scripts.Messages;

public record struct ExportFieldTypeDto{
	public string? FieldType { get; set; }
	public string? Unit { get; set; }
	public string? Name { get; set; }
}
