/*
 * Keeps an example row type and a row list that starts empty; nothing in this class adds rows to
 * it.
 */
using SollaRix.Server.Utils.Common.Guids;
using SollaRix.Server.WebUi.Shared.Controls.Grids;
using SollaRix.Server.WebUi.Shared.Controls.Grids.DataProviders;

using Microsoft.AspNetCore.Components;

namespace SollaRix.Server.WebUi.Domains.DesignDemo.ElGridDemos;

public partial class DemoPageElGridEmpty : ComponentBase
{
	private List<ExampleTableItem> _items = new List<ExampleTableItem>();
	public record ExampleTableItem(string Name, int Build, DateTimeOffset Date)
	{
		/// <summary>
		/// Formats as "Name: A, Build: 2, Date: …", without the type name and braces of the default
		/// record output.
		/// </summary>
		public override string ToString() => $"{nameof(Name)}: {Name}, {nameof(Build)}: {Build}, {nameof(Date)}: {Date}";
	}
}
