/*
 * Value record for one export and its field descriptions.
 */
namespace NorraVio.Scripts.Messages;

public record struct ExportDto {
	/// <summary>
	/// Needed for the initializers to run; default(ExportDto) still leaves Name and FieldTypes
	/// null.
	/// </summary>
	public ExportDto() { }
	public string Name { get; init; } = "";
	public long LastLineNumber { get; set; } = 0;
	public ExportFieldTypeDto[] FieldTypes { get; set; } = [];
}
