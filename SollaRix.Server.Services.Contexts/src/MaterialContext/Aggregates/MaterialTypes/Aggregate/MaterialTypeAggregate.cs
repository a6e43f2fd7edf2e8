/*
 * Event-sourced aggregate for a material type: it rebuilds its state by replaying stored events,
 * or starts from a CreateMaterialType command, and turns change and delete commands into new
 * events. The private constructor registers which event each Hydrate overload handles and which
 * command each Process overload handles, so both public constructors chain to it first. State kept
 * between calls is ShortName, read from the creation event, plus the base IsDeleted flag. A
 * ShortName of "--" is protected: commands that would rename or delete that entry record a
 * validation failure and add no event.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.MaterialTypes.Commands;
using SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.MaterialTypes.Events;

using Microsoft.Extensions.Logging;

using System;
using System.Collections.Generic;

namespace SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.MaterialTypes.Aggregate
{
    public class MaterialTypeAggregate : AggregateBase
    {
        /****************************************************************/
        #region construction
        /****************************************************************/
  
        /// <summary>
        /// Constructor
        /// </summary>
        private MaterialTypeAggregate(ILogger logger) : base(logger)
        {
            // Events
            RegisterHydrator<MaterialTypeDeleted>(Hydrate);
            RegisterHydrator<MaterialTypeCreated>(Hydrate);

            // Commands
            RegisterProcessor<ChangeMaterialType>(Process);
            RegisterProcessor<DeleteMaterialType>(Process);
        }

        /// <summary>
        /// Constructor 
        /// </summary>
        public MaterialTypeAggregate(IEnumerable<IAggregateEvent> events, ILogger logger)
            : this(logger)
        {
            // Replay runs through the hydrators registered above, so only MaterialTypeCreated and
            // MaterialTypeDeleted change state in this class.
            HydrateWith(events);
        }

        /// <summary>
        /// Constructor 
        /// </summary>
        public MaterialTypeAggregate(CreateMaterialType command, ILogger logger)
            : this(logger)
        {
            AddCommandValidations(command);

            // When validation fails the constructor returns before MaterialTypeCreated is built,
            // leaving an aggregate with failures and no events.
            if(!IsValid)
            {
                return;
            }

            var @event = ToEvent<MaterialTypeCreated>(command);

            @event.Name         = command.Name;
            @event.IsReuseable  = command.IsReuseable;
            @event.ShortName    = command.ShortName;

            AddEvent(@event);
        }
		#endregion


        /****************************************************************/
        #region properties
        /****************************************************************/

        public override ISnapshot Snapshot
        {
            // A fresh NoSnaphot is returned on each read, and assigning a snapshot throws
            // NotSupportedException.
            get => new NoSnaphot();
            protected set => throw new NotSupportedException();
        }

        private string ShortName { get; set; }
        #endregion
  
  
        #region processe command(s)
  
        void Process(ChangeMaterialType command)
        {
            // Example: stored ShortName "--" with command ShortName "AB" fails with code
            // ChangeMaterialType-3; a command keeping "--" passes and may still change Name and
            // IsReuseable.
            if (ShortName == "--" && command.ShortName != "--")
            {
                AddValidationFailure(new FluentValidation.Results.ValidationFailure(nameof(ShortName), $"Can not change ShortName of 'Unknown Material'")
                {
                    ErrorCode = $"{typeof(ChangeMaterialType).Name}-3",
                    Severity  = FluentValidation.Severity.Error
                });
                return;
            }
            var @event = ToEvent<MaterialTypeChanged>(command);

            @event.Name        = command.Name;
            @event.IsReuseable = command.IsReuseable;
            @event.ShortName   = command.ShortName;

            AddEvent(@event);
        }

        void Process(DeleteMaterialType command)
        {
            // Delete is refused for the "--" entry whatever the command holds, with code
            // DeleteMaterialType-1.
            if (ShortName == "--")
            {
                AddValidationFailure(new FluentValidation.Results.ValidationFailure(nameof(ShortName), $"Can not delete MaterialType 'Unknown Material'")
                {
                    ErrorCode = $"{typeof(DeleteMaterialType).Name}-1",
                    Severity = FluentValidation.Severity.Error
                });
                return;
            }
            AddEvent(ToEvent<MaterialTypeDeleted>(command));
        }
		#endregion
  
  
        #region hydrate event(s)
  
        void Hydrate(MaterialTypeCreated @event)
        {
            // ShortName is assigned only here, from the creation event, and is the value both "--"
            // checks compare against.
            ShortName = @event.ShortName;
        }

        void Hydrate(MaterialTypeDeleted @event)
        {
            // Replaying a deletion only sets the base IsDeleted flag; ShortName keeps its value.
            IsDeleted = true;
        }
		#endregion
    }
}
