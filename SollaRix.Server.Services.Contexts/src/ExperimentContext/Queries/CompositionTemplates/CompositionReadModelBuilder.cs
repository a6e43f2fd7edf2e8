/*
 * Maintains a single composition template read model, projected from ExperimentDefinitionAggregate
 * events. The constructor registers the projection and subscribes to
 * CellsCompositionTemplateChanged. If the store is empty, it then seeds a default template with
 * fixed material ids, "N/D" names and an electrolyte volume of 0.1. Each later change event
 * overwrites every component of that one stored template and upserts it.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.CompositionTemplates;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.ExperimentDefinitions.Events.CellsComposition;
using MediatR;
using Microsoft.Extensions.Logging;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Queries.CompositionTemplates;

public class CompositionReadModelBuilder : CatchupReadModelBuilderBase
{
	private readonly IReadModelReader<CompositionTemplate> _reader;
	private readonly IReadModelWriter<CompositionTemplate> _writer;

	public CompositionReadModelBuilder(
		ILogger<CompositionReadModelBuilder>                                logger,
		IReadModelWriter<CompositionTemplate>                               writer,
		IReadModelReader<CompositionTemplate>                               reader,
		ICatchupSubscriptionHandler                                         subscription,
		IAggregatePositionRepository<CompositionReadModelBuilder>           position,
		IMediator                                                           mediator) :
		base(subscription, logger, mediator)
	{
		_writer = writer;
		_reader = reader;

		// Registration and the event subscription both come before the emptiness check, so they
		// still happen when the early return is taken.
		Register<CompositionReadModelBuilder>(
			position,
			new ProjectionSettings(
				typeof(ExperimentDefinitionAggregate),
				typeof(CompositionReadModelBuilder)));

		subscription.RegisterEventHandler<CellsCompositionTemplateChanged>(HandleAsync);

		// Seeding runs only on an empty read model; an existing template, whether seeded earlier
		// or built from events, is left untouched.
		if (_reader.Get().Count() != 0)
		{
			return;
		}

		// The seed gets a fresh id and 0 as its second constructor argument; both electrodes share
		// one material id.
		var template = new CompositionTemplate(Guid.NewGuid(), 0)
					   {
						   Electrode1 = new CompositionItem
										{
											MaterialId = Guid.Parse("22F74D46-1BC1-486D-8166-AEBBB6053910"),
											Name       = "N/D"
										},
						   Electrode2 = new CompositionItem
										{
											MaterialId = Guid.Parse("22F74D46-1BC1-486D-8166-AEBBB6053910"),
											Name       = "N/D"
										},
						   Electrolyte = new CompositionItem
										 {
											 MaterialId = Guid.Parse("B91352E0-9011-4BCD-BC85-5A68CE263DC2"),
											 Name       = "N/D"
										 },
						   Seperator = new CompositionItem
									   {
										   MaterialId = Guid.Parse("9B3CD896-ADB1-48FC-9D97-CABC7F3C9DE9"),
										   Name       = "N/D"
									   },
						   LowerPlunger = new CompositionItem
										  {
											  MaterialId = Guid.Parse("53D2C911-AC54-49E8-982D-2E8A384AC311"),
											  Name       = "N/D"
										  },
						   SealingRing = new CompositionItem
										 {
											 MaterialId = Guid.Parse("2AC865D2-C96C-4060-AF3E-A7511C075AB0"),
											 Name       = "N/D"
										 },
						   UpperPlunger = new CompositionItem
										  {
											  MaterialId = Guid.Parse("DD18DCBD-35C1-407D-9915-3E938A117669"),
											  Name       = "N/D"
										  },
						   ElectrolyteVolume = (decimal)0.1
					   };


		// A constructor cannot await, so this blocks until the upsert finishes, and the seed is
		// stored before the builder is handed out.
		_writer.UpsertAsync(template).GetAwaiter().GetResult();
	}

	/// <summary>
	/// Takes the single stored template, or a new one if none exists, and sets each component to a
	/// copy of the matching event item, or to null when the event leaves that item out.
	/// </summary>
	private Task HandleAsync(CellsCompositionTemplateChanged @event)
	{
		// SingleOrDefault throws if the read model ever holds more than one template, so this
		// handler depends on there being at most one.
		var model = _reader.Get().SingleOrDefault() ?? new CompositionTemplate(Guid.NewGuid(), 0);

		model.Electrode1 = @event.Electrode1 is not null
							   ? new CompositionItem
								 {
									 MaterialId = @event.Electrode1.MaterialId,
									 Name       = @event.Electrode1.Name
								 }
							   : null;

		model.Electrode2 = @event.Electrode2 is not null
							   ? new CompositionItem
								 {
									 MaterialId = @event.Electrode2.MaterialId,
									 Name       = @event.Electrode2.Name
								 }
							   : null;

		model.Electrolyte = @event.Electrolyte is not null
								? new CompositionItem
								  {
									  MaterialId = @event.Electrolyte.MaterialId,
									  Name       = @event.Electrolyte.Name
								  }
								: null;
		model.ElectrolyteVolume = @event.ElectrolyteVolume;
		model.LowerPlunger = @event.LowerPlunger is not null
								 ? new CompositionItem
								   {
									   MaterialId = @event.LowerPlunger.MaterialId,
									   Name       = @event.LowerPlunger.Name
								   }
								 : null;

		model.SealingRing = @event.SealingRing is not null
								? new CompositionItem
								  {
									  MaterialId = @event.SealingRing.MaterialId,
									  Name       = @event.SealingRing.Name
								  }
								: null;

		model.Seperator = @event.Seperator is not null
							  ? new CompositionItem
								{
									MaterialId = @event.Seperator.MaterialId,
									Name       = @event.Seperator.Name
								}
							  : null;

		model.UpperPlunger = @event.UpperPlunger is not null
								 ? new CompositionItem
								   {
									   MaterialId = @event.UpperPlunger.MaterialId,
									   Name       = @event.UpperPlunger.Name
								   }
								 : null;

		// The returned task is the upsert itself, so the caller sees completion only once the
		// write has finished.
		return _writer.UpsertAsync(model);
	}
}
