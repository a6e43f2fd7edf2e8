using MongoDB.Driver;
using SollaRix.Server.Contract.Infrastructure.Queries;
using SollaRix.Server.Readmodel.Queries.MongoDb;

namespace SollaRix.Server.Tests.Store;

public class MongoReadModelRepositoryTests
{
    private static MongoReadModelRepository<StoreTestReadModel> Repository() =>
        new(StoreTestKit.Log<MongoReadModelRepository<StoreTestReadModel>>(), StoreTestKit.NewReadModelDatabase());

    [Fact]
    public async Task Upsert_replaces_by_response_id_and_delete_removes_one()
    {
        var repository = Repository();
        var first = Guid.NewGuid();
        var second = Guid.NewGuid();

        await repository.UpsertAsync(new StoreTestReadModel(first, 0, "a"));
        await repository.UpsertAsync(new StoreTestReadModel(second, 0, "b"));
        await repository.UpsertAsync(new StoreTestReadModel(first, 1, "a2"));

        var stored = repository.Get().OrderBy(item => item.Name).ToList();
        Assert.Equal(new[] { "a2", "b" }, stored.Select(item => item.Name));
        Assert.Equal(1, repository.Get().Single(item => item.ResponseId == first).VersionNumber);

        await repository.DeleteAsync(new StoreTestReadModel(first, 0, ""));
        Assert.Equal(second, Assert.Single(repository.Get()).ResponseId);

        await repository.DeleteAllAsync();
        Assert.Empty(repository.Get());
    }

    [Fact]
    public async Task A_unique_index_refuses_a_second_read_model_with_the_same_key()
    {
        var repository = Repository();
        repository.CreateIndex(new IndexOptions<StoreTestReadModel>("1", new List<IndexField<StoreTestReadModel>>
        {
            new() { Direction = IndexDirection.Ascending, Expression = item => item.Name }
        }) { IsUnique = true });

        await repository.UpsertAsync(new StoreTestReadModel(Guid.NewGuid(), 0, "same"));

        await Assert.ThrowsAsync<MongoWriteException>(() => repository.UpsertAsync(new StoreTestReadModel(Guid.NewGuid(), 0, "same")));
        Assert.Single(repository.Get());
    }

    [Fact]
    public async Task HasFlags_keeps_the_read_models_with_any_of_the_flags()
    {
        var repository = Repository();
        foreach (var severity in new[] { StoreTestSeverity.Information, StoreTestSeverity.Warning, StoreTestSeverity.Error })
            await repository.UpsertAsync(new StoreTestReadModel(Guid.NewGuid(), 0, severity.ToString()) { Severity = severity });

        var found = repository.HasFlags(repository.Get(), item => item.Severity, StoreTestSeverity.Warning | StoreTestSeverity.Error);

        Assert.Equal(new[] { "Error", "Warning" }, found.Select(item => item.Name).OrderBy(name => name));
    }
}
