/*
 * Reads numeric constants and typed arrays back from binary data. On first use of any getter, the
 * nested DataTables singleton reads a manifest resource and fills four arrays of ints, longs,
 * floats and doubles. The getters then index into those arrays. The resource's name comes from
 * DecodeText. Deserialize instead reads one typed array from a caller-supplied byte buffer, and a
 * kind byte picks how its elements are read.
 */
using System;
using System.IO;
using System.Reflection;

internal class EmbeddedData
{
    /// <summary>
    /// The index is a position in the table filled by Load. An index past the table's end throws
    /// IndexOutOfRangeException, as in the other three getters.
    /// </summary>
    public static int GetInt(int index)
    {
        return DataTables.Instance.intValues[index];
    }

    public static long GetLong(int index)
    {
        return DataTables.Instance.longValues[index];
    }

    public static float GetFloat(int index)
    {
        return DataTables.Instance.floatValues[index];
    }

    public static double GetDouble(int index)
    {
        return DataTables.Instance.doubleValues[index];
    }

    public static Array Deserialize(byte[] data)
    {
        // The stream is disposed when ReadArray returns or throws.
        using (MemoryStream stream = ai.bn(new MemoryStream(data)))
        {
            return DataTables.ReadArray(stream);
        }
    }

    public static string DecodeText()
    {
        // Each character is XORed with 120, from the last to the first. The result names the
        // manifest resource that DataTables reads.
        char[] chars = "\r!\u0013\u0019".ToCharArray();
        int i = chars.Length;
        while (--i >= 0)
        {
            chars[i] = (char)(chars[i] ^ 120);
        }
        return new string(chars);
    }

    private delegate string StringSupplier();

    private sealed class DataTables
    {
        /// <summary>
        /// This is declared before Instance because static fields are initialized in textual order.
        /// That way the delegate is set before the constructor invokes it.
        /// </summary>
        private static readonly StringSupplier resourceNameSupplier = new StringSupplier(DecodeText);
        public static readonly DataTables Instance = new DataTables();
        internal int[] intValues;
        internal long[] longValues;
        internal float[] floatValues;
        internal double[] doubleValues;

        private DataTables()
        {
            Stream stream = ai.bn(Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceNameSupplier.Invoke()));
            Load(stream);
        }

        private void Load(Stream stream)
        {
            BinaryReader reader = new BinaryReader(stream);

            // Each section starts with a count masked by its own constant, and a count of zero or
            // less leaves that array null. Entries are stored from the last index down, so with a
            // count of 3 the first value read lands at index 2 and the third at index 0.
            int count = reader.ReadInt32() ^ 185511352;
            if (count > 0)
            {
                intValues = new int[count];
                while (--count >= 0)
                {
                    intValues[count] = reader.ReadInt32() ^ 122425844;
                }
            }

            count = reader.ReadInt32() ^ 1322715708;
            if (count > 0)
            {
                longValues = new long[count];
                while (--count >= 0)
                {
                    // The int constant widens to long with zero upper bits, so only the low 32
                    // bits of each value are unmasked.
                    longValues[count] = reader.ReadInt64() ^ 1855756760;
                }
            }

            count = reader.ReadInt32() ^ 1266844405;
            if (count > 0)
            {
                floatValues = new float[count];
                while (--count >= 0)
                {
                    // Floats and doubles are stored without a mask.
                    floatValues[count] = reader.ReadSingle();
                }
            }

            count = reader.ReadInt32() ^ 1945545239;
            if (count > 0)
            {
                doubleValues = new double[count];
                while (--count >= 0)
                {
                    doubleValues[count] = reader.ReadDouble();
                }
            }
        }

        internal static Array ReadArray(Stream stream)
        {
            BinaryReader reader = new BinaryReader(stream);
            string typeName = reader.ReadString();
            int length = reader.ReadInt32() ^ 619860919;
            byte kind = reader.ReadByte();
            // The type is resolved with throwOnError set, so an unknown type name throws here even
            // for kinds 1 and 2, which never use it.
            Type elementType = Type.GetType(typeName, true);

            // Kinds 1 and 2 return byte and char arrays directly, without per-element dispatch.
            if (kind == 1)
            {
                byte[] bytes = new byte[length];
                reader.Read(bytes, 0, length);
                return bytes;
            }

            if (kind == 2)
            {
                return reader.ReadChars(length);
            }

            Array array = Array.CreateInstance(elementType, length);
            ReadValues(kind, array, length, reader);
            return array;
        }

        /// <summary>
        /// Kinds 3 to 13 each pick one BinaryReader method. Any other kind throws
        /// InvalidOperationException on the first element, so with a count of 0 the call returns
        /// without error and the array stays empty.
        /// </summary>
        private static void ReadValues(byte kind, Array array, int count, BinaryReader reader)
        {
            for (int i = 0; i < count; i++)
            {
                object value;
                switch (kind)
                {
                    case 3:
                        value = reader.ReadBoolean();
                        break;
                    case 4:
                        value = reader.ReadDouble();
                        break;
                    case 5:
                        value = reader.ReadInt16();
                        break;
                    case 6:
                        value = reader.ReadInt32();
                        break;
                    case 7:
                        value = reader.ReadInt64();
                        break;
                    case 8:
                        value = reader.ReadSByte();
                        break;
                    case 9:
                        value = reader.ReadSingle();
                        break;
                    case 10:
                        value = reader.ReadUInt16();
                        break;
                    case 11:
                        value = reader.ReadUInt32();
                        break;
                    case 12:
                        value = reader.ReadUInt64();
                        break;
                    case 13:
                        value = reader.ReadDecimal();
                        break;
                    default:
                        throw new InvalidOperationException();
                }
                array.SetValue(value, i);
            }
        }
    }
}
