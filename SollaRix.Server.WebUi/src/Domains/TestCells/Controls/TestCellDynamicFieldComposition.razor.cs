/*
 * Declares the component's inputs: the required dynamic fields to show, and an edit flag that
 * defaults to false.
 */
using SollaRix.Server.Domain.Common.Contract.DynamicFields;
using Microsoft.AspNetCore.Components;

namespace SollaRix.Server.WebUi.Domains.TestCells.Controls;

public partial class TestCellCompositionViewer
{
	[Parameter]
	public required IDynamicField[] GroupFields { get; set; }
	[Parameter]
	public bool EditMode { get; set; }
}
