/*
 * Sends commands to the system and user contexts through ContextTestKit with one read-model
 * builder registered and started, then waits until that read model shows the accepted command. The
 * client-settings test accepts a full change and refuses a later one that lacks LogEventLevel. The
 * user test accepts one user and refuses a seven-character password with error code
 * PasswordValidator-2. In both tests, the refused command must leave no trace in the read model.
 */
using Autofac;
using SollaRix.Server.Services.Contexts.SystemContext.Aggregates.ClientSettings;
using SollaRix.Server.Services.Contexts.SystemContext.Aggregates.ClientSettings.Commands;
using SollaRix.Server.Services.Contexts.SystemContext.Queries.ClientSettings;
using SollaRix.Server.Services.Contexts.UserContext.Aggregates.Users.Commands;
using SollaRix.Server.Services.Contexts.UserContext.Queries.Users;

namespace SollaRix.Server.Tests.Contexts;

public class SystemAndUserContextTests
{
    // The created event takes the command's version, so a new aggregate is created with -1 (as the
    // import files carry it).
    private static CreateClientSettings CreateSettings() => new()
    {
        AggregateId = Guid.NewGuid(), VersionNumber = -1, CorrelationId = Guid.NewGuid(), ModulePath = "/opt/modules",
        LogToAmqpHostName = "localhost", LogToAmqpUsername = "client", LogToAmqpPassword = "secret",
        LogToFilePath = "/var/log/client.log", LogEventLevel = SerilogLogEventLevelEnum.Information
    };

    [Fact]
    public async Task Changed_client_settings_reach_the_client_settings_and_a_missing_log_level_is_refused()
    {
        await using var kit = await ContextTestKit.StartAsync(builder => builder.RegisterType<ClientSettingsReadModelBuilder>());
        await kit.StartBuilderAsync<ClientSettingsReadModelBuilder>();
        var create = CreateSettings();
        var created = await kit.SendAsync(create);
        Assert.True(created.IsSuccessful, string.Join(",", created.ValidationResults));

        // The change's expected version is the version the create returned.
        var change = ContextTestKit.Command<ChangeClientSettings>(create.AggregateId, created.VersionNumber);
        change.ModulePath = "/srv/modules";
        change.LogToAmqpHostName = "broker";
        change.LogToAmqpUsername = "client";
        change.LogToAmqpPassword = "secret";
        change.LogToFilePath = "/var/log/client.log";
        change.LogEventLevel = SerilogLogEventLevelEnum.Warning;
        Assert.True((await kit.SendAsync(change)).IsSuccessful);
        // Using the version after the accepted change, created + 1, rules out a version conflict,
        // so the refusal can only come from the missing LogEventLevel.
        var missingLevel = ContextTestKit.Command<ChangeClientSettings>(create.AggregateId, created.VersionNumber + 1);
        missingLevel.ModulePath = "/srv/modules";
        missingLevel.LogToAmqpHostName = "broker";
        missingLevel.LogToAmqpUsername = "client";
        missingLevel.LogToAmqpPassword = "secret";
        missingLevel.LogToFilePath = "/var/log/client.log";
        var refused = await kit.SendAsync(missingLevel);

        // The settings still show Warning, the accepted change's level, so the refused command did
        // not alter them.
        var settings = await kit.WaitForAsync<ClientSettings>(item => item.ModulePath == "/srv/modules");
        Assert.Equal(SerilogLogEventLevelEnum.Warning, settings.LogEventLevel);
        Assert.Equal("broker", settings.LogToAmqpHostName);
        Assert.False(refused.IsSuccessful);
    }

    [Fact]
    public async Task A_created_user_reaches_the_user_list_and_a_short_password_is_refused()
    {
        await using var kit = await ContextTestKit.StartAsync(builder => builder.RegisterType<UserListReadModelBuilder>());
        await kit.StartBuilderAsync<UserListReadModelBuilder>();
        var create = ContextTestKit.Command<CreateUser>(Guid.NewGuid());
        create.LoginName = "jdoe";
        create.Password = "long enough";
        create.FirstName = "Jane";
        create.LastName = "Doe";
        var shortPassword = ContextTestKit.Command<CreateUser>(Guid.NewGuid());
        shortPassword.LoginName = "short";
        // This seven-character password is refused, while the eleven characters of "long enough"
        // pass.
        shortPassword.Password = "1234567";

        var created = await kit.SendAsync(create);
        var refused = await kit.SendAsync(shortPassword);

        Assert.True(created.IsSuccessful, string.Join(",", created.ValidationResults));
        var user = await kit.WaitForAsync<User>(item => item.LoginName == "jdoe");
        Assert.Equal("Doe", user.LastName);
        Assert.False(refused.IsSuccessful);
        Assert.Contains(refused.ValidationResults, item => item.ErrorCode == "PasswordValidator-2");
        // Exactly one user in the list shows that the refused create never reached it.
        Assert.Single(kit.ReadModels<User>());
    }
}
