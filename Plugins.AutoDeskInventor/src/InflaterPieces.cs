// The Huffman pieces of the obfuscator's Inflater (it unpacks the hidden resources: see README). They are not in the
// repository and are declared only so that Inflater compiles: they hold no tables and do not work.
using System;

internal struct HuffmanCode
{
    public int d;
}

internal sealed class HuffmanNode
{
    public bool a;
    public HuffmanNode b;
    public HuffmanNode i;
    public int d;
}

internal sealed class HuffmanTable
{
    public HuffmanNode a;
    public HuffmanNode d;
}

internal static class k
{
    public static readonly HuffmanTable l = null;
    public static readonly int[] en = null;
    public static readonly int[] h = null;
    public static readonly int[] m = null;

    public static HuffmanTable ae(HuffmanCode[] literalCodes, HuffmanCode[] distanceCodes)
    {
        throw new NotSupportedException("The Huffman tables of the hidden resources are not in the repository.");
    }

    public static void ah(int symbol, out int baseLength, out int extraBits)
    {
        throw new NotSupportedException("The Huffman tables of the hidden resources are not in the repository.");
    }

    public static HuffmanNode af(HuffmanCode[] codes)
    {
        throw new NotSupportedException("The Huffman tables of the hidden resources are not in the repository.");
    }

    public static HuffmanCode[] ac(int[] codeLengths)
    {
        throw new NotSupportedException("The Huffman tables of the hidden resources are not in the repository.");
    }

    public static void ad(HuffmanCode[] codes)
    {
        throw new NotSupportedException("The Huffman tables of the hidden resources are not in the repository.");
    }
}
