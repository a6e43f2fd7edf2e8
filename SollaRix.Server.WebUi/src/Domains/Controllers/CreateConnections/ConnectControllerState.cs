using SollaRix.Server.WebUi.Domains.Controllers.CreateConnections.Steps;

namespace SollaRix.Server.WebUi.Domains.Controllers.CreateConnections;

/// <summary>One page of the connect wizard around its view model.</summary>
public class ConnectControllerStep<TModel>(TModel model) : IConnectControllerStep where TModel : BaseStepViewModel
{
	public TModel Model { get; } = model;
	BaseStepViewModel IConnectControllerStep.Model => Model;
}

public interface IConnectControllerStep
{
	BaseStepViewModel Model { get; }
}

/// <summary>What the connect wizard gathered; ConnectControllerDialog completes with it.</summary>
public class ConnectControllerState
{
	public ConnectControllerStep<DiscoveryStepViewModel> StepDiscovery { get; } = new(new());
	public ConnectControllerStep<ConnectionDetailsStepViewModel> StepConnectionDetails { get; } = new(new());
	public ConnectControllerStep<DecoupleStepViewModel> StepDecouple { get; } = new(new());
	public ConnectControllerStep<CoupleStepViewModel> StepCouple { get; } = new(new());
	public IConnectControllerStep Current { get; set; }

	public ConnectControllerState() => Current = StepDiscovery;
}

/// <summary>The PAT-Tester that UpdateControllerDialog had updated.</summary>
public record UpdateControllerResult(string Name);
