using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Autofac;

namespace SollaRix.Server.Domain.Experiments.Validators
{
    public class ElectrolyteCommandValidatorCollection
    {
        private readonly Autofac.IComponentContext _container;

        public ElectrolyteCommandValidatorCollection(Autofac.IComponentContext container)
        {
            _container = container;
        }

        public static System.Type[] GetRequiredValidatorTypes()
        {
            return new System.Type[]{typeof(SollaRix.Server.Domain.Experiments.Definition.Validators.CreateOrUpdateElectrolyteCommandValidator), typeof(SollaRix.Server.Domain.Experiments.Definition.Validators.DeleteElectrolyteCommandValidator)};
        }

        public async Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.TestCells.Contract.Requests.CreateOrUpdateElectrolyteCommand command, SollaRix.Server.Commands.Validations.DynamicValidationContext context, CancellationToken cancellationToken = default)
        {
            var validator = _container.Resolve<global::SollaRix.Server.Domain.Experiments.Definition.Validators.CreateOrUpdateElectrolyteCommandValidator>();
            if(validator == null)
            {
                throw new System.Exception("Missing validator global::SollaRix.Server.Domain.Experiments.Definition.Validators.CreateOrUpdateElectrolyteCommandValidator");
            }
            return await validator.ValidateAsync(command, context).ConfigureAwait(false);
        }

        public async Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.TestCells.Contract.Requests.DeleteElectrolyteCommand command, SollaRix.Server.Commands.Validations.DynamicValidationContext context, CancellationToken cancellationToken = default)
        {
            var validator = _container.Resolve<global::SollaRix.Server.Domain.Experiments.Definition.Validators.DeleteElectrolyteCommandValidator>();
            if(validator == null)
            {
                throw new System.Exception("Missing validator global::SollaRix.Server.Domain.Experiments.Definition.Validators.DeleteElectrolyteCommandValidator");
            }
            return await validator.ValidateAsync(command, context).ConfigureAwait(false);
        }

        public async Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.TestCells.Contract.Requests.CreateOrUpdateElectrolyteCommand command, IList<object> entities, CancellationToken cancellationToken = default)
        {
            var context = new SollaRix.Server.Commands.Validations.DynamicValidationContext { Entities = entities };
            return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
        }

        public async Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.TestCells.Contract.Requests.DeleteElectrolyteCommand command, IList<object> entities, CancellationToken cancellationToken = default)
        {
            var context = new SollaRix.Server.Commands.Validations.DynamicValidationContext { Entities = entities };
            return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
        }
    }
}
