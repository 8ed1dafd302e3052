/*
 * Checks a TcpClient's connection health. GetState finds the matching entry in the system's active
 * TCP connection table. IsConnected probes the socket directly.
 */
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace LS3ServerLib
{
	public static class TcpClientExt
	{
		public static TcpState GetState(this TcpClient tcpClient)
		{
			var connection = IPGlobalProperties.GetIPGlobalProperties()
			.GetActiveTcpConnections()
			.SingleOrDefault(x => x.LocalEndPoint.Equals(tcpClient.Client.LocalEndPoint) && x.RemoteEndPoint.Equals(tcpClient.Client.RemoteEndPoint));
			// Returns Unknown when no table entry matches both endpoints.
			return connection == null ? TcpState.Unknown : connection.State;

		}

		public static bool IsConnected(this TcpClient client)
		{
			try
			{
				if (client != null && client.Client != null && client.Client.Connected)
				{
					// When the socket is readable, a zero-byte peek means the peer closed; any
					// bytes mean data is waiting.
					if (client.Client.Poll(0, SelectMode.SelectRead))
					{
						byte[] buff = new byte[1];
						if (client.Client.Receive(buff, SocketFlags.Peek) == 0)
						{
							return false;
						}
						else
						{
							return true;
						}
					}
					return true;
				}
				else
				{
					return false;
				}
			}
			catch
			{
				// Any socket error is reported as disconnected.
				return false;
			}
		}
	}
}
