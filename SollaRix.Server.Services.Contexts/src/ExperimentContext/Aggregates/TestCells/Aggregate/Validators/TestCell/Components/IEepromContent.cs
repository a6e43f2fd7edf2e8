/*
 * Marks a command as carrying EEPROM content as a read-write string for test cell validation.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate.Validators.TestCell.Components;

public interface IEepromContent : ICommand
{
    string EepromContent { get; set; }
}
