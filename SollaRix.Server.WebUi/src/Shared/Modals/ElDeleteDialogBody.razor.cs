/*
 * Carries the parameters for a delete-confirmation body, plus a static naming helper that
 * ElDeleteDialog also calls to build its title.
 */
using System;
using Havit.Blazor.Components.Web.Bootstrap;
using SollaRix.Server.WebUi.Shared.Icons;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Web;
using SollaRix.Server.Domain.Common.Contract;
using SollaRix.Server.Domain.Experiments.Contract;
using SollaRix.Server.Domain.TestCells.Contract;

namespace SollaRix.Server.WebUi.Shared.Modals;

public partial class ElDeleteDialogBody<TContext>
{
	[Parameter]
	public string ItemTypeName { get; set; }

	[Parameter]
	public Func<TContext, string> ItemNameSelector { get; set; }

	[Parameter]
	public TContext[] ItemsToDelete { get; set; }

	/// <summary>
	/// A blank or null type name falls back to "item". More than one item appends "s", so "cell"
	/// with 3 items gives "cells". Zero or one item keeps the singular, and a null array returns
	/// null.
	/// </summary>
	public static string CalculateItemTypeName(string itemTypeName, TContext[] itemsToDelete)
	{
		string outputItemType = string.IsNullOrWhiteSpace(itemTypeName) ? "item" : itemTypeName;
		if (itemsToDelete is {Length: > 1})
		{
			outputItemType += "s";
		}
		else if (itemsToDelete == null)
		{
			outputItemType = null;
		}

		return outputItemType;
	}
}
