/*
 * Describes a named export by its last line number and its field definitions, each with a type,
 * unit and name.
 */
namespace NorraVio.Device.Messages.Scripts;

public record struct ExportDto
{
    public string Name { get; init; }
    public long LastLineNumber { get; set; }
    public ExportFieldTypeDto[] FieldTypes { get; set; }

    /// <summary>
    /// new ExportDto() sets FieldTypes to an empty array, but default(ExportDto) and array elements
    /// skip this constructor and leave it null.
    /// </summary>
    public ExportDto()
    {
        Name = null!;
        LastLineNumber = 0;
        FieldTypes = new ExportFieldTypeDto[0];
    }
}

public record struct ExportFieldTypeDto
{
    public string FieldType { get; set; }
    public string Unit { get; set; }
    public string Name { get; set; }
}
