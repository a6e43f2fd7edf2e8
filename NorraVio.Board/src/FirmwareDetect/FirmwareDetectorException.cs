/*
 * Exception subclass that passes a message, optionally with a cause, to the base constructor.
 */
using System;

namespace NorraVio.Board.FirmwareDetect
{
    public class FirmwareDetectorException : Exception
    {
        /// <summary>
        /// The cause becomes InnerException, so its stack trace is kept.
        /// </summary>
        public FirmwareDetectorException(string message, Exception exception)
            : base(message, exception)
        {

        }

        public FirmwareDetectorException(string message)
            : base(message)
        {

        }
    }
}
