/*
 * Carries a discovered tester along with a boolean Added flag.
 */
namespace SollaRix.Server.Domain.Controller.Discovery;

public record DiscoveredDeviceEvent(DiscoveredTester Tester, bool Added);
