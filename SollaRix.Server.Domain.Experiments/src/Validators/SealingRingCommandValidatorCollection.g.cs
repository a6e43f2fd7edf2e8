using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Autofac;

namespace SollaRix.Server.Domain.Experiments.Validators
{
    public class SealingRingCommandValidatorCollection
    {
        private readonly Autofac.IComponentContext _container;

        public SealingRingCommandValidatorCollection(Autofac.IComponentContext container)
        {
            _container = container;
        }

        public static System.Type[] GetRequiredValidatorTypes()
        {
            return new System.Type[]{typeof(SollaRix.Server.Domain.Experiments.Definition.Validators.CreateOrUpdateSealingRingCommandValidator), typeof(SollaRix.Server.Domain.Experiments.Definition.Validators.DeleteSealingRingCommandValidator)};
        }

        public async Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.TestCells.Contract.Requests.CreateOrUpdateSealingRingCommand command, SollaRix.Server.Commands.Validations.DynamicValidationContext context, CancellationToken cancellationToken = default)
        {
            var validator = _container.Resolve<global::SollaRix.Server.Domain.Experiments.Definition.Validators.CreateOrUpdateSealingRingCommandValidator>();
            if(validator == null)
            {
                throw new System.Exception("Missing validator global::SollaRix.Server.Domain.Experiments.Definition.Validators.CreateOrUpdateSealingRingCommandValidator");
            }
            return await validator.ValidateAsync(command, context).ConfigureAwait(false);
        }

        public async Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.TestCells.Contract.Requests.DeleteSealingRingCommand command, SollaRix.Server.Commands.Validations.DynamicValidationContext context, CancellationToken cancellationToken = default)
        {
            var validator = _container.Resolve<global::SollaRix.Server.Domain.Experiments.Definition.Validators.DeleteSealingRingCommandValidator>();
            if(validator == null)
            {
                throw new System.Exception("Missing validator global::SollaRix.Server.Domain.Experiments.Definition.Validators.DeleteSealingRingCommandValidator");
            }
            return await validator.ValidateAsync(command, context).ConfigureAwait(false);
        }

        public async Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.TestCells.Contract.Requests.CreateOrUpdateSealingRingCommand command, IList<object> entities, CancellationToken cancellationToken = default)
        {
            var context = new SollaRix.Server.Commands.Validations.DynamicValidationContext { Entities = entities };
            return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
        }

        public async Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.TestCells.Contract.Requests.DeleteSealingRingCommand command, IList<object> entities, CancellationToken cancellationToken = default)
        {
            var context = new SollaRix.Server.Commands.Validations.DynamicValidationContext { Entities = entities };
            return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
        }
    }
}
