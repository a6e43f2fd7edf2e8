/*
 * Builds a ChartsTemplate snapshot from a DataView, carrying over its type, initial global filter
 * and every chart converted with ToTemplateModel, while the caller supplies the id and name.
 */
using SollaRix.Server.Domain.Measurements.Charts;
using SollaRix.Server.Domain.Measurements.DataViews.Models;
using SollaRix.Server.Domain.Measurements.Templates.Models;
using SollaRix.Server.Utils.Common.Extensions;

namespace SollaRix.Server.Domain.Measurements.Templates;

public static class DataViewExtensions
{
	public static ChartsTemplate ToChartsTemplate(this DataView dataView, Guid? id, string name)
	{
		return new ChartsTemplate
		{
			Id = id.OrNewIfIsNullOrEmpty(),
			DataViewType = dataView.Type,
			Name = name,
			Settings = (from s in dataView.Charts
				select s.ToTemplateModel()).ToArray(),
			InitialGlobalFilter = dataView.InitialGlobalFilter
		};
	}
}
