using System;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;

namespace Orbiter.Multiplayer.Client {
	/// <summary>
	/// Finds the kind of NAT between this machine and the internet with the classic tests of
	/// RFC 3489 against a STUN server (EndPoint) and an alternate one (AlternateEndPoint). Request
	/// runs them on a thread of its own; Progress tells each test's answer and then the network type.
	/// </summary>
	public class STUNClient {
		private const int ChangeIP = 4;
		private const int ChangePort = 2;
		// The gaps after each of the nine sends of one request; no answer by the end of the last
		// one fails the request.
		private static readonly int[] Waits = { 100, 200, 400, 800, 1600, 1600, 1600, 1600, 1600 };
		private readonly Random random = new Random();

		public IPEndPoint EndPoint { get; set; }
		public IPEndPoint AlternateEndPoint { get; set; }

		public event EventHandler<STUNResponse> Progress;

		public void Request ( ) {
			Thread thread = new Thread(Analyse);
			thread.IsBackground = true;
			thread.Start();
		}

		/// <summary>
		/// The choice of RFC 3489, 10.1. test(server, change) sends one binding request with the
		/// change flags given and returns the mapped address of the answer, or null without one.
		/// Test I after test II goes to the alternate server.
		/// </summary>
		public static STUNNetworkType Classify ( IPEndPoint server, IPEndPoint alternate, Predicate<IPEndPoint> isLocal, Func<IPEndPoint, int, IPEndPoint> test ) {
			IPEndPoint mapped = test(server, 0);
			if ( mapped == null )
				return STUNNetworkType.Unknown;
			bool open = isLocal(mapped);
			if ( test(server, ChangeIP | ChangePort) != null )
				return open ? STUNNetworkType.OpenInternet : STUNNetworkType.FullCone;
			if ( open )
				return STUNNetworkType.OpenInternetFirewall;
			IPEndPoint again = test(alternate, 0);
			if ( again == null )
				return STUNNetworkType.Undetermined;
			if ( !again.Equals(mapped) )
				return STUNNetworkType.Symmetric;
			return test(server, ChangePort) != null ? STUNNetworkType.RestrictedCone : STUNNetworkType.PortRestricted;
		}

		private void Analyse ( ) {
			using ( Socket socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp) ) {
				socket.Bind(new IPEndPoint(IPAddress.Any, 0));
				int port = ( (IPEndPoint) socket.LocalEndPoint ).Port;
				IPAddress[] addresses = NetworkInterface.GetAllNetworkInterfaces()
					.SelectMany(i => i.GetIPProperties().UnicastAddresses).Select(a => a.Address).ToArray();
				STUNNetworkType type = Classify(EndPoint, AlternateEndPoint,
					mapped => mapped.Port == port && addresses.Contains(mapped.Address),
					(server, change) => Test(socket, server, change));
				OnProgress(new STUNResponse { NetworkType = type });
			}
		}

		private IPEndPoint Test ( Socket socket, IPEndPoint server, int change ) {
			IPEndPoint mapped = server == null ? null : Bind(socket, server, change);
			string name = change == 0 ? "I" : change == ChangePort ? "III" : "II";
			OnProgress(new STUNResponse {
				ProgressMessage = String.Format("STUN test {0} with {1}: {2}", name, server,
					mapped == null ? "no answer" : "mapped to " + mapped)
			});
			return mapped;
		}

		/// <summary>
		/// Sends a binding request with a CHANGE-REQUEST attribute, again and again, until an
		/// answer with its transaction id comes; returns the answer's MAPPED-ADDRESS.
		/// </summary>
		private IPEndPoint Bind ( Socket socket, IPEndPoint server, int change ) {
			byte[] request = new byte[28];
			byte[] id = new byte[16];
			random.NextBytes(id);
			request[1] = 0x01;	// Binding Request
			request[3] = 8;	// message length: one attribute of 4 + 4 bytes
			id.CopyTo(request, 4);
			request[21] = 0x03;	// CHANGE-REQUEST
			request[23] = 4;
			request[27] = (byte) change;
			byte[] answer = new byte[576];
			try {
				foreach ( int wait in Waits ) {
					socket.SendTo(request, server);
					DateTime end = DateTime.UtcNow.AddMilliseconds(wait);
					while ( socket.Poll(Math.Max(0, (int) ( end - DateTime.UtcNow ).TotalMilliseconds) * 1000, SelectMode.SelectRead) ) {
						int length = socket.Receive(answer);
						if ( length >= 20 && answer[0] == 0x01 && answer[1] == 0x01 && answer.Skip(4).Take(16).SequenceEqual(id) )
							return MappedAddress(answer, length);
					}
				}
			} catch ( SocketException ) {
				// Nowhere to send to, or the answer refused: no answer either.
			}
			return null;
		}

		private static IPEndPoint MappedAddress ( byte[] answer, int length ) {
			for ( int i = 20; i + 4 <= length; i += 4 + ( answer[i + 2] << 8 | answer[i + 3] ) )
				// MAPPED-ADDRESS: reserved byte, family 1 (IPv4), port, address
				if ( answer[i] == 0 && answer[i + 1] == 0x01 && i + 12 <= length && answer[i + 5] == 0x01 )
					return new IPEndPoint(new IPAddress(new byte[] { answer[i + 8], answer[i + 9], answer[i + 10], answer[i + 11] }),
						answer[i + 6] << 8 | answer[i + 7]);
			return null;
		}

		private void OnProgress ( STUNResponse response ) {
			EventHandler<STUNResponse> handler = Progress;
			if ( handler != null )
				handler(this, response);
		}
	}
}
