/*
 * Validates the discovery-side decouple and search tester commands by resolving one validator per
 * command from an Autofac container. Each command has an entities overload, which wraps the list
 * in a new DynamicValidationContext, and a context overload, which resolves the validator on every
 * call and awaits its result. The stored container is the only state.
 */
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Utils.Common.ClassGeneration;
using SollaRix.Server.Utils.Common.Exceptions;
using SollaRix.Server.Domain.Controllers.Contract;
using SollaRix.Server.Domain.Controllers.Contract.Discovery.Queries;
using FluentValidation.Results;
using System.Threading;
using Autofac;

namespace SollaRix.Server.Domain.Chambers.Validators;

/// <summary>
/// The selection pattern admits only DecoupleTesterCommand and SearchTesterCommand in the discovery
/// queries namespace, and IncludeMethods names the entities-list ValidateAsync signature.
/// </summary>
[GenerateClass(GeneratorTool = "GenerateValidatorsCollection.bat", ClassType = typeof(DiscoveredControllerCommandValidatorCollection), ExcludeMethods = "", IncludeMethods = "ValidateAsync(\\w*Command command,IList<object> entities,CancellationToken cancellationToken=default)", SelectionRegEx = @"SollaRix.Server.Domain.Controllers.Contract.Discovery.Queries.(Decouple|Search)TesterCommand")]
public class DiscoveredControllerCommandValidatorCollection
{
    #region Constructors

    /// <summary>
    /// Keeps the container; validators are resolved per call, not here.
    /// </summary>
    public DiscoveredControllerCommandValidatorCollection(IComponentContext container)
    {
    	this._container = container;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Lists two validator types, each matched by exactly one context overload below; both must
    /// change together.
    /// </summary>
    public static Type[] GetRequiredValidatorTypes()
    {
        return new Type[] {typeof(global::SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators.DecoupleTesterCommandValidator)
            , typeof(global::SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators.SearchTesterCommandValidator)
        };
    }

	/// <summary>
	/// A null validator from the container becomes an Exception naming the full validator type.
	/// </summary>
	public async Task<ValidationResult> ValidateAsync(DecoupleTesterCommand command, DynamicValidationContext context, CancellationToken cancellationToken = default(CancellationToken))
	{
    	var requestedValidator = this._container.Resolve<global::SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators.DecoupleTesterCommandValidator>();

        if (requestedValidator == null)
        {
            throw new Exception("Missing validator global::SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators.DecoupleTesterCommandValidator");
        }
        
        return await requestedValidator.ValidateAsync(command, context).ConfigureAwait(false);
 	}

	/// <summary>
	/// SearchTesterCommand follows the same resolve, check and await steps with its own validator.
	/// </summary>
	public async Task<ValidationResult> ValidateAsync(SearchTesterCommand command, DynamicValidationContext context, CancellationToken cancellationToken = default(CancellationToken))
	{
    	var requestedValidator = this._container.Resolve<global::SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators.SearchTesterCommandValidator>();

        if (requestedValidator == null)
        {
            throw new Exception("Missing validator global::SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators.SearchTesterCommandValidator");
        }
        
        return await requestedValidator.ValidateAsync(command, context).ConfigureAwait(false);
 	}

	/// <summary>
	/// Because the argument is typed DynamicValidationContext, the call binds to the context
	/// overload, not to this method.
	/// </summary>
	public async Task<ValidationResult> ValidateAsync(DecoupleTesterCommand command, IList<object> entities, CancellationToken cancellationToken = default(CancellationToken))
	{
	    DynamicValidationContext dynamicValidationContext = new DynamicValidationContext()
        {
            Entities = entities
        };
        
    	return await this.ValidateAsync(command, dynamicValidationContext, cancellationToken).ConfigureAwait(false);
 	}

	/// <summary>
	/// Same wrap-and-forward step for SearchTesterCommand.
	/// </summary>
	public async Task<ValidationResult> ValidateAsync(SearchTesterCommand command, IList<object> entities, CancellationToken cancellationToken = default(CancellationToken))
	{
	    DynamicValidationContext dynamicValidationContext = new DynamicValidationContext()
        {
            Entities = entities
        };
        
    	return await this.ValidateAsync(command, dynamicValidationContext, cancellationToken).ConfigureAwait(false);
 	}

    #endregion

    #region Private Methods

    #endregion

    #region Fields

    /// <summary>
    /// Read by both context overloads to resolve their validators.
    /// </summary>
    private readonly IComponentContext _container;

    #endregion
}
