/*
 * Checks how the server's shared result and reason types behave. It covers which messages make a
 * result fail, how chained failures order their messages, and how results turn into command and
 * query DTOs. It also checks that reason DTOs come back intact on the client, that an observable
 * pipeline keeps going past a failing item, and how deterministic ids and API names are derived.
 * Every test builds its values directly and calls the library methods, with no host and no state
 * shared between tests.
 */
using System.Reactive.Linq;
using SollaRix.Server.BackgroundOperations;
using SollaRix.Server.Utils.Common.CQRS;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Common.Guids;
using SollaRix.Server.Utils.Common.Reasons;
using SollaRix.Server.Utils.Common.Results;
using SollaRix.Server.Utils.Common.Validation;

namespace SollaRix.Server.Tests.Foundation;

public class ResultAndReasonTests
{
    [Fact]
    public void Only_error_messages_make_a_result_fail()
    {
        // The warning holds an exception, yet every message it makes has Warning severity. So
        // ErrorReason is set while HasError stays false.
        var warning = Result.Warning<bool>(new InvalidOperationException("boom"), "Could not stop script");

        Assert.False(warning.HasError);
        Assert.All(warning.ErrorReason!.Messages, m => Assert.Equal(ValidationErrorEnumeration.Warning, m.Severity));
        // A warning-only result becomes a successful background operation that keeps the messages.
        var operation = BackgroundOperationResult.SimpleFrom(warning);
        Assert.IsType<SuccessBackgroundOperationResult>(operation);
        // Assert.Same shows the background operation hands on the very reason object of the
        // result.
        Assert.Same(warning.ErrorReason, operation.ErrorReason);

        // A custom text alone is enough for a failed result, and such a result maps to the failing
        // background operation.
        var failed = Result.CustomFail<bool>("No channel found");
        Assert.True(failed.HasError);
        Assert.IsType<FailBackgroundOperationResult>(BackgroundOperationResult.SimpleFrom(failed));
        // The default value of Result<int>, which has no reason at all, counts as having no error.
        Assert.False(default(Result<int>).HasError);
    }

    [Fact]
    public void Chained_failures_keep_the_inner_messages_after_the_description()
    {
        // The inner exception carries one validation message whose context is "Name"; the next
        // lines wrap it twice.
        var inner = new ReasonException("inner", new Reason(ReasonMessage.Validation("Name is missing", "Name")));

        // ChainFail puts its description before the inner messages. Traced: chained is ["Saving
        // failed", "Name is missing"], and rechaining puts "Import failed" in front of both.
        var chained = Result.ChainFail<int>(inner, "Saving failed");
        // The two type arguments change the value type of the result while its failure and all its
        // messages are kept.
        var rechained = Result.ChainFail<string, int>(chained, "Import failed");

        Assert.True(rechained.HasError);
        Assert.Equal(["Import failed", "Saving failed", "Name is missing"], rechained.ErrorReason!.Messages.Select(m => m.Message));
        // The innermost validation message is third after two chainings and still has its context.
        Assert.Equal("Name", rechained.ErrorReason.Messages[2].Context);

        // An exception reason starts with the description and keeps the reasons of a ReasonException.
        var exceptionReason = new Exception("outer", inner).GetExceptionReason("Handling failed");
        Assert.Equal("Handling failed: outer", exceptionReason.Messages[0].Message);
        // The message of the inner exception follows the prefixed outer message without the
        // description.
        Assert.Equal("inner", exceptionReason.Messages[1].Message);
        // Given the ReasonException itself, its own message is prefixed and the messages of its
        // Reason follow, so nothing of the inner reason is lost.
        Assert.Equal(["Handling failed: inner", "Name is missing"], inner.GetExceptionReason("Handling failed").Messages.Select(m => m.Message));
    }

    [Fact]
    public void Results_map_to_command_and_query_dtos_and_reasons_come_back_on_the_client()
    {
        // A failure built from an exception maps to the error command DTO and to a query DTO that
        // reports an error.
        var error = Result.Fail<object>(new TimeoutException("late"), "Failed handling query");
        Assert.IsType<ErrorCommandResultDto>(error.ToCommandResultDto());
        var queryDto = error.ToQueryResultDto();
        Assert.True(queryDto.HasError);

        var ok = Result.Ok<object>(42);
        var success = Assert.IsType<SuccessCommandResultDto>(ok.ToCommandResultDto());
        Assert.Null(success.Reason);
        Assert.False(ok.ToQueryResultDto().HasError);
        // ValueType names the runtime type of the value: 42 stored as object still gives "Int32",
        // not "Object".
        Assert.Equal("Int32", ok.ToQueryResultDto().ValueType);

        // A warning message is mixed with a custom message, so severities and contexts of both
        // kinds must survive the round trip through the DTO.
        var reason = new Reason(ReasonMessage.Validation("Too long", "Name", ValidationErrorEnumeration.Warning), ReasonMessage.CreateCustomReason("Failed"));
        var client = reason.ToReasonDto().ToClientReason()!;
        Assert.Equal(reason.Messages.Select(m => (m.Message, m.Severity, m.Context)), client.Messages.Select(m => (m.Message, m.Severity, m.Context)));
        // HasErrors comes from the custom message, since the validation message is only a warning.
        Assert.True(client.HasErrors);
        // ToReasonDto takes a null reason and gives null back instead of throwing.
        Assert.Null(((Reason?)null).ToReasonDto());
    }

    [Fact]
    public async Task SelectTryAsync_turns_a_failing_item_into_a_failed_result_and_goes_on()
    {
        // Item 2 faults its task, but the stream goes on to item 3. ToArray waits for completion,
        // so all three results arrive in order.
        var results = await new[] { 1, 2, 3 }.ToObservable()
            .SelectTryAsync(i => i == 2 ? Task.FromException(new InvalidOperationException("two")) : Task.CompletedTask, "processing")
            .ToArray();

        Assert.Equal([false, true, false], results.Select(r => r.HasError));
        // The failed result's first message carries the text of the thrown exception.
        Assert.Contains("two", results[1].ErrorReason!.Messages[0].Message);
    }

    [Fact]
    public void Deterministic_ids_follow_the_name_based_uuid_scheme()
    {
        var dnsNamespace = Guid.Parse("6ba7b810-9dad-11d1-80b4-00c04fd430c8");

        // The expected id is a fixed value for this name under this namespace, so Create must
        // produce exactly the standard name-based id.
        Assert.Equal(Guid.Parse("886313e1-3b8a-5372-9b90-0c9aee199e5d"), DeterministicGuid.Create(dnsNamespace, "python.org"));
        // Passing null as the second argument falls back to ServerNameSpace, which makes this call
        // equal to Create with that namespace.
        Assert.Equal(DeterministicGuid.Create(DeterministicGuid.ServerNameSpace, "a.zip"), DeterministicGuid.ToDeterministicGuid("a.zip", null));
        // Different names give different ids.
        Assert.NotEqual(DeterministicGuid.ToDeterministicGuid("a.zip", null), DeterministicGuid.ToDeterministicGuid("b.zip", null));
    }

    [Fact]
    public void Api_names_are_kebab_case_without_generic_arity()
    {
        // The acronym "SSH" becomes one word "ssh" instead of being split letter by letter.
        Assert.Equal("create-or-update-ssh-runner-command", "CreateOrUpdateSSHRunnerCommand".ToKebabCase());
        // The generic arity suffix of the type name is dropped before converting: ListResult`1
        // becomes "list-result".
        Assert.Equal("list-result", typeof(ListResult<int>).ToSwaggerName());
        // Only the first word keeps its capital letter; the "Command" suffix stays as a word.
        Assert.Equal("Create or update script command", "CreateOrUpdateScriptCommand".ToHumanReadableQueryCommandName());
    }
}
