using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Autofac;

namespace SollaRix.Server.Domain.Experiments.Validators
{
    public class MaterialCommandValidatorCollection
    {
        private readonly Autofac.IComponentContext _container;

        public MaterialCommandValidatorCollection(Autofac.IComponentContext container)
        {
            _container = container;
        }

        public static System.Type[] GetRequiredValidatorTypes()
        {
            return new System.Type[]{typeof(SollaRix.Server.Domain.Experiments.Definition.Validators.CreateOrUpdateMaterialCommandValidator), typeof(SollaRix.Server.Domain.Experiments.Definition.Validators.DeleteMaterialCommandValidator)};
        }

        public async Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.TestCells.Contract.Requests.CreateOrUpdateMaterialCommand command, SollaRix.Server.Commands.Validations.DynamicValidationContext context, CancellationToken cancellationToken = default)
        {
            var validator = _container.Resolve<global::SollaRix.Server.Domain.Experiments.Definition.Validators.CreateOrUpdateMaterialCommandValidator>();
            if(validator == null)
            {
                throw new System.Exception("Missing validator global::SollaRix.Server.Domain.Experiments.Definition.Validators.CreateOrUpdateMaterialCommandValidator");
            }
            return await validator.ValidateAsync(command, context).ConfigureAwait(false);
        }

        public async Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.TestCells.Contract.Requests.DeleteMaterialCommand command, SollaRix.Server.Commands.Validations.DynamicValidationContext context, CancellationToken cancellationToken = default)
        {
            var validator = _container.Resolve<global::SollaRix.Server.Domain.Experiments.Definition.Validators.DeleteMaterialCommandValidator>();
            if(validator == null)
            {
                throw new System.Exception("Missing validator global::SollaRix.Server.Domain.Experiments.Definition.Validators.DeleteMaterialCommandValidator");
            }
            return await validator.ValidateAsync(command, context).ConfigureAwait(false);
        }

        public async Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.TestCells.Contract.Requests.CreateOrUpdateMaterialCommand command, IList<object> entities, CancellationToken cancellationToken = default)
        {
            var context = new SollaRix.Server.Commands.Validations.DynamicValidationContext { Entities = entities };
            return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
        }

        public async Task<FluentValidation.Results.ValidationResult> ValidateAsync(global::SollaRix.Server.Domain.TestCells.Contract.Requests.DeleteMaterialCommand command, IList<object> entities, CancellationToken cancellationToken = default)
        {
            var context = new SollaRix.Server.Commands.Validations.DynamicValidationContext { Entities = entities };
            return await ValidateAsync(command, context, cancellationToken).ConfigureAwait(false);
        }
    }
}
