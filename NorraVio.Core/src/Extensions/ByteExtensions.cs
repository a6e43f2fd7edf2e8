/*
 * Reads bytes at address and address+1 big-endian, so 0x12, 0x34 give 0x1234.
 */
using System;

namespace NorraVio.Core.Extensions;

public static class ByteExtensions
{
    public static int Get16BitWordBigEndian(this byte[] rawBytes, UInt64 address)
    {
        return (rawBytes[address] << 8) + rawBytes[address + 1];
    }
}
