/*
 * MVC action filter that inspects an action's result after it runs and logs the result's reason
 * messages. Error DTOs flagged HasError are logged at Error level. Success, entity and accepted
 * DTOs flagged HasWarning with a non-null Reason are logged at Warning level.
 */
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Extensions;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Configurations;

public class LogCommandFilter : ActionFilterAttribute
{
    public override void OnActionExecuted(ActionExecutedContext context)
    {
        // Only ObjectResult values are inspected, so other result kinds pass through unlogged. The
        // four checks are independent ifs, and any that match will log.
        if (context.Result is ObjectResult { Value: ErrorCommandResultDto { HasError: true } dto })
        {
            var reason = dto.Reason;

            LogError(context, reason);
        }

        // Warning branches require both a non-null Reason and HasWarning. A warning flag without a
        // reason logs nothing.
        if (context.Result is ObjectResult { Value: SuccessCommandResultDto { Reason: not null, HasWarning: true } dto2 })
        {
            var reason = dto2.Reason;

            LogWarning(context, reason);
        }

        if (context.Result is ObjectResult { Value: EntityCommandResultDto { Reason: not null, HasWarning: true } dto3 })
        {
            var reason = dto3.Reason;

            LogWarning(context, reason);
        }

        if (context.Result is ObjectResult { Value: AcceptedCommandResultDto { Reason: not null, HasWarning: true } dto4 })
        {
            var reason = dto4.Reason;

            LogWarning(context, reason);
        }
    }

    private static void LogWarning(ActionExecutedContext context, Utils.Common.Reasons.Dtos.ReasonDto reason)
    {
        // The logger is resolved from the request's services on each call. If none is registered,
        // GetService returns null and the message is dropped silently.
        var logger = context.HttpContext.RequestServices.GetService<ILogger<LogCommandFilter>>();

        logger?.LogWarning(reason.Messages.JoinArrayByComma());
    }
    private static void LogError(ActionExecutedContext context, Utils.Common.Reasons.Dtos.ReasonDto reason)

    {
        var logger = context.HttpContext.RequestServices.GetService<ILogger<LogCommandFilter>>();

        logger?.LogError(reason.Messages.JoinArrayByComma());
    }
}
