/*
 * Describes one grid field by id, name, unit and field type, with a string-to-integer dictionary
 * that the constructor leaves empty.
 */
using SollaRix.Server.Contract.Notification.Graph;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Sagas.ExperimentCellGrids;

public class ExperimentCellGridField
{
	public ExperimentCellGridField(Guid fieldId, string name, string unit, FieldType fieldType)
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

	/// <summary>
	/// Each instance gets its own empty dictionary, so callers can add entries without a null check
	/// unless the setter replaces it.
	/// </summary>
	public Dictionary<string, int> StringIntegerMapping { get; set; } =
		new Dictionary<string, int>();
}
