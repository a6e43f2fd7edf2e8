/*
 * Sets up MongoDB storage for the Autofac container. It binds the "MongoDb" configuration section
 * to settings, registers process-wide BSON serializers, conventions and class maps (some for types
 * found by reflection), and may create a root user on the server. It then registers the client,
 * database, session and generic repository implementations. All BSON registration happens inside
 * Load before the container is built, and a second run of Load in the same process would throw,
 * because the driver rejects a duplicate serializer or class map registration.
 */
namespace SollaRix.Server.ContainerModules;

using Autofac;
using SollaRix.Server.Extensions;
using SollaRix.Server.Readmodel.Queries.MongoDb;
using SollaRix.Server.Readmodel.Subscriptions.Position;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.CellBuilds.Aggregate;
using SollaRix.Server.Services.Contexts.ExperimentContext.Aggregates.TestCells.Aggregate;
using SollaRix.Server.Services.Contexts.SystemContext.Queries.DefaultValues;
using MongoDB.Driver;
using MongoDB.Bson.Serialization;
using MongoDB.Bson.Serialization.Serializers;
using MongoDB.Bson;
using MongoDB.Bson.Serialization.Conventions;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.Script;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.PickingList;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.AcquisitionLists;
using Microsoft.Extensions.Configuration;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.CellsBuildHistory;
using SollaRix.Server.Contract.Contexts.SystemContext.Saga.MainWindowTreeView.Interfaces;
using SollaRix.Server.Contract.Contexts.DeviceContext.Queries.DeviceConnections;
using SollaRix.Server.Contract.Infrastructure.Queries.Stream.Chunk.Values;
using SollaRix.Server.Contract.Contexts.ExperimentContext.Saga.StreamLogExecutions;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Contract.Infrastructure.Subscriptions;
using SollaRix.Server.Contract.Infrastructure.Queries.Stream.Time;
using SollaRix.Server.Readmodel.Queries.StreamData.Time;
using SollaRix.Server.Readmodel.Queries.StreamData.Chunk;
using SollaRix.Server.Settings;

public class MongoDbModule : Module
{
    protected override void Load(ContainerBuilder builder)
    {
        base.Load(builder);

        var mongoDbSettings = new MongoDbSettings();
        App.Configuration.GetSection("MongoDb").Bind(mongoDbSettings);

        // Guids are stored as strings, and TimeSpans as 64-bit integers, which the driver writes
        // as ticks by default.
        BsonSerializer.RegisterSerializer(typeof(Guid), new GuidSerializer(BsonType.String));
        BsonSerializer.RegisterSerializer(typeof(TimeSpan), new TimeSpanSerializer(BsonType.Int64));
        // Members typed as interfaces or object (test cell capabilities and materials, tree view
        // items, default values) hold the program's own types, which the serializer refuses unless allowed.
        BsonSerializer.RegisterSerializer(new ObjectSerializer(type => ObjectSerializer.DefaultAllowedTypes(type) || type.FullName!.StartsWith("SollaRix")));

        // GetInterfaces includes interfaces inherited from base types, so subclasses of an
        // IDefaultValue implementer are found too; LookupClassMap creates and registers each map,
        // so the driver can resolve the stored discriminator when it reads one back.
        var defaultValueTypes = typeof(DefaultValue).Assembly.GetTypes().Where(item => item.GetInterfaces().Contains(typeof(IDefaultValue)));
        foreach(var defaultValueType in defaultValueTypes)
        {
            BsonClassMap.LookupClassMap(defaultValueType);
        }

        // This affects only class maps built after this point, so enums in the maps registered
        // below are stored by name rather than by number.
        var enumStringConvention = new ConventionPack { new EnumRepresentationConvention(BsonType.String) };
        ConventionRegistry.Register("EnumStringConvention", enumStringConvention, _ => true);

        BsonClassMap.RegisterClassMap<ResponseBase>(cm =>
        {
            cm.AutoMap();
            // ResponseId becomes the document _id, so each response is stored under its own
            // ResponseId, and inserting a second document with the same id collides.
            cm.MapIdProperty(prop => prop.ResponseId);
        });
        BsonClassMap.RegisterClassMap<MeasurementLogDataEntry>(cm =>
        {
            cm.AutoMap();
            cm.MapIdProperty(prop => prop.ResponseId);
        });
        BsonClassMap.RegisterClassMap<ScriptFieldList>(cm =>
        {
            cm.AutoMap();
            cm.MapIdProperty(prop => prop.ResponseId);
        });
        BsonClassMap.RegisterClassMap<DeviceConnections>(cm =>
        {
            cm.AutoMap();
            // ArrayOfArrays writes each dictionary entry as a two-element [key, value] array
            // instead of a field named by the Guid key.
            cm.MapMember(item => item.Channels).SetSerializer(new DictionaryInterfaceImplementerSerializer<Dictionary<Guid, DeviceConnectionChannel>>(MongoDB.Bson.Serialization.Options.DictionaryRepresentation.ArrayOfArrays));
        });
        BsonClassMap.RegisterClassMap<DeviceConnectionChannel>(cm =>
        {
            cm.AutoMap();
        });
        BsonClassMap.RegisterClassMap<DoubleSeriesDataValue>(cm =>
        {
            cm.AutoMap();
        });
        BsonClassMap.RegisterClassMap<MappedStringSeriesDataValue>(cm =>
        {
            cm.AutoMap();
        });
        BsonClassMap.RegisterClassMap<TimeSpanSeriesDataValue>(cm =>
        {
            cm.AutoMap();
        });
        BsonClassMap.RegisterClassMap<IntegerSeriesDataValue>(cm =>
        {
            cm.AutoMap();
        });
        BsonClassMap.RegisterClassMap<DateTimeOffset>(cm =>
        {
            cm.AutoMap();
        });

        // These run after the enum convention is registered, so the maps they look up store enums
        // as strings.
        this.AddPickingListTypes();
        this.AddAcquisitionListTypes();
        this.AddTestCellTypes();
        this.AddCellBuildTypes();
        this.AddCellBuildHistoryTypes();
        this.AddTreeViewItemTypes();
        // This runs synchronously while the module loads, so an unreachable server or a rethrown
        // command error stops the container build.
        this.AddAdminUser(mongoDbSettings);

        // A single client is shared for the container's lifetime, and it owns the connection pool
        // sized in CreateClient.
        builder
           .Register(_ => CreateClient(mongoDbSettings))
           .As<IMongoClient>()
           .GlobalAutofacRegistrationModifications()
           .SingleInstance();

        // The database handle is also a single shared instance, taken from the shared client.
        builder
           .Register(item => this.CreateDatabase(item.Resolve<IMongoClient>(), mongoDbSettings))
           .As<IMongoDatabase>()
           .GlobalAutofacRegistrationModifications()
           .SingleInstance();

        // No lifetime is given, so Autofac's default applies: each resolution starts a new session
        // on the shared client.
        builder
           .Register(item => CreateSession(item.Resolve<IMongoClient>()))
           .As<IClientSessionHandle>()
           .GlobalAutofacRegistrationModifications();

        // Reader and writer are two separate registrations of the same generic, so resolving both
        // gives two separate repository instances.
        builder
            .RegisterGeneric(typeof(MongoReadModelRepository<>))
            .As(typeof(IReadModelReader<>));

        builder
            .RegisterGeneric(typeof(MongoReadModelRepository<>))
            .As(typeof(IReadModelWriter<>));

        builder
          .RegisterGeneric(typeof(MongoAggregatePositionRepository<>))
          .As(typeof(IAggregatePositionRepository<>));

        // One registration serves both interfaces, unlike the read model repository above.
        builder
          .RegisterGeneric(typeof(MongoTimeSeriesRepository<>))
          .As(typeof(ITimeSeriesReader<>))
          .As(typeof(ITimeSeriesWriter<>));

        builder
          .RegisterGeneric(typeof(MongoStreamTimeWriter<>))
          .As(typeof(IStreamTimeWriter<>));

        builder
          .RegisterGeneric(typeof(MongoStreamTimeReader<>))
          .As(typeof(IStreamTimeReader<>));

        builder
          .RegisterType<MongoStreamPositionRepository>()
          .As<IStreamPositionRepository>()
          .GlobalAutofacRegistrationModifications();

        // Each resolution builds a new setting with a chunk size of 100.
        builder
          .Register(_ => new StreamChunkSetting { ChunkSize = 100 })
          .AsSelf();
    }

    private void AddPickingListTypes()
    {
        // Every type in the PickingList assembly that implements IPickingListComponent is mapped,
        // so its documents can be deserialized through the interface.
        var pickingListComponentTypes = typeof(PickingList).Assembly.GetTypes().Where(item => item.GetInterfaces().Contains(typeof(IPickingListComponent)));

        foreach(var pickingListComponent in pickingListComponentTypes)
        {
            BsonClassMap.LookupClassMap(pickingListComponent);
        }
    }

    private void AddAcquisitionListTypes()
    {
        // A type qualifies if it implements either of the two interfaces, and a type that
        // implements both is looked up twice, which only returns the map that already exists.
        var acquisitionListComponentTypes = typeof(AcquisitionList).Assembly.GetTypes().Where(item => item.GetInterfaces().Contains(typeof(IAcquisitionListComponent)) || item.GetInterfaces().Contains(typeof(IAcquisitionCell)));

        foreach(var acquisitionListComponent in acquisitionListComponentTypes)
        {
            BsonClassMap.LookupClassMap(acquisitionListComponent);
        }
    }

    private void AddTestCellTypes()
    {
        var testCellMaterialTypes = typeof(TestCellAggregate).Assembly.GetTypes().Where(item => item.GetInterfaces().Contains(typeof(SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.TestCells.ICellsMaterial)) || item.GetInterfaces().Contains(typeof(SollaRix.Server.Contract.Connections.Query.TestCellInterface.Capabilities.ITestCellCapability)));

        foreach(var testCellAggregate in testCellMaterialTypes)
        {
            // An interface that extends ICellsMaterial or ITestCellCapability also passes the
            // filter, because GetInterfaces on an interface lists its base interfaces, so this
            // check leaves only classes and structs to be mapped.
            if(!testCellAggregate.IsInterface)
            {
                BsonClassMap.LookupClassMap(testCellAggregate);
            }
        }
    }

    private void AddCellBuildTypes()
    {
        var cellBuildTypes = typeof(CellBuildAggregate).Assembly.GetTypes().Where(item => item.GetInterfaces().Contains(typeof(SollaRix.Server.Contract.Contexts.ExperimentContext.Aggregate.CellBuilds.ICellBuildCellsMaterial)));

        foreach(var cellBuildTypes2 in cellBuildTypes)
        {
            // This skips interfaces that extend ICellBuildCellsMaterial for the same reason as in
            // AddTestCellTypes.
            if(!cellBuildTypes2.IsInterface)
            {
                BsonClassMap.LookupClassMap(cellBuildTypes2);
            }
        }
    }

    private void AddCellBuildHistoryTypes()
    {
        var cellBuildHistoryTypes = typeof(CellBuildHistory).Assembly.GetTypes().Where(item => item.GetInterfaces().Contains(typeof(SollaRix.Server.Contract.Contexts.ExperimentContext.Queries.CellsBuildHistory.ICellBuildHistory)));

        foreach(var cellBuildHistoryItem in cellBuildHistoryTypes)
        {
            BsonClassMap.LookupClassMap(cellBuildHistoryItem);
        }
    }

    private void AddTreeViewItemTypes()
    {
        // Tree view items and navigation data are both searched in the assembly of
        // MainWindowTreeViewItem, and only the navigation loop skips interfaces.
        var treeViewItemTypes = typeof(SollaRix.Server.Contract.Contexts.SystemContext.Saga.MainWindowTreeView.TreeViewItems.MainWindowTreeViewItem).Assembly.GetTypes().Where(item => item.GetInterfaces().Contains(typeof(SollaRix.Server.Contract.Contexts.SystemContext.Saga.MainWindowTreeView.Interfaces.IMainWindowTreeViewItem)));

        foreach(var treeViewItem in treeViewItemTypes)
        {
            BsonClassMap.LookupClassMap(treeViewItem);
        }

        var treeViewNavigationTypes = typeof(SollaRix.Server.Contract.Contexts.SystemContext.Saga.MainWindowTreeView.TreeViewItems.MainWindowTreeViewItem).Assembly.GetTypes().Where(item => item.GetInterfaces().Contains(typeof(INavigationData)));

        foreach(var treeViewNavigationType in treeViewNavigationTypes)
        {
            if(!treeViewNavigationType.IsInterface)
            {
                BsonClassMap.LookupClassMap(treeViewNavigationType);
            }
        }
    }

    private IMongoDatabase CreateDatabase(IMongoClient client, MongoDbSettings settings)
        => client.GetDatabase(settings.DatabaseName);

    private IClientSessionHandle CreateSession(IMongoClient client)
        => client.StartSession();

    static MongoClient CreateClient(MongoDbSettings settings)
    {
        var mongoConnectionString = $"mongodb://{settings.User}:{settings.Password}@{settings.Server}:{settings.Port}";
        var clientSettings = MongoClientSettings.FromConnectionString(mongoConnectionString);
        // This raises the pool limit from the driver's default of 100 connections to 500.
        clientSettings.MaxConnectionPoolSize = 500;
        return new MongoClient(clientSettings);
    }

    private void AddAdminUser(MongoDbSettings settings)
    {
        // Setting DontAddAdminUser skips the user creation and the extra server connection
        // entirely.
        if(settings.DontAddAdminUser)
        {
            return;
        }

        try
        {
            // This connects without credentials, because the configured user may not exist yet;
            // this separate client is not the shared one registered above.
            var mongoConnectionString = $"mongodb://{settings.Server}:{settings.Port}";
            var mongoClient = new MongoClient(mongoConnectionString);
            IMongoDatabase mongoDatabase = mongoClient.GetDatabase("admin");

            // The createUser command gives the configured user the root role on the admin
            // database, using the same name and password that CreateClient later connects with.
            var myUserDocument = new BsonDocument {
                { "createUser", settings.User },
                { "pwd", settings.Password },
                { "roles", new BsonArray {
                    new BsonDocument {
                        { "role", "root" },
                        { "db", "admin" } }
                    }
                }
            };

            mongoDatabase.RunCommand<BsonDocument>(myUserDocument);
        }
        catch(MongoCommandException ex)
        {
            // Only the exact duplicate-user message for this user is ignored, which lets startup
            // repeat after the user exists; any other command failure rethrows, and exceptions of
            // other types are not caught at all.
            if(ex.Message != $"Command createUser failed: User \"{settings.User}@admin\" already exists.")
            {
                throw;
            }
        }
    }
}
