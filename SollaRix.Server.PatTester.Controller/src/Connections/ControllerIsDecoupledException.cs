/*
 * Exception type that carries no message and no inner exception.
 */
using Microsoft.Extensions.Logging;
using System;

namespace SollaRix.Server.PatTester.Controller.Connections;

public class ControllerIsDecoupledException : Exception {
    public ControllerIsDecoupledException() { }

}
