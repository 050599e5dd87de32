/*
 * Collects bytes written through a BinaryWriter into a memory stream; GetAllBytes rewinds the
 * stream and copies out everything written so far.
 */
using UnityEngine;
using System.IO;

public class ByteArray
{
	private MemoryStream stream;
	private BinaryWriter writer;
	
	public ByteArray ()
	{
		stream = new MemoryStream();
		writer = new BinaryWriter(stream);
	}
		
	public void writeByte(byte value)
	{
		writer.Write(value);
	}
		
	public byte[] GetAllBytes()
	{
        var values = new byte[stream.Length];
        stream.Position = 0;
		stream.Read(values, 0, values.Length);
		return values;
	}
	
}
