/*
 * Represents one protocol message as a type byte plus an optional payload. It can be built from a
 * type and bytes, a type alone, a type and UTF-8 text, or a raw buffer whose first byte is the
 * type. RawData rebuilds that same layout, so a raw buffer round-trips.
 */
using System;
using System.Linq;
using System.Text;

namespace LS3ServerLib
{
	public class Message
	{
		public MessageType Type { get; private set; }
		public byte[] Data { get; private set; }
		/// <summary>
		/// Example: type 3 with data {7,8} gives {3,7,8}; with no data it gives a single byte {3}.
		/// </summary>
		public byte[] RawData { get { byte[] bytes = null; if (Data != null) { bytes = new byte[Data.Length + 1]; Data.CopyTo(bytes, 1); } else { bytes = new byte[1]; } bytes[0] = (byte)Type; return bytes; } }
		public string DataAsString { get { return (Data != null) ? Encoding.UTF8.GetString(Data) : ""; } }
		public bool HasData { get; private set; } = true;

		public Message(MessageType type, byte[] data)
		{
			Init(type, data);
		}

		public Message(MessageType type)
		{
			Init(type, null);
		}

		public Message(byte[] rawData)
		{
			// An empty buffer throws here; a one-byte buffer leaves Data null.
			MessageType type = (MessageType)rawData[0];

			byte[] data = null;

			if (rawData.Length > 1)
				data = rawData.Skip(1).ToArray();

			Init(type, data);
		}

		public Message(MessageType type, string text)
		{
			byte[] data = new byte[Encoding.UTF8.GetByteCount(text)];
			Encoding.UTF8.GetBytes(text, 0, text.Length, data, 0);

			Init(type, data);
		}

		private void Init(MessageType type, byte[] data)
		{
			Type = type;
			Data = data;

			// Only null clears HasData; an empty array, such as from empty text, still counts as
			// data.
			if (Data == null)
				this.HasData = false;
		}
	}
}
