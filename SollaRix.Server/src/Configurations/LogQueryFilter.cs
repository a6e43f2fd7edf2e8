/*
 * MVC action filter that logs, at Error level, the error reason of a query result returned as a
 * 400 BadRequestObjectResult.
 */
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Extensions;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Configurations;

public class LogQueryFilter : ActionFilterAttribute
{
    public override void OnActionExecuted(ActionExecutedContext context)
    {
        if (context.Result is BadRequestObjectResult { Value: QueryResultDto dto })
        {
            var logger = context.HttpContext.RequestServices.GetService<ILogger<LogQueryFilter>>();

            // A null ErrorReason still produces a log entry, with an empty message.
            logger?.LogError(dto.ErrorReason?.Messages.JoinArrayByComma() ?? string.Empty);
        }
    }
}
