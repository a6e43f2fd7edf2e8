/*
 * Validator for ChangeElectrode commands that adds no rules of its own and instead reuses the
 * shared electrode rules, which receive the electrode read-model reader.
 */
using SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.Electrodes.Commands;
using SollaRix.Server.Services.Contexts.MaterialContext.Queries.Electrodes;

using FluentValidation;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Contract.Infrastructure.Queries;
using System.Runtime.InteropServices;

namespace SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.Electrodes.Aggreagte.Validators
{
    [ComVisible(false)]
    public class ChangeElectrodeValidator : CommandValidator<ChangeElectrode>
    {

        /// <summary>
        /// Include merges ElectrodeValidator's rules into this validator, so they run whenever a
        /// ChangeElectrode is validated.
        /// </summary>
        public ChangeElectrodeValidator(IReadModelReader<Electrode> electrodeReader)
        {
            Include(new ElectrodeValidator<ChangeElectrode>(electrodeReader));
        }
    }
}
