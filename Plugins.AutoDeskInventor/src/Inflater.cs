/*
 * Decompresses a bit-packed sequence of blocks into an output stream. Decompress pulls 4096-byte
 * chunks from an InflateStream until its Read returns zero. InflateStream reads each block header
 * through a BitReader, then emits stored bytes, Huffman-decoded literals or back-references,
 * copying repeats out of an OutputWindow ring that records every emitted byte. Decoder state
 * survives between Read calls, so a match or stored run cut short by a full buffer resumes on the
 * next call.
 */
using System;
using System.IO;

internal sealed class Inflater
{
	public static void Decompress(Stream input, Stream output)
	{
		byte[] buffer = new byte[4096];
		Inflater.InflateStream stream = new Inflater.InflateStream(input);
		int read;
		while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
		{
			output.Write(buffer, 0, read);
		}
	}

	public sealed class InflateStream
	{
		public InflateStream(Stream input)
		{
			this.input = new Inflater.BitReader(input);
		}

		/// <summary>
		/// Fills up to count bytes, crossing block boundaries. A blockType of -1 means the next
		/// header must be read, and ReadBlockHeader returning false marks the stream finished. A
		/// zero result from ReadBlockData means the current block is exhausted, so blockType is
		/// reset to fetch the next header.
		/// </summary>
		public int Read(byte[] buffer, int offset, int count)
		{
			if (count == 0 || this.finished)
			{
				return 0;
			}
			int total = 0;
			while (total < count)
			{
				while (this.blockType < 0 && !this.finished)
				{
					this.finished = !this.ReadBlockHeader();
				}
				if (this.finished)
				{
					break;
				}
				int read = this.ReadBlockData(buffer, offset + total, count - total);
				if (read > 0)
				{
					total += read;
				}
				else
				{
					this.blockType = -1;
				}
			}
			return total;
		}

		private bool ReadBlockHeader()
		{
			// Once the block flagged as last has been consumed, no further header is read and Read
			// reports the end.
			if (this.lastBlock)
			{
				return false;
			}
			this.blockStart = this.input.position;
			this.lastBlock = this.input.ReadBits(1) > 0;
			// The 4-bit type selects the block kind: 9 stored, 13 using the table in k.l, 11 with
			// codes read from the stream. Any other value leaves the previous table and flags in
			// place.
			this.blockType = this.input.ReadBits(4);
			if (this.blockType == 9)
			{
				this.input.AlignToByte();
				// Stored blocks begin on a byte boundary, and their 16-bit length is XORed with a
				// constant.
				this.storedRemaining = this.input.ReadBits(16) ^ 0xD44D;
				this.table = null;
				this.blockDone = true;
			}
			else if (this.blockType == 13)
			{
				this.storedRemaining = 0;
				this.table = k.l;
				this.blockDone = false;
			}
			else if (this.blockType == 11)
			{
				HuffmanCode[] literalCodes;
				HuffmanCode[] distanceCodes;
				this.ReadDynamicCodes(this.input, out literalCodes, out distanceCodes);
				this.storedRemaining = 0;
				this.table = k.ae(literalCodes, distanceCodes);
				this.blockDone = false;
			}
			this.blockEnd = this.input.position;
			return true;
		}

		private int ReadBlockData(byte[] buffer, int offset, int count)
		{
			int start = offset;
			if (this.blockType == 9)
			{
				if (this.storedRemaining > 0)
				{
					// A stored run longer than the caller's buffer is split, and storedRemaining
					// carries the rest to the next call.
					int length = Math.Min(count, this.storedRemaining);
					this.input.ReadBytes(buffer, offset, length);
					this.window.Write(buffer, offset, length);
					this.storedRemaining -= length;
					count -= length;
					offset += length;
				}
			}
			else if (!this.blockDone)
			{
				if (this.copyLength > 0)
				{
					// Finishes a match that a previous call had to cut off when its buffer filled.
					this.CopyMatch(buffer, ref offset, ref count);
				}
				while (count > 0)
				{
					int symbol = InflateStream.DecodeSymbol(this.input, this.table.a);
					// Symbol 256 ends the block. Later calls then return 0 until Read moves on to
					// a new header.
					this.blockDone = symbol == 256;
					if (this.blockDone)
					{
						break;
					}
					if (symbol < 256)
					{
						buffer[offset++] = (byte)symbol;
						this.window.WriteByte((byte)symbol);
						count--;
					}
					else if (symbol <= 285)
					{
						int length = InflateStream.ReadLength(this.input, symbol);
						int distance = InflateStream.ReadDistance(this.input, this.table.d);
						this.copyDistance = distance;
						this.copyLength = length;
						this.CopyMatch(buffer, ref offset, ref count);
					}
				}
			}
			this.blockEnd = this.input.position;
			return offset - start;
		}

		/// <summary>
		/// Copies copyLength bytes from copyDistance back, limited by the buffer space. When the
		/// distance is shorter than the length, the chunk repeats. For example, distance 1 and
		/// length 5 fetch one byte, which the loop writes four times and the final copy writes once
		/// more. Any leftover copyLength stays for the next call.
		/// </summary>
		private void CopyMatch(byte[] buffer, ref int offset, ref int count)
		{
			int remaining = Math.Min(this.copyLength, count);
			byte[] chunk = this.window.GetLastBytes(this.copyDistance, Math.Min(remaining, this.copyDistance));
			count -= remaining;
			this.copyLength -= remaining;
			while (remaining > chunk.Length)
			{
				Array.Copy(chunk, 0, buffer, offset, chunk.Length);
				offset += chunk.Length;
				remaining -= chunk.Length;
				this.window.Write(chunk, 0, chunk.Length);
			}
			Array.Copy(chunk, 0, buffer, offset, remaining);
			offset += remaining;
			this.window.Write(chunk, 0, remaining);
		}

		public bool Skip(int count)
		{
			byte[] buffer = new byte[1024];
			int read;
			while (count > 0 && (read = this.Read(buffer, 0, Math.Min(1024, count))) > 0)
			{
				count -= read;
			}
			// True only if all count bytes were read before the stream ended.
			return count <= 0;
		}

		public void Drain()
		{
			byte[] buffer = new byte[1024];
			while (this.Read(buffer, 0, 1024) > 0)
			{
			}
		}

		private static int DecodeSymbol(Inflater.BitReader reader, HuffmanNode node)
		{
			// Walks the tree one bit at a time, going to node.b on a 1 bit and node.i on a 0 bit,
			// until a node whose a is set, then returns its d.
			while (node != null && !node.a)
			{
				node = (reader.ReadBits(1) > 0) ? node.b : node.i;
			}
			return node.d;
		}

		private static int ReadLength(Inflater.BitReader reader, int symbol)
		{
			int baseLength;
			int extraBits;
			k.ah(symbol, out baseLength, out extraBits);
			if (extraBits > 0)
			{
				return baseLength + reader.ReadBits(extraBits);
			}
			return baseLength;
		}

		private static int ReadDistance(Inflater.BitReader reader, HuffmanNode tree)
		{
			int symbol = InflateStream.DecodeSymbol(reader, tree);
			int baseDistance = k.en[symbol];
			int extraBits = k.h[symbol];
			if (extraBits > 0)
			{
				return baseDistance + reader.ReadBits(extraBits);
			}
			return baseDistance;
		}

		private void ReadDynamicCodes(Inflater.BitReader reader, out HuffmanCode[] literalCodes, out HuffmanCode[] distanceCodes)
		{
			// Header counts are stored with offsets: 257 plus 5 bits, 1 plus 5 bits, and 4 plus 4
			// bits.
			int literalCount = reader.ReadBits(5) + 257;
			int distanceCount = reader.ReadBits(5) + 1;
			int codeLengthCount = reader.ReadBits(4) + 4;
			int[] order = k.m;
			int[] codeLengths = new int[19];
			for (int i = 0; i < codeLengthCount; i++)
			{
				// Code-length codes arrive in the order given by k.m. Unsent slots of the 19 stay
				// zero.
				codeLengths[order[i]] = reader.ReadBits(3);
			}
			HuffmanNode codeLengthTree = k.af(k.ac(codeLengths));
			// Literal and distance lengths are read as one run and then split, so a repeat code
			// may span the boundary.
			int[] lengths = InflateStream.ReadCodeLengths(reader, codeLengthTree, literalCount + distanceCount);
			literalCodes = new HuffmanCode[literalCount];
			for (int i = 0; i < literalCount; i++)
			{
				literalCodes[i].d = lengths[i];
			}
			k.ad(literalCodes);
			distanceCodes = new HuffmanCode[distanceCount];
			for (int i = 0; i < distanceCount; i++)
			{
				distanceCodes[i].d = lengths[i + literalCount];
			}
			k.ad(distanceCodes);
		}

		private static int[] ReadCodeLengths(Inflater.BitReader reader, HuffmanNode tree, int count)
		{
			int[] lengths = new int[count];
			int index = 0;
			while (index < count)
			{
				int symbol = InflateStream.DecodeSymbol(reader, tree);
				// Symbols below 16 are literal lengths. 16 repeats the previous length 3 to 6
				// times, and 17 and 18 skip 3 to 10 and 11 to 138 entries, which remain zero. For
				// example, 18 followed by 7 bits equal to 5 skips 16 entries. Each branch advances
				// by one less because index++ follows.
				if (symbol < 16)
				{
					lengths[index] = symbol;
				}
				else if (symbol == 16)
				{
					int repeat = reader.ReadBits(2) + 3;
					for (int i = 0; i < repeat; i++)
					{
						lengths[index + i] = lengths[index - 1];
					}
					index += repeat - 1;
				}
				else if (symbol == 17)
				{
					int zeros = reader.ReadBits(3) + 3;
					index += zeros - 1;
				}
				else if (symbol == 18)
				{
					int zeros = reader.ReadBits(7) + 11;
					index += zeros - 1;
				}
				index++;
			}
			return lengths;
		}

		private Inflater.BitReader input;

		private HuffmanTable table;

		private bool lastBlock;

		private int storedRemaining;

		private long blockStart;

		private long blockEnd;

		private bool finished;

		private int copyLength;

		private bool blockDone;

		private Inflater.OutputWindow window = new Inflater.OutputWindow(32769);

		private int blockType = -1;

		private int copyDistance = -1;
	}

	private sealed class BitReader
	{
		internal BitReader(Stream stream)
		{
			this.stream = stream;
		}

		/// <summary>
		/// Bits are taken least-significant first from a buffer refilled a byte at a time. position
		/// counts bits. For example, with bitCount 3 and bitOffset 1, ReadBits(5) needs 3 more
		/// bits, so it loads one byte (bitCount 11), returns bits 1 to 5, and leaves bitOffset at
		/// 6.
		/// </summary>
		internal int ReadBits(int count)
		{
			this.position += count;
			int needed = count - (this.bitCount - this.bitOffset);
			while (needed > 0)
			{
				// At end of stream ReadByte returns -1, and the checked cast then throws
				// OverflowException.
				this.buffer |= checked((uint)this.stream.ReadByte()) << this.bitCount;
				this.bitCount += 8;
				needed -= 8;
			}
			int result = (int)(this.buffer >> this.bitOffset) & ((1 << count) - 1);
			this.bitOffset += count;
			if (this.bitCount == this.bitOffset)
			{
				this.bitCount = (this.bitOffset = 0);
				this.buffer = 0U;
				return result;
			}
			// Drops fully consumed bytes so the 32-bit buffer does not overflow on the next
			// refill.
			if (this.bitOffset >= 8)
			{
				this.buffer >>= this.bitOffset;
				this.bitCount -= this.bitOffset;
				this.bitOffset = 0;
			}
			return result;
		}

		internal void AlignToByte()
		{
			if (this.bitCount != this.bitOffset)
			{
				// Skipped padding bits still count toward position.
				this.position += this.bitCount - this.bitOffset;
			}
			this.bitCount = (this.bitOffset = 0);
			this.buffer = 0U;
		}

		internal void ReadBytes(byte[] buffer, int offset, int count)
		{
			int read = this.stream.Read(buffer, offset, count);
			// Converts the byte count to bits so position stays in the same unit as ReadBits.
			this.position += read << 3;
		}

		private uint buffer;

		private int bitOffset;

		private int bitCount;

		private Stream stream;

		internal long position;
	}

	private sealed class OutputWindow
	{
		internal OutputWindow(int size)
		{
			this.size = size;
			this.data = new byte[size];
		}

		internal void WriteByte(byte value)
		{
			this.data[this.head++] = value;
			if (this.head >= this.size)
			{
				this.head = 0;
			}
			this.totalWritten++;
		}

		internal void Write(byte[] source, int offset, int count)
		{
			this.totalWritten += count;
			// Only the last size bytes can ever be referenced, so a longer write keeps just those.
			if (count >= this.size)
			{
				Array.Copy(source, offset + count - this.size, this.data, 0, this.size);
				this.head = 0;
				return;
			}
			if (this.head + count > this.size)
			{
				int firstPart = this.size - this.head;
				int secondPart = this.head + count - this.size;
				Array.Copy(source, offset, this.data, this.head, firstPart);
				Array.Copy(source, offset + firstPart, this.data, 0, secondPart);
				this.head = secondPart;
				return;
			}
			Array.Copy(source, offset, this.data, this.head, count);
			this.head += count;
			if (this.head == this.size)
			{
				this.head = 0;
			}
		}

		/// <summary>
		/// Returns length bytes starting distance bytes before head, wrapping across the ring's
		/// end. For example, with size 32769, head 2, distance 5 and length 4, it copies
		/// data[32766..32768] and then data[0].
		/// </summary>
		internal byte[] GetLastBytes(int distance, int length)
		{
			byte[] result = new byte[length];
			if (this.head >= distance)
			{
				Array.Copy(this.data, this.head - distance, result, 0, length);
				return result;
			}
			int tail = distance - this.head;
			if (tail >= length)
			{
				Array.Copy(this.data, this.size - tail, result, 0, length);
				return result;
			}
			Array.Copy(this.data, this.size - tail, result, 0, tail);
			Array.Copy(this.data, 0, result, tail, length - tail);
			return result;
		}

		private byte[] data;

		private int head;

		internal int size;

		internal long totalWritten;
	}
}
