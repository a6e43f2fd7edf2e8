using System.Threading.Tasks;

namespace SollaRix.Server.Contract.Infrastructure.Commands;

/// <summary>
/// Factory, welches Kommandos verarbeiten kann und wird somit zu einem Command Handler. Diese erzeugen ein Aggregat.
/// </summary>
/// <typeparam name="TCommand"></typeparam>
public interface IAggregateFactory<in TCommand> where TCommand : ICommand
{
	/// <summary>
	/// Builds an aggregate either from a creating command or by replaying stored events.
	/// </summary>
	Task<TAggregate> CreateAsync<TAggregate>(TCommand command) where TAggregate : AggregateBase;
	Task<TAggregate> CreateAsync<TAggregate>(IList<IEvent> events) where TAggregate : AggregateBase;
}
