/*
 * Holds four strings describing a board and its firmware, and gives the class value equality:
 * instances match when their runtime types and all four strings match, with hash codes built from
 * the same fields.
 */
using System;

namespace SollaRix.Server.Services.Contexts.DeviceContext.Aggregates.Channels.Aggregate
{
    public class BoardInfoEntity
    {
        public string BoardVerison { get; set; }

        public string FirmwareVersionNumber { get; set; }

        public string FirmwareDate { get; set; }

        public string BoardId { get; set; }

        protected bool Equals(BoardInfoEntity other)
        {
            return BoardVerison == other.BoardVerison && FirmwareVersionNumber == other.FirmwareVersionNumber && FirmwareDate == other.FirmwareDate && BoardId == other.BoardId;
        }

        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // Comparing runtime types keeps a subclass instance from equaling a base instance that
            // has the same field values.
            return obj.GetType() == GetType() && Equals((BoardInfoEntity)obj);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(BoardVerison, FirmwareVersionNumber, FirmwareDate, BoardId);
        }

        public static bool operator ==(BoardInfoEntity left, BoardInfoEntity right)
        {
            // The static object.Equals treats two nulls as equal and a single null as unequal
            // before it reaches the override.
            return Equals(left, right);
        }

        public static bool operator !=(BoardInfoEntity left, BoardInfoEntity right)
        {
            return !Equals(left, right);
        }
    }
}
