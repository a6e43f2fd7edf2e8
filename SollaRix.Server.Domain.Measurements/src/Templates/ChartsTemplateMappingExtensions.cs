/*
 * Projects a ChartsTemplate into a ChartsTemplateDto by copying only its Id and Name, leaving any
 * other template data behind.
 */
using SollaRix.Server.Domain.Measurements.Contract.Templates;
using SollaRix.Server.Domain.Measurements.Templates.Models;

namespace SollaRix.Server.Domain.Measurements.Templates;

public static class ChartsTemplateMappingExtensions
{
    public static ChartsTemplateDto ToDto(this ChartsTemplate template)
    {
        return new ChartsTemplateDto()
        {
            Id = template.Id,
            Name = template.Name
        };
    }
}
