/*
 * Holds the composer's read-only flag and its validation messages, which callers replace
 * wholesale, clear entirely, or clear for one step. Equality compares the flag and the message
 * arrays element by element, and the hash is built to match.
 */
using SollaRix.Server.Domain.Common.Contract.ComposerContents.Models;
using SollaRix.Server.Utils.Common.Extensions;
using SollaRix.Server.Utils.Common.Reasons.Dtos;
using SollaRix.Server.WebUi.Extensions;
using System;
using System.Linq;

namespace SollaRix.Server.WebUi.Domains.Scripts.Composer;

public record ComposerState
{
    public bool IsReadonly { get; set; } = false;

    public ReasonMessagesDto[] ReasonMessages { get; private set; }

    public void ClearValidation()
    {
        ReasonMessages = null;
    }

    public void ClearValidation(int stepIndex)
    {
        var messages = ReasonMessages.GetMessagesFor($"{nameof(ComposerScriptContent.Steps)}", stepIndex);
        // Except returns distinct elements, so any repeated messages left after removing the
        // step's own are also collapsed to one.
        ReasonMessages = ReasonMessages?.Except(messages).ToArray();
    }

    public void SetValidation(ReasonMessagesDto[] messages)
    {
        ReasonMessages = messages;
    }

    public virtual bool Equals(ComposerState other)
    {
        if (other is null)
        {
            return false;
        }

        if (ReferenceEquals(this, other))
        {
            return true;
        }

        // Two null arrays count as equal, but a null array never equals an empty one.
        return IsReadonly == other.IsReadonly
            && (ReasonMessages == other.ReasonMessages
                || (ReasonMessages != null && other.ReasonMessages != null && ReasonMessages.SequenceEqual(other.ReasonMessages)));
    }

    public override int GetHashCode()
    {
        return HashCode.Combine(IsReadonly, ReasonMessages?.SafeSequenceGetHashCode());
    }
}
