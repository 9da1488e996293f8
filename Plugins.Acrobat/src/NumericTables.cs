using System;
using System.IO;
using System.Reflection;

internal class NumericTables
{
	private sealed class Tables
	{
		private static readonly StringProvider resourceName = new StringProvider(DecodeLabels);

		public static readonly Tables Instance = new Tables();

		internal int[] ints;

		internal long[] longs;

		internal float[] floats;

		internal double[] doubles;

		private Tables()
		{
			Stream stream = StreamWrapper.Wrap(Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName()));
			Load(stream);
		}

		private void Load(Stream stream)
		{
			BinaryReader reader = new BinaryReader(stream);
			int count = reader.ReadInt32() ^ 1089354624;
			if (count > 0)
			{
				ints = new int[count];
				while (--count >= 0)
				{
					ints[count] = reader.ReadInt32() ^ 381716104;
				}
			}
			count = reader.ReadInt32() ^ 1914489589;
			if (count > 0)
			{
				longs = new long[count];
				while (--count >= 0)
				{
					longs[count] = reader.ReadInt64() ^ 1447079721;
				}
			}
			count = reader.ReadInt32() ^ 769279271;
			if (count > 0)
			{
				floats = new float[count];
				while (--count >= 0)
				{
					floats[count] = reader.ReadSingle();
				}
			}
			count = reader.ReadInt32() ^ 22382972;
			if (count > 0)
			{
				doubles = new double[count];
				while (--count >= 0)
				{
					doubles[count] = reader.ReadDouble();
				}
			}
		}

		internal static Array ReadArray(Stream stream)
		{
			BinaryReader reader = new BinaryReader(stream);
			string typeName = reader.ReadString();
			int length = reader.ReadInt32() ^ 1364839919;
			byte typeCode = reader.ReadByte();
			Type elementType = Type.GetType(typeName, true);
			if (typeCode == 1)
			{
				byte[] bytes = new byte[length];
				reader.Read(bytes, 0, length);
				return bytes;
			}
			if (typeCode == 2)
			{
				return reader.ReadChars(length);
			}
			Array array = Array.CreateInstance(elementType, length);
			FillArray(typeCode, array, length, reader);
			return array;
		}

		private static void FillArray(byte typeCode, Array array, int length, BinaryReader reader)
		{
			for (int index = 0; index < length; index++)
			{
				object value;
				switch (typeCode)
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
				array.SetValue(value, index);
			}
		}
	}

	private delegate string StringProvider();

	public static int GetInt(int k)
	{
		return Tables.Instance.ints[k];
	}

	public static long GetLong(int l)
	{
		return Tables.Instance.longs[l];
	}

	public static float GetFloat(int m)
	{
		return Tables.Instance.floats[m];
	}

	public static double GetDouble(int n)
	{
		return Tables.Instance.doubles[n];
	}

	public static Array Deserialize(byte[] o)
	{
		using (MemoryStream memoryStream = StreamWrapper.Wrap(new MemoryStream(o)))
		{
			return Tables.ReadArray(memoryStream);
		}
	}

	public static string DecodeLabels()
	{
		char[] array = "ôÍýþ".ToCharArray();
		for (int num = array.Length - 1; num >= 0; num--)
		{
			array[num] ^= '\u0095';
		}
		return new string(array);
	}
}
