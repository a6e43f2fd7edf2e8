/*
 * Validator for DeleteElectrode with an empty body, so only whatever CommandValidator itself
 * applies runs; unlike the create and change validators, it includes no ElectrodeValidator and
 * takes no read-model reader.
 */
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.Electrodes.Commands;
using SollaRix.Server.Services.Contexts.MaterialContext.Queries.Electrodes;

using FluentValidation;

using System.Runtime.InteropServices;

namespace SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.Electrodes.Aggreagte.Validators
{
    [ComVisible(false)]
    public class DeleteElectrodeValidator : CommandValidator<DeleteElectrode>
    {
     
    }
}
