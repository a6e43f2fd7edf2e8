/*
 * Four-part version record whose parts can only be set in an object initializer. It converts to
 * System.Version or formats as dotted text.
 */
namespace NorraVio.Infrastructure.Messages
{
    public sealed record Version
    {
        /// <summary>
        /// The backing fields are readonly, so the init accessors below are their only writers.
        /// </summary>
        private readonly int _major;
        /// <summary>
        /// Major
        /// </summary>
        public int Major
        {
            get => _major;
            init => _major = value;
        }

        private readonly int _minor;
        /// <summary>
        /// Minor
        /// </summary>
        public int Minor
        {
            get => _minor;
            init => _minor = value;
        }

        private readonly int _build;
        /// <summary>
        /// Build
        /// </summary>
        public int Build
        {
            get => _build;
            init => _build = value;
        }

        private readonly int _revision;
        /// <summary>
        /// Revision
        /// </summary>
        public int Revision
        {
            get => _revision;
            init => _revision = value;
        }

        /// <summary>
        /// System.Version's four-argument constructor throws ArgumentOutOfRangeException for any
        /// negative part, while this record accepts negatives, so the conversion can throw.
        /// </summary>
        public System.Version ToSystemVersion() => new(Major, Minor, Build, Revision);

        public override string ToString()
        {
            return $"{Major}.{Minor}.{Build}.{Revision}";
        }
    }
}
