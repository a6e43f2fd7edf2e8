/*
 * Exception filter that turns a StillProcessingException thrown by an action into an empty 202
 * Accepted response; any other exception is left for later handlers.
 */
using SollaRix.Server.Contract.Infrastructure.Queries.Queries;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using System;

namespace SollaRix.Server.Controllers.Filters
{
    public class StillProcessingFilterAttribute : ExceptionFilterAttribute
    {
        public StillProcessingFilterAttribute()
        {
        }

        public override void OnException(ExceptionContext context)
        {
            if (context.Exception is StillProcessingException)
            {
                // Assigning Result marks the exception as handled and stops it from propagating.
                context.Result = new AcceptedResult();
            }
        }
    }
}
