/*
 * A BasicSharedScheduler for simulators, logging under the NotificationSharedScheduler category.
 */
using SollaRix.Server.Contract.Notifications;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Domain.Scripts.LuaScripts.Simulators;

public class LuaSimulatorSharedScheduler(
        ILogger<NotificationSharedScheduler> logger) 
    : BasicSharedScheduler(logger);
