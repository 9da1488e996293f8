/*
 * Unpacks a stream laid out as two flags (encrypted, compressed), a header with a 16-bit length, a
 * 4-byte XOR mask for that header, and then the payload. DecryptStream unmasks the header and
 * takes an AES IV and key from it. It then sends the rest of the source through AES decryption,
 * Inflater.Decompress, both, or a plain copy. The output is a MemoryStream rewound to position
 * zero.
 */
using System.IO;
using System.Security.Cryptography;

internal class StreamDecryptor
{
    public static MemoryStream DecryptStream(Stream source)
    {
        BinaryReader binaryReader = new BinaryReader(source);
        Aes aes = Aes.Create();
        bool encrypted = binaryReader.ReadBoolean();
        bool compressed = binaryReader.ReadBoolean();
        int headerLength = binaryReader.ReadUInt16();
        byte[] header = new byte[headerLength];
        binaryReader.Read(header, 0, headerLength);
        byte[] mask = new byte[4];
        binaryReader.Read(mask, 0, 4);

        // The mask repeats every four bytes, so header byte 5 is XORed with mask[1].
        for (int index = 0; index < headerLength; index++)
        {
            header[index] = (byte)(header[index] ^ mask[index % 4]);
        }

        BinaryReader headerReader = new BinaryReader(new MemoryStream(header, false));
        // Skips a leading string field and a bool field to reach the IV.
        headerReader.ReadString();
        headerReader.ReadBoolean();
        int ivLength = headerReader.ReadByte();
        byte[] iv = new byte[ivLength];
        headerReader.Read(iv, 0, ivLength);
        // Aes rejects an IV that is not 16 bytes, and Key accepts only 16, 24 or 32 bytes.
        aes.IV = iv;
        int keyLength = headerReader.ReadByte();
        byte[] key = new byte[keyLength];
        headerReader.Read(key, 0, keyLength);
        aes.Key = key;

        MemoryStream result = new MemoryStream();
        if (encrypted)
        {
            // Decryption starts at the source's current position, just past the mask.
            using (CryptoStream cryptoStream = new CryptoStream(source, aes.CreateDecryptor(), CryptoStreamMode.Read))
            {
                if (compressed)
                {
                    Inflater.Decompress(cryptoStream, result);
                }
                else
                {
                    CopyStream(cryptoStream, result);
                }
            }
        }
        else if (compressed)
        {
            Inflater.Decompress(source, result);
        }
        else
        {
            CopyStream(source, result);
        }
        result.Position = 0L;
        return result;
    }

    private static void CopyStream(Stream input, Stream output)
    {
        byte[] buffer = new byte[4096];
        while (true)
        {
            int num = input.Read(buffer, 0, buffer.Length);
            // A read of zero means the input has ended.
            if (num <= 0)
            {
                break;
            }
            output.Write(buffer, 0, num);
        }
    }
}

internal struct IntPair
{
    public int First;

    public int Second;
}
