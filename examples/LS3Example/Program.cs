/*
 * Runs a loopback echo over TCP. The client sends each command-line argument to the server as a
 * chat message. The server prints it and sends it back, and the client prints the reply. It ends
 * by showing the client's connection status before and after the server side closes.
 */
using System;
using System.Collections;
using System.Net;
using System.Net.Sockets;
using LS3ServerLib;

namespace LS3Example
{
	public static class Program
	{
		public static void Main(string[] args)
		{
			// Port 0 lets the system pick a free port, which is read back from LocalEndpoint when
			// connecting.
			TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
			listener.Start();
			TcpClient client = new TcpClient();
			client.Connect(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port);
			TcpClient server = listener.AcceptTcpClient();
			NetworkStream clientStream = client.GetStream();
			NetworkStream serverStream = server.GetStream();

			foreach (string text in args)
			{
				clientStream.SendMessage(new Message(MessageType.ChatMessage, text));

				Message received = serverStream.ReadRawMessage();
				Console.WriteLine("server got {0}: {1}", received.Type, received.DataAsString);
				serverStream.SendMessage(received);

				// The callback only receives the reply once the enumerator has run to its end, so
				// the empty loop drains it.
				IEnumerator reader = clientStream.ReadRawMessageEnumerator(answer => Console.WriteLine("client got {0}: {1}", answer.Type, answer.DataAsString));
				while (reader.MoveNext())
				{
				}
			}

			Console.WriteLine("connected: {0}, state: {1}", client.IsConnected(), client.GetState());
			server.Close();
			Console.WriteLine("after the server closed: connected: {0}, state: {1}", client.IsConnected(), client.GetState());
			client.Close();
			listener.Stop();
		}
	}
}
