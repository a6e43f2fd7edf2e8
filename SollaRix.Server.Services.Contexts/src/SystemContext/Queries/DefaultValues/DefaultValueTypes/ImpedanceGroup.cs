/*
 * Default value with Type 8 holding three field-name lists, FieldsRe, FieldsIm and FieldsZ, each
 * null until assigned.
 */
using System.Collections.Generic;

namespace SollaRix.Server.Services.Contexts.SystemContext.Queries.DefaultValues.DefaultValueTypes;

public class ImpedanceGroup : IDefaultValue
{
    public int Type { get; set; } = 8;
    public List<string> FieldsRe { get; set; }
    public List<string> FieldsIm { get; set; }
    public List<string> FieldsZ { get; set; }
}
