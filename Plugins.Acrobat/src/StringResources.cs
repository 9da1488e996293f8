using System.Collections.Generic;
using System.IO;
using System.Reflection;

internal sealed class StringResources
{
	private sealed class StringTable
	{
		private static readonly StringLookup decoder = new StringLookup(DecodeText);

		public static readonly StringTable Instance = new StringTable();

		private Dictionary<int, string> strings;

		private StringTable()
		{
			Stream stream = StreamWrapper.Wrap(Assembly.GetExecutingAssembly().GetManifestResourceStream(decoder(0)));
			BinaryReader reader = new BinaryReader(stream);
			strings = new Dictionary<int, string>();
			long length = stream.Length;
			while (stream.Position < length)
			{
				strings.Add(((int)stream.Position + 84) ^ 12177, reader.ReadString());
			}
		}

		public string Get(int j)
		{
			return strings[j];
		}
	}

	private delegate string StringLookup(int i);

	public static string GetString(int e)
	{
		return StringTable.Instance.Get(e);
	}

	public static string DecodeText(int f)
	{
		char[] array = "Ðäõó".ToCharArray();
		for (int num = array.Length - 1; num >= 0; num--)
		{
			array[num] ^= (char)(131 ^ f);
		}
		return new string(array);
	}
}
