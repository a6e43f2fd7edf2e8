using Microsoft.AspNetCore.Components.Forms;
using SollaRix.Server.Utils.Common.Reasons.Dtos;
using SollaRix.Server.WebUi.Domains.Scripts.Composer;
using SollaRix.Server.WebUi.Domains.TestCellComponents.Dialogs;

namespace SollaRix.Server.Tests.WebUi;

/// <summary>Rules of the test cell component dialogs and the composer page.</summary>
public class TestCellAndComposerPageRulesTests
{
    /// <summary>
    /// Every component dialog's drop zone keeps an image only when this accepts it: an image type
    /// of the list (in any case, with parameters) up to 5 MB; other types and larger files are refused.
    /// </summary>
    [Fact]
    public void Component_image_is_taken_only_for_a_listed_image_type_up_to_five_megabytes()
    {
        Assert.True(ImageHelper.IsSupportedImage(new File("image/png", 5_000_000)));
        Assert.True(ImageHelper.IsSupportedImage(new File("IMAGE/JPEG; q=1", 10)));
        Assert.False(ImageHelper.IsSupportedImage(new File("image/png", 5_000_001)));
        Assert.False(ImageHelper.IsSupportedImage(new File("application/pdf", 10)));
        Assert.False(ImageHelper.IsSupportedImage(new File("image/svg+xml", 10)));
    }

    /// <summary>
    /// Editing a step clears that step's server messages and leaves the other steps' and the script's
    /// own; clearing a step before any validation keeps the state free of messages.
    /// </summary>
    [Fact]
    public void Clearing_one_step_drops_only_its_messages()
    {
        var state = new ComposerState();
        state.ClearValidation(0);
        Assert.Null(state.ReasonMessages);

        ReasonMessagesDto step0 = new() { Context = "Steps[0].Name", Message = "a" };
        ReasonMessagesDto step2 = new() { Context = "Steps[2].Limits", Message = "b" };
        ReasonMessagesDto script = new() { Context = "Name", Message = "c" };
        state.SetValidation([step0, step2, script]);

        state.ClearValidation(2);

        Assert.Equal([step0, script], state.ReasonMessages);
    }

    private sealed class File(string contentType, long size) : IBrowserFile
    {
        public string Name => "image";
        public DateTimeOffset LastModified => DateTimeOffset.UnixEpoch;
        public long Size => size;
        public string ContentType => contentType;
        public Stream OpenReadStream(long maxAllowedSize = 512000, CancellationToken cancellationToken = default) => Stream.Null;
    }
}
