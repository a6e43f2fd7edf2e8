/*
 * Default value with Type 7 holding one field-name list, null until assigned.
 */
using System.Collections.Generic;

namespace SollaRix.Server.Services.Contexts.SystemContext.Queries.DefaultValues.DefaultValueTypes;

public class SortedAxis : IDefaultValue
{
    public int Type { get; set; } = 7;
    public List<string> Fields { get; set; }
}
