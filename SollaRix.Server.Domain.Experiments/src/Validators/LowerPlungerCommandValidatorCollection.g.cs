using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Autofac;

namespace SollaRix.Server.Domain.Experiments.Validators
{
    public class LowerPlungerCommandValidatorCollection
    {
        private readonly Autofac.IComponentContext _container;

        public LowerPlungerCommandValidatorCollection(Autofac.IComponentContext container)
        {
            _container = container;
        }

        public static System.Type[] GetRequiredValidatorTypes()
        {
            return new System.Type[]{typeof(SollaRix.Server.Domain.Experiments.Definition.Validators.CreateOrUpdateLowerPlungerCommandValidator), typeof(SollaRix.Server.Domain.Experiments.Definition.Validators.DeleteLowerPlungerCommandValidator)};
        }

        public async Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.TestCells.Contract.Requests.CreateOrUpdateLowerPlungerCommand command, SollaRix.Server.Commands.Validations.DynamicValidationContext context, CancellationToken cancellationToken = default)
        {
            var validator = _container.Resolve<global::SollaRix.Server.Domain.Experiments.Definition.Validators.CreateOrUpdateLowerPlungerCommandValidator>();
            if(validator == null)
            {
                throw new System.Exception("Missing validator global::SollaRix.Server.Domain.Experiments.Definition.Validators.CreateOrUpdateLowerPlungerCommandValidator");
            }
            return await validator.ValidateAsync(command, context).ConfigureAwait(false);
        }

        public async Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.TestCells.Contract.Requests.DeleteLowerPlungerCommand command, SollaRix.Server.Commands.Validations.DynamicValidationContext context, CancellationToken cancellationToken = default)
        {
            var validator = _container.Resolve<global::SollaRix.Server.Domain.Experiments.Definition.Validators.DeleteLowerPlungerCommandValidator>();
            if(validator == null)
            {
                throw new System.Exception("Missing validator global::SollaRix.Server.Domain.Experiments.Definition.Validators.DeleteLowerPlungerCommandValidator");
            }
            return await validator.ValidateAsync(command, context).ConfigureAwait(false);
        }

        public async Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.TestCells.Contract.Requests.CreateOrUpdateLowerPlungerCommand command, IList<object> entities, CancellationToken cancellationToken = default)
        {
            var context = new SollaRix.Server.Commands.Validations.DynamicValidationContext { Entities = entities };
            return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
        }

        public async Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.TestCells.Contract.Requests.DeleteLowerPlungerCommand command, IList<object> entities, CancellationToken cancellationToken = default)
        {
            var context = new SollaRix.Server.Commands.Validations.DynamicValidationContext { Entities = entities };
            return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
        }
    }
}
