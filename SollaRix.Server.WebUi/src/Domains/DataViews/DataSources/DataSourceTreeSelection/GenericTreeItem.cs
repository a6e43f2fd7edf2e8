using SollaRix.Server.Domain.Experiments.Contract.Dtos;
using SollaRix.Server.Domain.Measurements.Contract.DataViews;
using SollaRix.Server.WebUi.Shared.Icons;

namespace SollaRix.Server.WebUi.Domains.DataViews.DataSources.DataSourceTreeSelection;

/// <summary>
/// Marks what a node of the data source tree stands for (experiment, cell group, script or execution).
/// </summary>
public interface IGenericTreeItemPayload;

public record ExperimentPayload(ExperimentDto Experiment) : IGenericTreeItemPayload;

public record GenericTreeItemExecutionPayload(ExperimentTestCellDto TestCell, ExperimentScriptDto Script, ExperimentScriptExecutionDto Execution) : IGenericTreeItemPayload;

/// <summary>
/// A node of the data source trees: the slot of the data view it is bound to and whether it is shown.
/// </summary>
public class GenericTreeItem(Guid id, string name, FontAwesomeIcon? icon, IGenericTreeItemPayload payload, GenericTreeItem[] children)
{
	public Guid Id { get; } = id;
	public string Name { get; } = name;
	public FontAwesomeIcon? Icon { get; } = icon;
	public IGenericTreeItemPayload Payload { get; } = payload;
	public GenericTreeItem[] Children { get; } = children;
	public DataViewSlotDto? Slot { get; set; }
	public ResolvedDataViewSlotDto? ResolvedSlot { get; set; }
	public Guid[] SlotIds { get; set; } = [];
	public bool IsVisible { get; set; } = true;
}
