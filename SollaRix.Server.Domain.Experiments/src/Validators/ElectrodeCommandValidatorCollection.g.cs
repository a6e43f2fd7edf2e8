using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Autofac;

namespace SollaRix.Server.Domain.Experiments.Validators
{
    public class ElectrodeCommandValidatorCollection
    {
        private readonly Autofac.IComponentContext _container;

        public ElectrodeCommandValidatorCollection(Autofac.IComponentContext container)
        {
            _container = container;
        }

        public static System.Type[] GetRequiredValidatorTypes()
        {
            return new System.Type[]{typeof(SollaRix.Server.Domain.Experiments.Definition.Validators.CreateOrUpdateElectrodeCommandValidator), typeof(SollaRix.Server.Domain.Experiments.Definition.Validators.DeleteElectrodeCommandValidator)};
        }

        public async Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.TestCells.Contract.Requests.CreateOrUpdateElectrodeCommand command, SollaRix.Server.Commands.Validations.DynamicValidationContext context, CancellationToken cancellationToken = default)
        {
            var validator = _container.Resolve<global::SollaRix.Server.Domain.Experiments.Definition.Validators.CreateOrUpdateElectrodeCommandValidator>();
            if(validator == null)
            {
                throw new System.Exception("Missing validator global::SollaRix.Server.Domain.Experiments.Definition.Validators.CreateOrUpdateElectrodeCommandValidator");
            }
            return await validator.ValidateAsync(command, context).ConfigureAwait(false);
        }

        public async Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.TestCells.Contract.Requests.DeleteElectrodeCommand command, SollaRix.Server.Commands.Validations.DynamicValidationContext context, CancellationToken cancellationToken = default)
        {
            var validator = _container.Resolve<global::SollaRix.Server.Domain.Experiments.Definition.Validators.DeleteElectrodeCommandValidator>();
            if(validator == null)
            {
                throw new System.Exception("Missing validator global::SollaRix.Server.Domain.Experiments.Definition.Validators.DeleteElectrodeCommandValidator");
            }
            return await validator.ValidateAsync(command, context).ConfigureAwait(false);
        }

        public async Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.TestCells.Contract.Requests.CreateOrUpdateElectrodeCommand command, IList<object> entities, CancellationToken cancellationToken = default)
        {
            var context = new SollaRix.Server.Commands.Validations.DynamicValidationContext { Entities = entities };
            return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
        }

        public async Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.TestCells.Contract.Requests.DeleteElectrodeCommand command, IList<object> entities, CancellationToken cancellationToken = default)
        {
            var context = new SollaRix.Server.Commands.Validations.DynamicValidationContext { Entities = entities };
            return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
        }
    }
}
