/*
 * Default value with Type 5 sorting field names into point, line and point-and-line plot lists;
 * each list starts empty rather than null.
 */
using System.Collections.Generic;

namespace SollaRix.Server.Services.Contexts.SystemContext.Queries.DefaultValues.DefaultValueTypes;

public class PlotTypes : IDefaultValue
{
    public int Type { get; set; } = 5;
    public List<string> FieldNamesPoint { get; set; } = new();
    public List<string> FieldNamesLine { get; set; } = new();
    public List<string> FieldNamesPointAndLine { get; set; } = new();
}
