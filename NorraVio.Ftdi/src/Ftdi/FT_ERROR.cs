/*
 * Error codes: FT_NO_ERROR is zero and the rest count up implicitly from one.
 */
namespace NorraVio.Ftdi.Ftdi
{
    public enum FT_ERROR
    {
        FT_NO_ERROR = 0,
        FT_INCORRECT_DEVICE,
        FT_INVALID_BITMODE,
        FT_BUFFER_SIZE
    }
}
