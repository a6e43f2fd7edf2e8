/*
 * Values follow declaration order, so InDefinition is 0 and Starting 5.
 */
namespace SollaRix.Server.Contract.Notification.SignalR;

public enum ExperimentState
{
   InDefinition,
   DefinitionComplete,
   Running,
   Finished,
   Stopping,
   Starting
}
