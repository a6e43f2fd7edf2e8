/*
 * Mutable set of seven boolean diagram display flags, with a copy constructor and equality over
 * all seven. Equals(object) first rejects null, then treats the same reference as equal, then
 * rejects any object whose runtime type differs, and only then hands off to the typed Equals for
 * the flag comparison. The == and != operators go through the static object.Equals, so null
 * handling happens before any instance method runs.
 */
using System.Collections.Generic;

namespace SollaRix.Server.Contract.Notification.Graph
{
    public class DiagramOptions : System.IEquatable<DiagramOptions>
    {
        public DiagramOptions()
        {
        }
        
        /// <summary>
        /// Copies each of the seven flags one by one; a null copy throws NullReferenceException on
        /// the first read.
        /// </summary>
        public DiagramOptions(DiagramOptions copy)
        {
            IsOneToOne = copy.IsOneToOne;
            IsXLog = copy.IsXLog;
            IsYLog = copy.IsYLog;
            IsXInverted = copy.IsXInverted;
            IsYInverted = copy.IsYInverted;
            ShowXZero = copy.ShowXZero;
            ShowYZero = copy.ShowYZero;
        }
        
        /// <summary>
        /// Compares the flags only and skips the exact type check, so a subclass instance with
        /// matching flags counts as equal here.
        /// </summary>
        public bool Equals(DiagramOptions other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            
#pragma warning disable CS0252
            if (ReferenceEquals(this, other))
            {
                return true;
            }
#pragma warning restore CS0252

            return IsOneToOne == other.IsOneToOne &&
                   IsXLog == other.IsXLog &&
                   IsYLog == other.IsYLog &&
                   IsXInverted == other.IsXInverted &&
                   IsYInverted == other.IsYInverted &&
                   ShowXZero == other.ShowXZero &&
                   ShowYZero == other.ShowYZero;
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }
            
#pragma warning disable CS0252
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
#pragma warning restore CS0252

            // The exact type match keeps a base instance and a derived instance unequal on this
            // path, even when every flag matches.
            if (obj.GetType() != GetType())
            {
                return false;
            }
            
            return Equals((DiagramOptions)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hash = 17;
                hash = hash * 397 + EqualityComparer<DiagramOptions>.Default.GetHashCode();

                return hash;
            }
        }
        
        /// <summary>
        /// The static object.Equals returns true for two nulls and false when only one side is
        /// null; otherwise it calls the virtual Equals(object).
        /// </summary>
        public static bool operator ==(DiagramOptions left, DiagramOptions right)
        {
            return Equals(left, right);
        }
        
        public static bool operator !=(DiagramOptions left, DiagramOptions right)
        {
            return !Equals(left, right);
        }

        public bool IsOneToOne { get; set; }
        public bool IsXLog { get; set; }
        public bool IsYLog { get; set; }
        public bool IsXInverted { get; set; }
        public bool IsYInverted { get; set; }
        public bool ShowXZero { get; set; }
        public bool ShowYZero { get; set; }
    }
}
