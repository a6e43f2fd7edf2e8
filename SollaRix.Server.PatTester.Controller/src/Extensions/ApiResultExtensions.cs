/*
 * Converts ApiResult values into server Result values, carrying the API's error reason across when
 * errors are present.
 */
using SollaRix.Server.PatTester.Controller.Connections;
using SollaRix.Server.Utils.Common.Results;

namespace SollaRix.Server.PatTester.Controller.Extensions;

public static class ApiResultExtensions {
    public static Result<T> ToServerResult<T>(this ApiResult<T> apiResult) where T : class {
        if(apiResult.HasErrors) {
            // When there are errors, only ErrorReason is set and Value is left unset.
            return new Result<T>() { ErrorReason = apiResult.ErrorReason };
        }
        return Result.Ok(apiResult.Value);
    }

    public static Result<bool> ToServerResult(this ApiResult apiResult) {
        // Value is true exactly when there are no errors, and ErrorReason is copied even on
        // success.
        return new Result<bool>() { 
            Value = !apiResult.HasErrors,
            ErrorReason = apiResult.ErrorReason,
        };
    }
}
