// Stand-in for the shared dictionary library: the typed values that client and server send
// each other over TCP.
using System;
using System.IO;

namespace MeldaRel.Networking
{
	internal static class Wire
	{
		// Server to client: a value added, changed or removed, and the end of the first dump.
		internal const byte ADD = (byte)'A';
		internal const byte CHANGE = (byte)'C';
		internal const byte REMOVE = (byte)'R';
		internal const byte DUMPED = (byte)'D';
		// Client to server: a value written.
		internal const byte SET = (byte)'S';

		internal static void WriteValue(BinaryWriter writer, object value)
		{
			if (value is bool) { writer.Write((byte)'b'); writer.Write((bool)value); }
			else if (value is int) { writer.Write((byte)'i'); writer.Write((int)value); }
			else if (value is float) { writer.Write((byte)'f'); writer.Write((float)value); }
			else if (value is double) { writer.Write((byte)'d'); writer.Write((double)value); }
			else if (value == null) writer.Write((byte)'n');
			else { writer.Write((byte)'s'); writer.Write(value.ToString()); }
		}

		internal static object ReadValue(BinaryReader reader)
		{
			switch ((char)reader.ReadByte())
			{
				case 'b': return reader.ReadBoolean();
				case 'i': return reader.ReadInt32();
				case 'f': return reader.ReadSingle();
				case 'd': return reader.ReadDouble();
				case 's': return reader.ReadString();
				case 'n': return null;
				default: throw new IOException("Unknown value type");
			}
		}
	}
}
