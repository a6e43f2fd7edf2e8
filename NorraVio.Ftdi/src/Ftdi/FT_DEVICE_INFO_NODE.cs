namespace NorraVio.Ftdi.Ftdi
{
    /// <summary>
    /// One entry of the driver's device list. LocId is the USB location the device is opened by;
    /// Description and SerialNumber carry the board's tester and channel names.
    /// </summary>
    public class FT_DEVICE_INFO_NODE
    {
        public uint Flags;
        public FT_DEVICE Type;
        public uint ID;
        public uint LocId;
        public string SerialNumber = string.Empty;
        public string Description = string.Empty;
        public IntPtr ftHandle = IntPtr.Zero;
    }
}
