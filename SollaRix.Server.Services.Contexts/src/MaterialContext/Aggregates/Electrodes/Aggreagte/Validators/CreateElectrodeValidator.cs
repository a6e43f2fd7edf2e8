/*
 * Validator for CreateElectrode commands; like the change validator, it holds no rules of its own
 * and delegates to the shared ElectrodeValidator, passing on the electrode read-model reader.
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
    public class CreateElectrodeValidator : CommandValidator<CreateElectrode>
    {

        /// <summary>
        /// creates instance of create electrode validator
        /// </summary>
        /// <param name="electrodeReader">ref to electrode reader</param>
        public CreateElectrodeValidator(IReadModelReader<Electrode> electrodeReader)
        {

            // Including the rules rather than copying them keeps the create and change checks
            // identical, so any rule added to ElectrodeValidator applies to both commands.
            Include(new ElectrodeValidator<CreateElectrode>(electrodeReader));
        }
    }
}
