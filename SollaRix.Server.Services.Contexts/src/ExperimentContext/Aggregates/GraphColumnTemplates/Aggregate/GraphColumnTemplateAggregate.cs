/*
 * Event-sourced aggregate for a graph column template: commands become events, and events are
 * applied to a GraphColumnTemplateSnapshot. A private constructor creates the snapshot and
 * registers two command processors and two hydrators, and both public constructors chain to it
 * before doing anything else. One public constructor restores state from stored events; the other
 * validates a CreateGraphColumnTemplate and, when valid, adds a GraphColumnTemplateCreated event.
 * Hydration converts the event's templates into entity objects, and deletion resets the name and
 * empties the template list.
 */
using SollaRix.Server.Contract.Infrastructure.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColumnTemplates.Commands;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColumnTemplates.Events;
using Logger = Microsoft.Extensions.Logging.ILogger;

namespace SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.GraphColumnTemplates.Aggregate
{
    public class GraphColumnTemplateAggregate : AggregateBase
    {
        private GraphColumnTemplateSnapshot _snapShot;

        private GraphColumnTemplateAggregate(Logger logger) : base(logger)
        {
            // Created before the hydrators are registered, so each hydrator has a snapshot object
            // to write into.
            _snapShot = CreateSnapshot<GraphColumnTemplateSnapshot>();

            // Only these two commands are routed through processors; creation is handled by the
            // public constructor instead.
            RegisterProcessor<DeleteGraphColumnTemplate>(Process);
            RegisterProcessor<DeliverExpectedSeriesToCreate>(Process);

            // No hydrator is registered for ExpectedSeriesToCreateDelivered, so this class has no
            // handler through which that event changes the snapshot.
            RegisterHydrator<GraphColumnTemplateCreated>(Hydrate);
            RegisterHydrator<GraphColumnTemplateDeleted>(Hydrate);
        }

        public GraphColumnTemplateAggregate(IEnumerable<IAggregateEvent> events, Logger logger) : this(logger)
        {
            // Applies the given events through the hydrators registered above to rebuild the
            // snapshot.
            HydrateWith(events);
        }

        public GraphColumnTemplateAggregate(CreateGraphColumnTemplate command, Logger logger) : this(logger)
        {
            // If validation fails, IsValid is false and the constructor returns early, so the
            // aggregate is left without any creation event.
            AddCommandValidations(command);

            if (!IsValid)
            {
                return;
            }

            var @event = ToEvent<GraphColumnTemplateCreated>(command);
            @event.Name = command.Name;
            @event.GraphTemplates = command.GraphTemplates;

            AddEvent(@event);
        }

        /// <summary>
        /// The setter casts to GraphColumnTemplateSnapshot, so assigning any other snapshot type
        /// throws InvalidCastException.
        /// </summary>
        public override ISnapshot Snapshot { get => _snapShot; protected set => _snapShot = (GraphColumnTemplateSnapshot)value; }

        /// <summary>
        /// Unlike the other processor, this one adds its event without a validation step.
        /// </summary>
        private void Process(DeleteGraphColumnTemplate command)
        {
            var @event = ToEvent<GraphColumnTemplateDeleted>(command);
            AddEvent(@event);
        }

        /// <summary>
        /// When validation fails no event is added; DeliverExpectedSeriesToCreateValidator rejects
        /// an ExperimentId equal to Guid.Empty.
        /// </summary>
        private void Process(DeliverExpectedSeriesToCreate command)
        {
            AddCommandValidations(command);

            if (!IsValid)
            {
                return;
            }

            var @event = ToEvent<ExpectedSeriesToCreateDelivered>(command);

            @event.ExperimentId = command.ExperimentId;
            @event.NumberOfSeriesToCreateInFieldLists = command.NumberOfSeriesToCreateInFieldLists;

            AddEvent(@event);
        }

        /// <summary>
        /// Builds the aggregate's own entity types from the event's template types;
        /// SeriesVisibleList is the only collection assigned directly instead of being rebuilt item
        /// by item.
        /// </summary>
        private void Hydrate(GraphColumnTemplateCreated @event)
        {
            _snapShot.Name = @event.Name;

            // Templates are appended without clearing first, so a second created event would add
            // its templates after the existing ones.
            foreach (var @template in @event.GraphTemplates)
            {
                var graphTemplateEntity = new GraphTemplateEntity();
                graphTemplateEntity.Name = template.Name;
                graphTemplateEntity.FieldListName = template.FieldListName;

                foreach (var series in template.Series)
                {
                    // XAxis and YAxis are read without null checks, so each series must have both
                    // set or a NullReferenceException is thrown; SeriesTemplate defaults both to
                    // Decimal axes.
                    var seriesTemplateEntity = new SeriesTemplateEntity()
                    {
                        Name = series.Name,
                        ArgbColor = series.ArgbColor,
                        PlotType = series.PlotType,

                        XAxis = new AxisTemplateEntity()
                        {
                            Name = series.XAxis.Name,
                            Unit = series.XAxis.Unit,
                            FieldType = series.XAxis.FieldType
                        },

                        YAxis = new AxisTemplateEntity()
                        {
                            Name = series.YAxis.Name,
                            Unit = series.YAxis.Unit,
                            FieldType = series.YAxis.FieldType
                        },

                        YAxisAttributeTemplates = new List<AxisTemplateEntity>()
                    };

                    // Attribute axes keep their order: three attribute templates give three
                    // AxisTemplateEntity items in the same order.
                    foreach (var attributeTemplate in series.YAxisAttributeTemplates)
                    {
                        seriesTemplateEntity.YAxisAttributeTemplates.Add(new AxisTemplateEntity()
                        {
                            Name = attributeTemplate.Name,
                            Unit = attributeTemplate.Unit,
                            FieldType = attributeTemplate.FieldType
                        });
                    }

                    graphTemplateEntity.Series.Add(seriesTemplateEntity);
                }

                // LayoutSettings and its DiagramOptions are read without null checks, so both must
                // be set on every template.
                graphTemplateEntity.LayoutSettings = new GraphLayoutSettingsEntity()
                {
                    IsLinked = template.LayoutSettings.IsLinked,
                    IsExpanded = template.LayoutSettings.IsExpanded,
                    SelectedYAxisUnit = template.LayoutSettings.SelectedYAxisUnit,
                    SelectedXAxisUnit = template.LayoutSettings.SelectedXAxisUnit,
                    SeriesVisibleList = template.LayoutSettings.SeriesVisibleList,

                    DiagramOptions = new DiagramOptionsEntity()
                    {
                        IsOneToOne = template.LayoutSettings.DiagramOptions.IsOneToOne,
                        IsXLog = template.LayoutSettings.DiagramOptions.IsXLog,
                        IsYLog = template.LayoutSettings.DiagramOptions.IsYLog,
                        IsXInverted = template.LayoutSettings.DiagramOptions.IsXInverted,
                        IsYInverted = template.LayoutSettings.DiagramOptions.IsYInverted,
                        ShowXZero = template.LayoutSettings.DiagramOptions.ShowXZero,
                        ShowYZero = template.LayoutSettings.DiagramOptions.ShowYZero
                    },
                };

                _snapShot.GraphTemplates.Add(graphTemplateEntity);
            }
        }

        private void Hydrate(GraphColumnTemplateDeleted @event)
        {
            // The aggregate is not removed; its name becomes an empty string and its template list
            // ends up with zero items.
            _snapShot.Name = string.Empty;
            _snapShot.GraphTemplates.Clear();
        }
    }
}
