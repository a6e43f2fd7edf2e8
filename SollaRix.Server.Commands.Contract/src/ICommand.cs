/*
 * Empty marker interface that lets command types share one type.
 */
namespace SollaRix.Server.Commands.Contract;

public interface ICommand;
