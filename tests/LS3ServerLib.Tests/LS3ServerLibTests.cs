/*
 * Tests LS3ServerLib with xUnit. It covers building and parsing a message's raw bytes, framing
 * messages on a stream behind a four-byte length prefix, reading frames back whole or step by
 * step, and TCP connection status over loopback. The stream tests build frames in memory, so
 * truncated and zero-length cases can be written directly.
 */
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using LS3ServerLib;
using Xunit;

namespace LS3ServerLib.Tests
{
	public class LS3ServerLibTests
	{
		/// <summary>
		/// Writes the length prefix in BitConverter byte order, then the given bytes, which may be
		/// fewer than the prefix claims; rewinding lets reads start at the prefix.
		/// </summary>
		private static MemoryStream Frame(int length, params byte[] bytes)
		{
			MemoryStream stream = new MemoryStream();
			stream.Write(BitConverter.GetBytes(length), 0, 4);
			stream.Write(bytes, 0, bytes.Length);
			stream.Position = 0;
			return stream;
		}

		[Fact]
		public void MessageBuildsRawDataAndParsesItBack()
		{
			Assert.Equal(new byte[] { (byte)MessageType.BanPlayer, 1, 2 }, new Message(MessageType.BanPlayer, new byte[] { 1, 2 }).RawData);

			Message text = new Message(new Message(MessageType.PlayerChatMessage, "wörld").RawData);
			Assert.Equal(MessageType.PlayerChatMessage, text.Type);
			Assert.Equal("wörld", text.DataAsString);
			Assert.True(text.HasData);

			Message empty = new Message(new Message(MessageType.ServerShutdown).RawData);
			Assert.Equal(MessageType.ServerShutdown, empty.Type);
			Assert.False(empty.HasData);
			Assert.Equal("", empty.DataAsString);
		}

		[Fact]
		public void SendMessageFramesAndReadRawMessageReadsBackOrNull()
		{
			MemoryStream stream = new MemoryStream();
			stream.SendMessage(new Message(MessageType.ChatMessage, "hi"));
			// The prefix 3 counts the type byte plus the two payload bytes, stored low byte first.
			Assert.Equal(new byte[] { 3, 0, 0, 0, (byte)MessageType.ChatMessage, (byte)'h', (byte)'i' }, stream.ToArray());

			stream.Position = 0;
			Message read = stream.ReadRawMessage();
			Assert.Equal(MessageType.ChatMessage, read.Type);
			Assert.Equal("hi", read.DataAsString);

			// Null comes back at end of stream, when a frame holds fewer bytes than its prefix
			// claims, and for a zero-length frame.
			Assert.Null(stream.ReadRawMessage());
			Assert.Null(Frame(5, (byte)MessageType.ChatMessage, 1).ReadRawMessage());
			Assert.Null(Frame(0).ReadRawMessage());
		}

		[Fact]
		public void ReadRawMessageEnumeratorStepsThenHandsOnTheWholeMessage()
		{
			Message received = null;
			IEnumerator reader = Frame(3, (byte)MessageType.LastMessages, 1, 2).ReadRawMessageEnumerator(message => received = message);
			int steps = 0;
			// The reader yields twice before the message is complete, and only after that does the
			// callback receive it.
			while (reader.MoveNext())
			{
				Assert.Null(received);
				steps++;
			}
			Assert.Equal(2, steps);
			Assert.Equal(MessageType.LastMessages, received.Type);
			Assert.Equal(new byte[] { 1, 2 }, received.Data);

			received = null;
			// A frame missing its payload ends the enumerator without the callback ever being
			// called.
			reader = Frame(3, (byte)MessageType.LastMessages).ReadRawMessageEnumerator(message => received = message);
			while (reader.MoveNext())
			{
			}
			Assert.Null(received);
		}

		[Fact]
		public void TcpClientIsConnectedUntilTheOtherEndCloses()
		{
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			using (TcpClient client = new TcpClient())
			{
				Assert.False(client.IsConnected());
				client.Connect(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port);
				TcpClient server = listener.AcceptTcpClient();
				Assert.True(client.IsConnected());
				Assert.Equal(TcpState.Established, client.GetState());
				using (TcpClient second = new TcpClient())
				{
					second.Connect(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port);
					// Accepting and closing a second connection must leave the first server-side
					// connection established.
					listener.AcceptTcpClient().Close();
					Assert.Equal(TcpState.Established, server.GetState());
				}

				server.Close();
				// Once the far end has closed, IsConnected reports false.
				Assert.False(client.IsConnected());
			}
			listener.Stop();
		}
	}
}
