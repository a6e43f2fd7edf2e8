/*
 * Routes validation of controller, channel and tester commands to one validator per command type,
 * each resolved from an Autofac container. The constructor stores the container, and each command
 * type gets two ValidateAsync overloads. The context overload resolves the matching validator on
 * every call and awaits its result. The entities overload wraps a raw object list in a new
 * DynamicValidationContext and forwards to the context overload for the same command. The
 * container is the only shared state: nothing caches validators between calls, and
 * GetRequiredValidatorTypes, being static, needs no instance at all.
 */
using SollaRix.Server.Commands.Validations;
using SollaRix.Server.Utils.Common.ClassGeneration;
using SollaRix.Server.Utils.Common.Exceptions;
using SollaRix.Server.Domain.Controllers.Contract.Commands;
using FluentValidation.Results;
using System.Threading;
using Autofac;
using SollaRix.Server.Domain.Controllers.Contract.Connections.Commands;

namespace SollaRix.Server.Domain.Chambers.Validators;

/// <summary>
/// The four GenerateClass attributes name the same tool and describe by regular expression which
/// type names this class covers. The first matches generic Of&lt;...&gt; types over the contract
/// namespace's Commands, Parameter, Value and Type members. The second selects names ending in
/// Command, carries ValidationCommandExceptionBase as a required base type and excludes
/// UnknownValidationCommandException. The third limits the Command selection to the entities-list
/// ValidateAsync signature. The fourth picks tester commands in the connections namespace by verb
/// prefix.
/// </summary>
[GenerateClass(GeneratorTool = "GenerateValidatorsCollection.bat", ClassType = typeof(ControllerCommandValidatorCollection), ExcludeMethods = "", SelectionRegEx = @"SollaRix.Server.Domain.Controllers.Contract.\w*Of<((#CurrentNamespace#)\.(Commands|Parameter|Value|Type)\.\w*)>")]
[GenerateClass(GeneratorTool = "GenerateValidatorsCollection.bat", ClassType = typeof(ControllerCommandValidatorCollection), RequiredBaseClassType = typeof(ValidationCommandExceptionBase), ExcludeMethods = "UnknownValidationCommandException", SelectionRegEx = @"SollaRix.Server.Domain.Controllers.Contract.Commands.\w*Command")]
[GenerateClass(GeneratorTool = "GenerateValidatorsCollection.bat", ClassType = typeof(ControllerCommandValidatorCollection), ExcludeMethods = "", IncludeMethods = "ValidateAsync(\\w*Command command,IList<object> entities,CancellationToken cancellationToken=default)", SelectionRegEx = @"SollaRix.Server.Domain.Controllers.Contract.Commands.\w*Command")]
[GenerateClass(GeneratorTool = "GenerateValidatorsCollection.bat", ClassType = typeof(ControllerCommandValidatorCollection), ExcludeMethods = "", SelectionRegEx = @"SollaRix.Server.Domain.Controllers.Contract.Connections.Commands.(Decouple|Connect|Disconnect|Renew|Search|TryDecouple)\w*TesterCommand")]
public class ControllerCommandValidatorCollection
{
    #region Constructors

    /// <summary>
    /// Validators are not resolved here but on each ValidateAsync call, so a missing registration
    /// surfaces when that command is first validated, not when this collection is built.
    /// </summary>
    public ControllerCommandValidatorCollection(IComponentContext container)
    {
        // The container is kept without a check; a null container only fails at the first
        // ValidateAsync call that tries to resolve from it.
        this._container = container;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Returns fifteen validator types, one for each command type that has a context overload
    /// below, listed alphabetically by validator name rather than in method order. When a command
    /// overload is added or removed, this list has to change with it so the two stay in step.
    /// </summary>
    public static Type[] GetRequiredValidatorTypes()
    {
        // A new array is built on every call, so a caller that changes the returned array does not
        // affect later calls.
        return new Type[] { typeof(global::SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators.AssignTemperatureControllerToChannelCommandValidator)
            , typeof(global::SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators.AssignTestCellToChannelCommandValidator)
            , typeof(global::SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators.CheckIsPasswordValidForUpdateOfControllerCommandValidator)
            , typeof(global::SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators.ConfirmErrorsOnChannelsCommandValidator)
            , typeof(global::SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators.ConnectTesterCommandValidator)
            , typeof(global::SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators.DisconnectTesterCommandValidator)
            , typeof(global::SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators.RenewPatTesterCertificateTrustCommandValidator)
            , typeof(global::SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators.ResetChannelCommandValidator)
            , typeof(global::SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators.SetBuildInChamberTemperatureCommandValidator)
            , typeof(global::SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators.TryDecoupleTesterCommandValidator)
            , typeof(global::SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators.UnassignDeletedTemperatureControllerFromChannelsCommandValidator)
            , typeof(global::SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators.UnassignTemperatureControllerFromChannelCommandValidator)
            , typeof(global::SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators.UnassignTestCellFromChannelCommandValidator)
            , typeof(global::SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators.UpdateControllerCommandValidator)
            , typeof(global::SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators.UpdatePatTesterSettingsCommandValidator) };
    }

    /// <summary>
    /// Returns exactly the ValidationResult the resolved validator produces, with no merging or
    /// filtering. The context, including any Entities list, is handed on unchanged, so the
    /// validator sees what the caller or the entities overload supplied.
    /// </summary>
    public async Task<ValidationResult> ValidateAsync(AssignTemperatureControllerToChannelCommand command, DynamicValidationContext context, CancellationToken cancellationToken = default(CancellationToken))
    {
        // The variable has the concrete validator type, so the call below binds to that
        // validator's ValidateAsync for this command type. Whether a fresh or a shared instance
        // comes back depends on how the type was registered in the container.
        global::SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators.AssignTemperatureControllerToChannelCommandValidator requestedValidator = this._container.Resolve<global::SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators.AssignTemperatureControllerToChannelCommandValidator>();
        // A null validator becomes a plain Exception whose message carries the full
        // global-qualified type name, pointing straight at the registration to inspect.
        if (requestedValidator == null)
        {
            throw new Exception("Missing validator global::SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators.AssignTemperatureControllerToChannelCommandValidator");
        }
        // ConfigureAwait(false) lets the continuation run without returning to a captured
        // synchronization context. Only the return follows the await, so no state of this object
        // is touched afterwards.
        return await requestedValidator.ValidateAsync(command, context).ConfigureAwait(continueOnCapturedContext: false);
    }

    /// <summary>
    /// Follows the same resolve, check and await steps for AssignTestCellToChannelCommand, using
    /// its own validator type.
    /// </summary>
    public async Task<ValidationResult> ValidateAsync(AssignTestCellToChannelCommand command, DynamicValidationContext context, CancellationToken cancellationToken = default(CancellationToken))
    {
        global::SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators.AssignTestCellToChannelCommandValidator requestedValidator = this._container.Resolve<global::SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators.AssignTestCellToChannelCommandValidator>();
        if (requestedValidator == null)
        {
            throw new Exception("Missing validator global::SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators.AssignTestCellToChannelCommandValidator");
        }
        return await requestedValidator.ValidateAsync(command, context).ConfigureAwait(continueOnCapturedContext: false);
    }

    /// <summary>
    /// The password check for a controller update is validated through
    /// CheckIsPasswordValidForUpdateOfControllerCommandValidator, which is resolved anew on each
    /// call.
    /// </summary>
    public async Task<ValidationResult> ValidateAsync(CheckIsPasswordValidForUpdateOfControllerCommand command, DynamicValidationContext context, CancellationToken cancellationToken = default(CancellationToken))
    {
        global::SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators.CheckIsPasswordValidForUpdateOfControllerCommandValidator requestedValidator = this._container.Resolve<global::SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators.CheckIsPasswordValidForUpdateOfControllerCommandValidator>();
        if (requestedValidator == null)
        {
            throw new Exception("Missing validator global::SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators.CheckIsPasswordValidForUpdateOfControllerCommandValidator");
        }
        return await requestedValidator.ValidateAsync(command, context).ConfigureAwait(continueOnCapturedContext: false);
    }

    /// <summary>
    /// ConfirmErrorsOnChannelsCommand is passed to its validator together with whatever context the
    /// caller built, unchanged.
    /// </summary>
    public async Task<ValidationResult> ValidateAsync(ConfirmErrorsOnChannelsCommand command, DynamicValidationContext context, CancellationToken cancellationToken = default(CancellationToken))
    {
        global::SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators.ConfirmErrorsOnChannelsCommandValidator requestedValidator = this._container.Resolve<global::SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators.ConfirmErrorsOnChannelsCommandValidator>();
        if (requestedValidator == null)
        {
            throw new Exception("Missing validator global::SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators.ConfirmErrorsOnChannelsCommandValidator");
        }
        return await requestedValidator.ValidateAsync(command, context).ConfigureAwait(continueOnCapturedContext: false);
    }

    /// <summary>
    /// ResetChannelCommand uses the same flow; a missing validator stops validation with an
    /// exception instead of returning an empty result.
    /// </summary>
    public async Task<ValidationResult> ValidateAsync(ResetChannelCommand command, DynamicValidationContext context, CancellationToken cancellationToken = default(CancellationToken))
    {
        global::SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators.ResetChannelCommandValidator requestedValidator = this._container.Resolve<global::SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators.ResetChannelCommandValidator>();
        if (requestedValidator == null)
        {
            throw new Exception("Missing validator global::SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators.ResetChannelCommandValidator");
        }
        return await requestedValidator.ValidateAsync(command, context).ConfigureAwait(continueOnCapturedContext: false);
    }

    /// <summary>
    /// SetBuildInChamberTemperatureCommand resolves its own validator class; no other validator is
    /// consulted for it.
    /// </summary>
    public async Task<ValidationResult> ValidateAsync(SetBuildInChamberTemperatureCommand command, DynamicValidationContext context, CancellationToken cancellationToken = default(CancellationToken))
    {
        global::SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators.SetBuildInChamberTemperatureCommandValidator requestedValidator = this._container.Resolve<global::SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators.SetBuildInChamberTemperatureCommandValidator>();
        if (requestedValidator == null)
        {
            throw new Exception("Missing validator global::SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators.SetBuildInChamberTemperatureCommandValidator");
        }
        return await requestedValidator.ValidateAsync(command, context).ConfigureAwait(continueOnCapturedContext: false);
    }

    /// <summary>
    /// Handles the command that unassigns a deleted temperature controller from channels, which is
    /// separate from the single-channel unassign overload below and has its own validator.
    /// </summary>
    public async Task<ValidationResult> ValidateAsync(UnassignDeletedTemperatureControllerFromChannelsCommand command, DynamicValidationContext context, CancellationToken cancellationToken = default(CancellationToken))
    {
        global::SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators.UnassignDeletedTemperatureControllerFromChannelsCommandValidator requestedValidator = this._container.Resolve<global::SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators.UnassignDeletedTemperatureControllerFromChannelsCommandValidator>();
        if (requestedValidator == null)
        {
            throw new Exception("Missing validator global::SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators.UnassignDeletedTemperatureControllerFromChannelsCommandValidator");
        }
        return await requestedValidator.ValidateAsync(command, context).ConfigureAwait(continueOnCapturedContext: false);
    }

    /// <summary>
    /// Covers unassigning one temperature controller from one channel, with its own validator type.
    /// </summary>
    public async Task<ValidationResult> ValidateAsync(UnassignTemperatureControllerFromChannelCommand command, DynamicValidationContext context, CancellationToken cancellationToken = default(CancellationToken))
    {
        global::SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators.UnassignTemperatureControllerFromChannelCommandValidator requestedValidator = this._container.Resolve<global::SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators.UnassignTemperatureControllerFromChannelCommandValidator>();
        if (requestedValidator == null)
        {
            throw new Exception("Missing validator global::SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators.UnassignTemperatureControllerFromChannelCommandValidator");
        }
        return await requestedValidator.ValidateAsync(command, context).ConfigureAwait(continueOnCapturedContext: false);
    }

    /// <summary>
    /// UnassignTestCellFromChannelCommand is matched by its static type to
    /// UnassignTestCellFromChannelCommandValidator.
    /// </summary>
    public async Task<ValidationResult> ValidateAsync(UnassignTestCellFromChannelCommand command, DynamicValidationContext context, CancellationToken cancellationToken = default(CancellationToken))
    {
        global::SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators.UnassignTestCellFromChannelCommandValidator requestedValidator = this._container.Resolve<global::SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators.UnassignTestCellFromChannelCommandValidator>();
        if (requestedValidator == null)
        {
            throw new Exception("Missing validator global::SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators.UnassignTestCellFromChannelCommandValidator");
        }
        return await requestedValidator.ValidateAsync(command, context).ConfigureAwait(continueOnCapturedContext: false);
    }

    /// <summary>
    /// UpdateControllerCommand is validated here; the password check for the same update has its
    /// own command and overload above.
    /// </summary>
    public async Task<ValidationResult> ValidateAsync(UpdateControllerCommand command, DynamicValidationContext context, CancellationToken cancellationToken = default(CancellationToken))
    {
        global::SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators.UpdateControllerCommandValidator requestedValidator = this._container.Resolve<global::SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators.UpdateControllerCommandValidator>();
        if (requestedValidator == null)
        {
            throw new Exception("Missing validator global::SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators.UpdateControllerCommandValidator");
        }
        return await requestedValidator.ValidateAsync(command, context).ConfigureAwait(continueOnCapturedContext: false);
    }

    /// <summary>
    /// UpdatePatTesterSettingsCommand resolves UpdatePatTesterSettingsCommandValidator on every
    /// call, so it has no state carried over from earlier validations.
    /// </summary>
    public async Task<ValidationResult> ValidateAsync(UpdatePatTesterSettingsCommand command, DynamicValidationContext context, CancellationToken cancellationToken = default(CancellationToken))
    {
        global::SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators.UpdatePatTesterSettingsCommandValidator requestedValidator = this._container.Resolve<global::SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators.UpdatePatTesterSettingsCommandValidator>();
        if (requestedValidator == null)
        {
            throw new Exception("Missing validator global::SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators.UpdatePatTesterSettingsCommandValidator");
        }
        return await requestedValidator.ValidateAsync(command, context).ConfigureAwait(continueOnCapturedContext: false);
    }

    /// <summary>
    /// ConnectTesterCommand is the first of the tester connection commands, each resolved and
    /// awaited the same way as the channel commands.
    /// </summary>
    public async Task<ValidationResult> ValidateAsync(ConnectTesterCommand command, DynamicValidationContext context, CancellationToken cancellationToken = default(CancellationToken))
    {
        global::SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators.ConnectTesterCommandValidator requestedValidator = this._container.Resolve<global::SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators.ConnectTesterCommandValidator>();
        if (requestedValidator == null)
        {
            throw new Exception("Missing validator global::SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators.ConnectTesterCommandValidator");
        }
        return await requestedValidator.ValidateAsync(command, context).ConfigureAwait(continueOnCapturedContext: false);
    }

    /// <summary>
    /// DisconnectTesterCommand goes to its validator with the caller's context unchanged.
    /// </summary>
    public async Task<ValidationResult> ValidateAsync(DisconnectTesterCommand command, DynamicValidationContext context, CancellationToken cancellationToken = default(CancellationToken))
    {
        global::SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators.DisconnectTesterCommandValidator requestedValidator = this._container.Resolve<global::SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators.DisconnectTesterCommandValidator>();
        if (requestedValidator == null)
        {
            throw new Exception("Missing validator global::SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators.DisconnectTesterCommandValidator");
        }
        return await requestedValidator.ValidateAsync(command, context).ConfigureAwait(continueOnCapturedContext: false);
    }

    /// <summary>
    /// RenewPatTesterCertificateTrustCommand uses the same single-validator path; any exception
    /// from resolving or validating reaches the caller.
    /// </summary>
    public async Task<ValidationResult> ValidateAsync(RenewPatTesterCertificateTrustCommand command, DynamicValidationContext context, CancellationToken cancellationToken = default(CancellationToken))
    {
        global::SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators.RenewPatTesterCertificateTrustCommandValidator requestedValidator = this._container.Resolve<global::SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators.RenewPatTesterCertificateTrustCommandValidator>();
        if (requestedValidator == null)
        {
            throw new Exception("Missing validator global::SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators.RenewPatTesterCertificateTrustCommandValidator");
        }
        return await requestedValidator.ValidateAsync(command, context).ConfigureAwait(continueOnCapturedContext: false);
    }

    /// <summary>
    /// TryDecoupleTesterCommand is the last context overload; its validator type is the one listed
    /// between SetBuildIn and UnassignDeleted in GetRequiredValidatorTypes.
    /// </summary>
    public async Task<ValidationResult> ValidateAsync(TryDecoupleTesterCommand command, DynamicValidationContext context, CancellationToken cancellationToken = default(CancellationToken))
    {
        global::SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators.TryDecoupleTesterCommandValidator requestedValidator = this._container.Resolve<global::SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators.TryDecoupleTesterCommandValidator>();
        if (requestedValidator == null)
        {
            throw new Exception("Missing validator global::SollaRix.Server.Domain.Chambers.Chambers.Runtime.Validators.TryDecoupleTesterCommandValidator");
        }
        return await requestedValidator.ValidateAsync(command, context).ConfigureAwait(continueOnCapturedContext: false);
    }

    /// <summary>
    /// Builds a context that holds only the given entity list and forwards it. Because the context
    /// variable is statically typed DynamicValidationContext, overload resolution picks the context
    /// overload for the same command rather than calling this method again. A null list is stored
    /// in Entities without a check.
    /// </summary>
    public async Task<ValidationResult> ValidateAsync(AssignTemperatureControllerToChannelCommand command, IList<object> entities, CancellationToken cancellationToken = default(CancellationToken))
    {
        // Only Entities is set; every other member of the context keeps the value left by its
        // parameterless constructor.
        DynamicValidationContext context = new DynamicValidationContext()
        {
            Entities = entities
        };
        // Example: passing an AssignTemperatureControllerToChannelCommand with a list holding one
        // channel object creates a context whose Entities holds that one object, then resolves
        // AssignTemperatureControllerToChannelCommandValidator through the context overload.
        return await this.ValidateAsync(command, context, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
    }

    /// <summary>
    /// Same wrapping step for AssignTestCellToChannelCommand; the result is whatever its context
    /// overload returns.
    /// </summary>
    public async Task<ValidationResult> ValidateAsync(AssignTestCellToChannelCommand command, IList<object> entities, CancellationToken cancellationToken = default(CancellationToken))
    {
        DynamicValidationContext context = new DynamicValidationContext()
        {
            Entities = entities
        };
        return await this.ValidateAsync(command, context, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
    }

    /// <summary>
    /// Wraps the entities for the update password check and forwards them to its context overload.
    /// </summary>
    public async Task<ValidationResult> ValidateAsync(CheckIsPasswordValidForUpdateOfControllerCommand command, IList<object> entities, CancellationToken cancellationToken = default(CancellationToken))
    {
        DynamicValidationContext context = new DynamicValidationContext()
        {
            Entities = entities
        };
        return await this.ValidateAsync(command, context, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
    }

    /// <summary>
    /// ConfirmErrorsOnChannelsCommand gets a new context on every call, so separate calls never
    /// share an entity list.
    /// </summary>
    public async Task<ValidationResult> ValidateAsync(ConfirmErrorsOnChannelsCommand command, IList<object> entities, CancellationToken cancellationToken = default(CancellationToken))
    {
        DynamicValidationContext context = new DynamicValidationContext()
        {
            Entities = entities
        };
        return await this.ValidateAsync(command, context, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
    }

    /// <summary>
    /// Forwards ResetChannelCommand with its entities in a new context.
    /// </summary>
    public async Task<ValidationResult> ValidateAsync(ResetChannelCommand command, IList<object> entities, CancellationToken cancellationToken = default(CancellationToken))
    {
        DynamicValidationContext context = new DynamicValidationContext()
        {
            Entities = entities
        };
        return await this.ValidateAsync(command, context, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
    }

    /// <summary>
    /// SetBuildInChamberTemperatureCommand entities are wrapped and handed on to its context
    /// overload.
    /// </summary>
    public async Task<ValidationResult> ValidateAsync(SetBuildInChamberTemperatureCommand command, IList<object> entities, CancellationToken cancellationToken = default(CancellationToken))
    {
        DynamicValidationContext context = new DynamicValidationContext()
        {
            Entities = entities
        };
        return await this.ValidateAsync(command, context, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
    }

    /// <summary>
    /// Wraps the entities for unassigning a deleted temperature controller from channels.
    /// </summary>
    public async Task<ValidationResult> ValidateAsync(UnassignDeletedTemperatureControllerFromChannelsCommand command, IList<object> entities, CancellationToken cancellationToken = default(CancellationToken))
    {
        DynamicValidationContext context = new DynamicValidationContext()
        {
            Entities = entities
        };
        return await this.ValidateAsync(command, context, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
    }

    /// <summary>
    /// Wraps the entities for unassigning one temperature controller from one channel.
    /// </summary>
    public async Task<ValidationResult> ValidateAsync(UnassignTemperatureControllerFromChannelCommand command, IList<object> entities, CancellationToken cancellationToken = default(CancellationToken))
    {
        DynamicValidationContext context = new DynamicValidationContext()
        {
            Entities = entities
        };
        return await this.ValidateAsync(command, context, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
    }

    /// <summary>
    /// UnassignTestCellFromChannelCommand follows the same wrap-and-forward step.
    /// </summary>
    public async Task<ValidationResult> ValidateAsync(UnassignTestCellFromChannelCommand command, IList<object> entities, CancellationToken cancellationToken = default(CancellationToken))
    {
        DynamicValidationContext context = new DynamicValidationContext()
        {
            Entities = entities
        };
        return await this.ValidateAsync(command, context, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
    }

    /// <summary>
    /// UpdateControllerCommand entities go into a new context before its validator is resolved.
    /// </summary>
    public async Task<ValidationResult> ValidateAsync(UpdateControllerCommand command, IList<object> entities, CancellationToken cancellationToken = default(CancellationToken))
    {
        DynamicValidationContext context = new DynamicValidationContext()
        {
            Entities = entities
        };
        return await this.ValidateAsync(command, context, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
    }

    /// <summary>
    /// Wraps entities for UpdatePatTesterSettingsCommand and forwards them with the cancellation
    /// token.
    /// </summary>
    public async Task<ValidationResult> ValidateAsync(UpdatePatTesterSettingsCommand command, IList<object> entities, CancellationToken cancellationToken = default(CancellationToken))
    {
        DynamicValidationContext context = new DynamicValidationContext()
        {
            Entities = entities
        };
        return await this.ValidateAsync(command, context, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
    }

    /// <summary>
    /// ConnectTesterCommand entities are wrapped the same way as the channel commands.
    /// </summary>
    public async Task<ValidationResult> ValidateAsync(ConnectTesterCommand command, IList<object> entities, CancellationToken cancellationToken = default(CancellationToken))
    {
        DynamicValidationContext context = new DynamicValidationContext()
        {
            Entities = entities
        };
        return await this.ValidateAsync(command, context, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
    }

    /// <summary>
    /// DisconnectTesterCommand gets its own context from the given list.
    /// </summary>
    public async Task<ValidationResult> ValidateAsync(DisconnectTesterCommand command, IList<object> entities, CancellationToken cancellationToken = default(CancellationToken))
    {
        DynamicValidationContext context = new DynamicValidationContext()
        {
            Entities = entities
        };
        return await this.ValidateAsync(command, context, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
    }

    /// <summary>
    /// RenewPatTesterCertificateTrustCommand entities are wrapped and forwarded.
    /// </summary>
    public async Task<ValidationResult> ValidateAsync(RenewPatTesterCertificateTrustCommand command, IList<object> entities, CancellationToken cancellationToken = default(CancellationToken))
    {
        DynamicValidationContext context = new DynamicValidationContext()
        {
            Entities = entities
        };
        return await this.ValidateAsync(command, context, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
    }

    /// <summary>
    /// TryDecoupleTesterCommand is the last entities overload; each of the fifteen command types
    /// has exactly one overload of this form.
    /// </summary>
    public async Task<ValidationResult> ValidateAsync(TryDecoupleTesterCommand command, IList<object> entities, CancellationToken cancellationToken = default(CancellationToken))
    {
        DynamicValidationContext context = new DynamicValidationContext()
        {
            Entities = entities
        };
        return await this.ValidateAsync(command, context, cancellationToken).ConfigureAwait(continueOnCapturedContext: false);
    }

    #endregion

    #region Private Methods

    #endregion

    #region Fields

    /// <summary>
    /// The only field, set once in the constructor and read by every context overload to resolve
    /// its validator.
    /// </summary>
    private readonly IComponentContext _container;

    #endregion
}
