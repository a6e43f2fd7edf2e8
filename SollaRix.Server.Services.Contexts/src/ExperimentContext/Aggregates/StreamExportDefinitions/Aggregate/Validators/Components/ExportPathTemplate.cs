/*
 * FluentValidation component accepting DestinationTemplate only when it parses as an absolute URI
 * whose scheme is file, http or https.
 */
using System;
using SollaRix.Server.Contract.Infrastructure.Commands;
using FluentValidation;
namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.StreamExportDefinitions.Aggregate.Validators.Components;

public class ExportPathTemplate<T> : ValidatorBase<T> where T : IExportPath
{
    public ExportPathTemplate()
    {
        RuleFor(item => item.DestinationTemplate)
        .Must(item =>
        {
            try
            {
                if (!(System.Uri.TryCreate(item, UriKind.Absolute, out var outUri)))
                {
                    return false;
                }
                return ((outUri.Scheme == Uri.UriSchemeFile) 
                || (outUri.Scheme == Uri.UriSchemeHttps) 
                || (outUri.Scheme == Uri.UriSchemeHttp));
            }
            catch
            {
                return false;
            }
        });
    }
}
