/*
 * Names the three destinations a server message can be addressed to.
 */
namespace SollaRix.Server.PatTester.Controller.Connections;

public enum ServerMessageTarget
{
    Script,
    Controller,
    Maintenance
}
