/*
 * Converts integers of 8, 4 and 2 bytes to and from big-endian byte arrays, most significant byte
 * first. It also reads ints, shorts and length-prefixed UTF-8 strings out of a larger buffer at an
 * offset. The Get methods copy the needed slice into a small array and hand it to the matching
 * Bytes-to method, so reading and writing use one byte order.
 */
using System.Text;

/// <summary>
/// Правила перевода
/// </summary>
public static class ConversionRules
{
    /// <summary>
    /// Конвертация long в массив byte
    /// </summary>
    /// <param name="l"></param>
    /// <returns></returns>
    public static byte[] LongToBytes(long l)
    {
        // Fills from the last byte backward, taking the low 8 bits on each pass, so 258 gives 00
        // 00 00 00 00 00 01 02. Because the loop count is fixed, -1 gives eight 0xFF bytes.
        byte[] result = new byte[8];
        for (int i = 7; i >= 0; i--)
        {
            result[i] = (byte)(l & 0xFF);
            l >>= 8;
        }
        return result;
    }

    public static long BytesToLong(byte[] b)
    {
        // Shifts in one byte per pass starting at index 0, so only the first 8 bytes are read and
        // a shorter array throws.
        long result = 0;
        for (int i = 0; i < 8; i++)
        {
            result <<= 8;
            result |= (b[i] & 0xFF);
        }
        return result;
    }


    public static byte[] IntToBytes(int l)
    {
        byte[] result = new byte[4];
        for (int i = 3; i >= 0; i--)
        {
            result[i] = (byte)(l & 0xFF);
            l >>= 8;
        }
        return result;
    }
    public static int BytesToInt(byte[] b)
    {
        int result = 0;
        for (int i = 0; i < 4; i++)
        {
            result <<= 8;
            result |= (b[i] & 0xFF);
        }
        return result;
    }

    public static byte[] ShortToBytes(short l)
    {
        byte[] result = new byte[2];
        for (int i = 1; i >= 0; i--)
        {
            result[i] = (byte)(l & 0xFF);
            l >>= 8;
        }
        return result;
    }
    public static short BytesToShort(byte[] b)
    {
        short result = 0;
        for (int i = 0; i < 2; i++)
        {
            result <<= 8;
            result |= (short)(b[i] & 0xFF);
        }
        return result;
    }

    /// <summary>
    /// Получить int из массива [offset;offset+4]
    /// </summary>
    /// <param name="arrBytes"></param>
    /// <param name="offset"></param>
    /// <returns></returns>
    public static int GetIntFromBytes(byte[] arrBytes, int offset)
    {
        byte[] buf = new byte[4];
        for (int i = 0; i < buf.Length; i++)
            buf[i] = arrBytes[i + offset];
        return BytesToInt(buf);
    }

    public static short GetShortFromBytes(byte[] arrBytes, int offset)
    {
        byte[] buf = new byte[2];
        for (int i = 0; i < buf.Length; i++)
            buf[i] = arrBytes[i + offset];
        return BytesToShort(buf);
    }

    /// <summary>
    /// Получить строку из массива
    /// </summary>
    public static string GetShortStringFromBytes(byte[] arrBytes, ref int offset)
    {
        // The first byte is the length, 0 to 255; for {3,'a','b','c'} at offset 0 this returns
        // "abc" and leaves offset at 4.
        var size = arrBytes[offset];
        offset++;
        byte[] buf = new byte[size];
        for (int i = 0; i < size; i++)
            buf[i] = arrBytes[i + offset];

        offset += size;
        return Encoding.UTF8.GetString(buf);
    }
}
