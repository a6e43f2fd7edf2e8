using NorraVio.Device.Messages.Other;

namespace SollaRix.Server.PatTester.Controller.Extensions;

public static class ControllerRequestExtensions
{
    /// <summary>
    /// Typed as object, so the hub call serializes the request's own (runtime) type and every
    /// member arrives in the controller's JsonElement.
    /// </summary>
    public static object ToObjectExplicit(this IControllerRequest message) => message;
}
