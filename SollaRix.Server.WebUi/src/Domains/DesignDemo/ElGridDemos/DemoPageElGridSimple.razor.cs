/*
 * Backs a demo grid page with three sample rows and an empty selection, both set up in the
 * constructor.
 */
using SollaRix.Server.Utils.Common.Guids;
using SollaRix.Server.WebUi.Shared.Controls.Grids;
using SollaRix.Server.WebUi.Shared.Controls.Grids.DataProviders;
using Microsoft.AspNetCore.Components;
using System;
using System.Collections.Generic;

namespace SollaRix.Server.WebUi.Domains.DesignDemo.ElGridDemos
{
	public partial class DemoPageElGridSimple : ComponentBase
	{
		private List<ExampleTableItem> _items;
		private ExampleTableItem[] _selectedItems;

		public DemoPageElGridSimple()
		{
			// Dates come from the clock at construction, so the rows read now, one day ahead and
			// one month ahead.
			_items = new()
			{
				new ExampleTableItem("Test1", 1, DateTimeOffset.Now),
				new ExampleTableItem("Test2", 2, DateTimeOffset.Now.AddDays(1)),
				new ExampleTableItem("Test3", 3, DateTimeOffset.Now.AddMonths(1))
			};
			_selectedItems = [];
		}


		public record ExampleTableItem(string Name, int Build, DateTimeOffset Date)
		{
			/// <summary>
			/// Replaces the record's default text, giving e.g. "Name: Test1, Build: 1, Date: …"
			/// without the type name or braces.
			/// </summary>
			public override string ToString() => $"{nameof(Name)}: {Name}, {nameof(Build)}: {Build}, {nameof(Date)}: {Date}";
		}
	}
}
