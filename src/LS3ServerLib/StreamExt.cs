/*
 * Frames messages on a stream as a 4-byte length prefix, in machine byte order, followed by the
 * message's raw bytes. SendMessage writes one frame. ReadRawMessage blocks until it has read one
 * frame. ReadRawMessageEnumerator reads the same frame but yields after every read, so a caller
 * can advance it piecewise, and it delivers the Message through a callback. Both readers produce
 * nothing on an unreadable stream, a short header, a non-positive length, or a truncated body.
 */
using System.Collections;
using System.IO;
using System;

namespace LS3ServerLib
{
	public static class StreamExt
	{
		/// <summary>
		/// Caps buffer sizes: a 200,000-byte body is read in chunks of at most 81,920 bytes.
		/// </summary>
		private const int ReadChunkSize = 81920;
		public static IEnumerator ReadRawMessageEnumerator(this Stream stream, Action<Message> OnMessage)
		{
			if (stream == null || !stream.CanRead) yield break;
			int bytesRead = 0;
			int headerRead = 0;
			byte[] buffer = new byte[4];
			// Loops because Read may return fewer than the four header bytes requested.
			while (headerRead < 4 && (bytesRead = stream.Read(buffer, headerRead, 4 - headerRead)) > 0) { headerRead += bytesRead; yield return null; }
			if (headerRead < 4) yield break;
			int bytesRemaining = BitConverter.ToInt32(buffer, 0);
			if (bytesRemaining < 1) yield break;

			MemoryStream data = new MemoryStream(Math.Min(bytesRemaining, ReadChunkSize));
			byte[] chunk = new byte[Math.Min(bytesRemaining, ReadChunkSize)];

			while (bytesRemaining > 0 && (bytesRead = stream.Read(chunk, 0, Math.Min(chunk.Length, bytesRemaining))) != 0) { data.Write(chunk, 0, bytesRead); bytesRemaining -= bytesRead; yield return null; }
			// The stream ended before the declared length arrived, so the callback is not invoked.
			if (bytesRemaining != 0) yield break;
			OnMessage(new Message(data.ToArray()));
		}

		public static Message ReadRawMessage(this Stream stream)
		{
			if (stream == null || !stream.CanRead) return null;

			int bytesRead = 0;
			int headerRead = 0;
			byte[] buffer = new byte[4];

			while (headerRead < 4 && (bytesRead = stream.Read(buffer, headerRead, 4 - headerRead)) > 0)
			{
				headerRead += bytesRead;
			}

			if (headerRead < 4) return null;

			int bytesRemaining = BitConverter.ToInt32(buffer, 0);
			if (bytesRemaining < 1) return null;

			MemoryStream data = new MemoryStream(Math.Min(bytesRemaining, ReadChunkSize));
			byte[] chunk = new byte[Math.Min(bytesRemaining, ReadChunkSize)];

			while (bytesRemaining > 0 && (bytesRead = stream.Read(chunk, 0, Math.Min(chunk.Length, bytesRemaining))) != 0)
			{
				data.Write(chunk, 0, bytesRead);
				bytesRemaining -= bytesRead;
			}

			if (bytesRemaining != 0) return null;

			return new Message(data.ToArray());
		}

		public static void SendMessage(this Stream stream, Message msg)
		{
			if (stream != null && stream.CanWrite)
			{
				byte[] buffer = msg.RawData;
				// The prefix includes the type byte: a 2-byte payload is sent with length 3.
				stream.Write(BitConverter.GetBytes(buffer.Length), 0, 4);
				stream.Write(buffer, 0, buffer.Length);
			}
		}
	}
}
