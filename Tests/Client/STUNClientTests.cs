/*
 * Checks the STUN client two ways. Against a socket that never replies, the progress events must
 * end in an Unknown type. Through Classify, with a scripted request function, each row lists the
 * requests the RFC 3489 decision tree should send and the answers they get.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Orbiter.Multiplayer.Client;
using Xunit;

namespace Tests.Client
{
	public class STUNClientTests
	{
		[Fact]
		public void AnalysisWhereNothingAnswersEndsInUnknown ()
		{
			// Bound to a free loopback port and never read, so every request goes unanswered.
			using (UdpClient silent = new UdpClient (new IPEndPoint (IPAddress.Loopback, 0))) {
				STUNClient client = new STUNClient { EndPoint = (IPEndPoint) silent.Client.LocalEndPoint };
				List<STUNResponse> responses = new List<STUNResponse> ();
				ManualResetEvent done = new ManualResetEvent (false);
				client.Progress += (sender, e) => {
					responses.Add (e);
					// A progress event without a message is the final one.
					if (e.ProgressMessage == null)
						done.Set ();
				};
				client.Request ();
				// One request is sent nine times over 9.5 s before it counts as unanswered.
				Assert.True (done.WaitOne (30000));
				// The first event reports the silent endpoint; the second carries the resulting
				// type.
				Assert.Equal ("STUN test I with " + client.EndPoint + ": no answer", responses [0].ProgressMessage);
				Assert.Equal (STUNNetworkType.Unknown, responses [1].NetworkType);
			}
		}

		// Each step: S (server) or A (alternate), the change flags, and the answer: L (this machine's
		// address), N or M (two mapped by a NAT), - (none).
		[Theory]
		[InlineData ("S0-", STUNNetworkType.Unknown)]
		[InlineData ("S0L S6L", STUNNetworkType.OpenInternet)]
		[InlineData ("S0L S6-", STUNNetworkType.OpenInternetFirewall)]
		[InlineData ("S0N S6N", STUNNetworkType.FullCone)]
		[InlineData ("S0N S6- A0-", STUNNetworkType.Undetermined)]
		[InlineData ("S0N S6- A0M", STUNNetworkType.Symmetric)]
		[InlineData ("S0N S6- A0N S2N", STUNNetworkType.RestrictedCone)]
		[InlineData ("S0N S6- A0N S2-", STUNNetworkType.PortRestricted)]
		public void ClassifyChoosesTheTypeFromTheAnswersOfRfc3489 (string steps, STUNNetworkType type)
		{
			IPEndPoint server = new IPEndPoint (IPAddress.Parse ("192.0.2.1"), 3478), alternate = new IPEndPoint (IPAddress.Parse ("192.0.2.2"), 3479);
			Dictionary<char, IPEndPoint> answers = new Dictionary<char, IPEndPoint> {
				{ 'L', new IPEndPoint (IPAddress.Parse ("203.0.113.5"), 4000) },
				{ 'N', new IPEndPoint (IPAddress.Parse ("198.51.100.7"), 5000) },
				{ 'M', new IPEndPoint (IPAddress.Parse ("198.51.100.7"), 5001) },
				{ '-', null } };
			// Each request consumes one step; a request beyond the script makes Dequeue throw.
			Queue<string> script = new Queue<string> (steps.Split (' '));
			// Only L counts as this machine's address. to is compared by reference, so Classify
			// must pass the very server and alternate objects; any other destination yields '?'
			// and fails the check.
			STUNNetworkType result = STUNClient.Classify (server, alternate, answers ['L'].Equals, (to, change) => {
				string step = script.Dequeue ();
				Assert.Equal (step.Substring (0, 2), (to == server ? "S" : to == alternate ? "A" : "?") + change);
				// Returning null stands for no answer.
				return answers [step [2]];
			});
			// For example, in "S0N S6- A0M" the mapping differs from L, so a NAT is present. The
			// change-IP-and-port request (flags 6) gets nothing, and the alternate server maps a
			// different port, so the result is Symmetric.
			Assert.Equal (type, result);
			// An empty queue shows that no scripted request was skipped.
			Assert.Empty (script);
		}
	}
}
