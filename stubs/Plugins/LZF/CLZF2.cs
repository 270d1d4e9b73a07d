// Stand-in for the CLZF2 LZF codec, written for this project: a real LZF compressor and
// decompressor. An LZF stream is a row of chunks, each led by a control byte:
//   000LLLLL               a run of L+1 literal bytes follows (1..32);
//   LLLOOOOO [ext] OOOOOOOO  a back reference: copy N bytes from D bytes back in the output, where
//                          N = LLL + 2 (LLL = 7 adds the ext byte: N = 9 + ext, up to 264) and
//                          D = the 13-bit offset O + 1 (up to 8 KiB).
// The stream holds no length; decompressing grows its output as it goes.
using System;
using System.Collections.Generic;

public static class CLZF2
{
	private const int HashBits = 14;
	private const int MaxLiteral = 32;
	private const int MaxOffset = 1 << 13;
	private const int MinMatch = 3;
	private const int MaxMatch = 7 + 255 + 2;

	public static byte[] Compress(byte[] input)
	{
		List<byte> output = new List<byte>(input.Length + input.Length / MaxLiteral + 1);
		int[] lastSeen = new int[1 << HashBits];
		Array.Fill(lastSeen, -1);

		int pos = 0;
		int literalStart = 0;
		while (pos + MinMatch <= input.Length)
		{
			int hash = Hash(input, pos);
			int candidate = lastSeen[hash];
			lastSeen[hash] = pos;

			int length = 0;
			if (candidate >= 0 && pos - candidate <= MaxOffset)
			{
				int limit = Math.Min(MaxMatch, input.Length - pos);
				while (length < limit && input[candidate + length] == input[pos + length]) length++;
			}

			if (length < MinMatch)
			{
				pos++;
				continue;
			}

			WriteLiterals(output, input, literalStart, pos);
			int offset = pos - candidate - 1;
			int code = length - 2;
			if (code < 7)
			{
				output.Add((byte)((code << 5) | (offset >> 8)));
			}
			else
			{
				output.Add((byte)((7 << 5) | (offset >> 8)));
				output.Add((byte)(code - 7));
			}
			output.Add((byte)offset);
			pos += length;
			literalStart = pos;
		}
		WriteLiterals(output, input, literalStart, input.Length);
		return output.ToArray();
	}

	public static byte[] Decompress(byte[] input)
	{
		List<byte> output = new List<byte>(input.Length * 2);
		int pos = 0;
		while (pos < input.Length)
		{
			int control = input[pos++];
			if (control < MaxLiteral)
			{
				for (int i = 0; i <= control; i++) output.Add(input[pos++]);
				continue;
			}

			int length = control >> 5;
			if (length == 7) length += input[pos++];
			length += 2;
			int from = output.Count - (((control & 0x1f) << 8) | input[pos++]) - 1;
			// Byte by byte, since a reference may overlap the bytes it is writing (a run).
			for (int i = 0; i < length; i++) output.Add(output[from + i]);
		}
		return output.ToArray();
	}

	private static int Hash(byte[] data, int pos)
	{
		uint key = (uint)(data[pos] << 16 | data[pos + 1] << 8 | data[pos + 2]);
		return (int)((key * 2654435761u) >> (32 - HashBits));
	}

	/// <summary>
	/// Writes input[start..end) as literal runs of at most 32 bytes.
	/// </summary>
	private static void WriteLiterals(List<byte> output, byte[] input, int start, int end)
	{
		while (start < end)
		{
			int count = Math.Min(MaxLiteral, end - start);
			output.Add((byte)(count - 1));
			for (int i = 0; i < count; i++) output.Add(input[start + i]);
			start += count;
		}
	}
}
