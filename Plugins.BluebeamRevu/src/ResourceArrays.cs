/*
 * Loads tables of int, long, float and double values from an embedded manifest resource on first
 * use and serves them by index, and rebuilds typed arrays from byte buffers. The nested cache's
 * static constructor builds its single instance, which opens the resource named by DecodeText and
 * reads four count-prefixed sections in a fixed order. Deserialize wraps a buffer in a stream and
 * passes it to ReadArray, which reads a type name, a masked count and a kind byte, then returns
 * bytes or chars directly or fills a typed array one element at a time.
 */
using System;
using System.IO;
using System.Reflection;

internal class ResourceArrays
{
    /// <summary>
    /// An index past the end throws IndexOutOfRangeException; if the stored section count was zero
    /// or less the array was never created, so any call throws NullReferenceException.
    /// </summary>
    public static int GetInt(int index)
    {
        return ResourceArrays.ArrayCache.Instance.IntValues[index];
    }
    
    public static long GetLong(int index)
    {
        return ResourceArrays.ArrayCache.Instance.LongValues[index];
    }
    
    public static float GetFloat(int index)
    {
        return ResourceArrays.ArrayCache.Instance.FloatValues[index];
    }
    
    public static double GetDouble(int index)
    {
        return ResourceArrays.ArrayCache.Instance.DoubleValues[index];
    }
    
    public static System.Array Deserialize(byte[] data)
    {
        System.IO.MemoryStream s = StreamHelper.bn(new System.IO.MemoryStream(data));
        // The stream is disposed even when ReadArray throws.
        try
        {
            return ResourceArrays.ArrayCache.ReadArray(s);
        }
        finally
        {
            if (s != null)
            {
                ((System.IDisposable) s).Dispose();
            }
        }
    }
    
    public static string DecodeText()
    {
        char[] s = "âÂÙè".ToCharArray();
        int t = s.Length;
        // Each character is XORed with 142 in place, walking from the last to the first; the
        // result names the resource that ArrayCache opens.
        while (--t >= 0)
        {
            s[t] = (char) (s[t] ^ 142);
        }
        
        return new string(s);
    }

    private delegate string NameProvider();

    private sealed class ArrayCache
    {
        private static readonly ResourceArrays.NameProvider resourceName;

        /// <summary>
        /// Built once by the static constructor, so the resource is read on first access to any
        /// getter.
        /// </summary>
        public static readonly ResourceArrays.ArrayCache Instance;

        internal int[] IntValues;
        internal long[] LongValues;
        internal float[] FloatValues;
        internal double[] DoubleValues;

        static ArrayCache()
        {
            // This must run before Instance is created, because the private constructor calls
            // resourceName; with the order swapped it would invoke a null delegate.
            resourceName = new ResourceArrays.NameProvider(ResourceArrays.DecodeText);
            Instance = new ResourceArrays.ArrayCache();
        }
        
        private ArrayCache()
        {
            System.IO.Stream s = StreamHelper.bn(System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName()));
            this.Load(s);
        }

        private void Load(System.IO.Stream stream)
        {
            System.IO.BinaryReader reader = new System.IO.BinaryReader(stream);

            // The count is stored XORed with a fixed constant. The loop then fills from the last
            // index down, so the first value in the stream lands at the end: with count 3 the
            // reads go to indices 2, 1, 0.
            int count = reader.ReadInt32() ^ 725631852;
            if (count > 0)
            {
                this.IntValues = new int[count];
                while (--count >= 0)
                {
                    this.IntValues[count] = reader.ReadInt32() ^ 1194393724;
                }
            }

            count = reader.ReadInt32() ^ 1282606974;
            if (count > 0)
            {
                this.LongValues = new long[count];
                while (--count >= 0)
                {
                    // The int constant widens to a long with zero upper bits, so only the low 32
                    // bits of each value are unmasked.
                    this.LongValues[count] = reader.ReadInt64() ^ 1229114074;
                }
            }

            // Float and double values are read unmasked; only their counts are XORed. Sections
            // must appear as int, long, float, double.
            count = reader.ReadInt32() ^ 1533758907;
            if (count > 0)
            {
                this.FloatValues = new float[count];
                while (--count >= 0)
                {
                    this.FloatValues[count] = reader.ReadSingle();
                }
            }

            count = reader.ReadInt32() ^ 8108013;
            if (count > 0)
            {
                this.DoubleValues = new double[count];
                while (--count >= 0)
                {
                    this.DoubleValues[count] = reader.ReadDouble();
                }
            }
        }

        internal static System.Array ReadArray(System.IO.Stream stream)
        {
            System.IO.BinaryReader reader = new System.IO.BinaryReader(stream);
            string typeName = reader.ReadString();
            int count = reader.ReadInt32() ^ 2019844503;
            byte kind = reader.ReadByte();
            // Passing true makes an unresolvable name throw, even for kinds 1 and 2, which never
            // use the type.
            System.Type elementType = System.Type.GetType(typeName, true);

            if (kind == 1)
            {
                byte[] bytes = new byte[count];
                reader.Read(bytes, 0, count);
                return bytes;
            }

            if (kind == 2)
            {
                return reader.ReadChars(count);
            }

            // Reached for every kind other than 1 and 2; FillArray rejects anything outside 3 to
            // 13.
            System.Array array = System.Array.CreateInstance(elementType, count);
            FillArray(kind, array, count, reader);
            return array;
        }

        private static void FillArray(byte kind, System.Array array, int count, System.IO.BinaryReader reader)
        {
            // Each value is boxed and stored with SetValue, so the element type must accept the
            // boxed type read for the kind. With a count of zero the loop never runs and an
            // unknown kind goes unnoticed.
            for (int s = 0; s < count; s++)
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
                        throw new System.InvalidOperationException();
                }

                array.SetValue(value, s);
            }
        }
    }
}
