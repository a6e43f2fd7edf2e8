/*
 * Sends electrode commands through ContextTestKit with ElectrodeListReadModelBuilder registered
 * and started, then polls the electrode list with WaitForAsync until a matching item appears. One
 * test follows a create and a change into the list. The other checks that a duplicate or empty
 * matchcode is refused and never reaches the list.
 */
using Autofac;
using SollaRix.Server.Services.Contexts.MaterialContext.Aggregates.Electrodes.Commands;
using SollaRix.Server.Services.Contexts.MaterialContext.Queries.Electrodes;

namespace SollaRix.Server.Tests.Contexts;

public class MaterialContextTests
{
    private static Task<ContextTestKit> StartAsync() =>
        ContextTestKit.StartAsync(builder => builder.RegisterType<ElectrodeListReadModelBuilder>());

    /// <summary>
    /// Each call makes a new aggregate id, so two creates with the same matchcode are different
    /// electrodes. That is what makes the duplicate test hit the matchcode rule rather than an id
    /// clash.
    /// </summary>
    private static CreateElectrode Create(string matchcode) => new()
    {
        AggregateId = Guid.NewGuid(), CorrelationId = Guid.NewGuid(), Matchcode = matchcode, Description = "copper foil"
    };

    [Fact]
    public async Task A_created_and_changed_electrode_reaches_the_electrode_list()
    {
        await using var kit = await StartAsync();
        await kit.StartBuilderAsync<ElectrodeListReadModelBuilder>();
        var create = Create("CU-01");

        var created = await kit.SendAsync(create);
        Assert.True(created.IsSuccessful, string.Join(",", created.ValidationResults));
        // The change's expected version is the one the create returned.
        var change = ContextTestKit.Command<ChangeElectrode>(create.AggregateId, created.VersionNumber);
        change.Matchcode = "CU-02";
        change.Description = "thicker copper foil";
        Assert.True((await kit.SendAsync(change)).IsSuccessful);

        // Waiting on the new matchcode ensures the change, not just the create, has reached the
        // list.
        var electrode = await kit.WaitForAsync<Electrode>(item => item.Matchcode == "CU-02");
        Assert.Equal(create.AggregateId, electrode.ResponseId);
        Assert.Equal("thicker copper foil", electrode.Description);
        // No picture is sent, yet the list item is expected to carry a non-empty one.
        Assert.False(string.IsNullOrEmpty(electrode.Base64Picture));
    }

    [Fact]
    public async Task A_matchcode_of_another_electrode_or_an_empty_one_is_refused_before_the_store()
    {
        await using var kit = await StartAsync();
        await kit.StartBuilderAsync<ElectrodeListReadModelBuilder>();
        Assert.True((await kit.SendAsync(Create("AL-01"))).IsSuccessful);
        // The duplicate is sent only after AL-01 is visible in the list.
        await kit.WaitForAsync<Electrode>(item => item.Matchcode == "AL-01");

        var duplicate = await kit.SendAsync(Create("AL-01"));
        var empty = await kit.SendAsync(Create(""));

        Assert.False(duplicate.IsSuccessful);
        Assert.Contains(duplicate.ValidationResults, item => item.PropertyName == nameof(Electrode.Matchcode));
        Assert.False(empty.IsSuccessful);
        // Exactly one electrode in the list shows that neither refused create produced an item.
        Assert.Single(kit.ReadModels<Electrode>());
    }
}
