/*
 * Starts one server per test class, with a small map built by hand, and checks its web pages and
 * the info strings its bodies generate. WebFixture picks a free loopback port, writes the
 * configuration and starts the server. It then adds bodies, users, a host and a vessel straight
 * into the map. WebTests receives that shared fixture, fetches pages over HTTP and looks for HTML
 * fragments or the 404 page, so no test may change the map. Dispose stops the server and deletes
 * the configuration file.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using Orbiter.Interfaces;
using Orbiter.Multiplayer;
using Xunit;

namespace Tests.Server
{
	/// <summary>
	/// A started server with its web pages on a free port, and a map holding a star (id 0) with a
	/// planet (id 1), a user with a host and a vessel (id 2), and a user without a host.
	/// </summary>
	public class WebFixture : IDisposable
	{
		readonly string file = Path.GetTempFileName ();
		public readonly Orbiter.Multiplayer.Server Server;
		public readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds (60) };

		public WebFixture ()
		{
			// Binding port 0 and stopping the listener again yields a port that was free a moment
			// before.
			TcpListener free = new TcpListener (IPAddress.Loopback, 0);
			free.Start ();
			int port = ((IPEndPoint) free.LocalEndpoint).Port;
			free.Stop ();
			// Count 4 shows as UDP 2500-2503 on the front page. The escaped welcome line is served
			// as raw HTML on /topic.
			File.WriteAllText (file, "<OMPServerConfiguration xmlns=\"http://Orbiter.Multiplayer.Server\" Name=\"Test\">"
				+ "<Network IP=\"127.0.0.1\" Count=\"4\" Web=\"" + port + "\" /><HTML BodyStyle=\"b\" TableStyle=\"t\" />"
				+ "<Messages><Welcome><Line>Hello &lt;b&gt;pilots&lt;/b&gt;</Line></Welcome></Messages></OMPServerConfiguration>");
			Server = new Orbiter.Multiplayer.Server (new[] { file });
			Server.Start ();
			Client.BaseAddress = new Uri ("http://127.0.0.1:" + port);

			// Constructing a body with the server registers it under its id, which GlobalsById and
			// the /objects pages rely on. Earth names Sun as its parent.
			CelestialBody star = new CelestialBody (Server, CelestialBodyType.Star, 0, null) { Name = "Sun", Mass = 2000 };
			new CelestialBody (Server, CelestialBodyType.Planet, 1, star) { Name = "Earth", Mass = 6 };

			User jane = new User ("Jane Doe") { Nick = "jd", SendToPort = 2600, ReceiverPort = 2500 };
			jane.Host = new Host { Address = IPAddress.Loopback, Port = 4000, IP = IPAddress.Loopback, Version = new Orbiter.Multiplayer.Version (), User = jane, Nick = "jd" };
			// Time and LocalTime differ by half a day, which the user page shows as 12:00:00 off.
			// Idle's far-off LocalTime shows as out of sync.
			jane.Time.Now = 60000;
			jane.LocalTime.Now = 60000.5;
			// A NAT user with no host is listed as transmitting to pending STUN and receiving on
			// 0.
			User idle = new User ("Idle") { NAT = true };
			idle.LocalTime.Now = 1e9;
			// The two users give the front page's Users count of 2. The two bodies plus the vessel
			// give Objects a count of 3.
			Server.Map.UsersByName.Add (jane.Name, jane);
			Server.Map.UsersByName.Add (idle.Name, idle);
			Server.Map.Hosts.Add (jane.Host);

			// The vessel takes id 2. Its angle brackets must come out escaped as GL&lt;1&gt;.
			Vessel vessel = new Vessel (Server, jane, "Glider") { Name = "GL<1>" };
			vessel.State.SpaceReference = 1;
			// Position (3, 4, 0) has length 5, and an attitude of π/2 shows as 90 degrees.
			vessel.State.Position = new Vector3 (3, 4, 0);
			vessel.State.RotationalAttitude = new Vector3 (Math.PI / 2, 0, 0);
		}

		public void Dispose ()
		{
			Server.Stop ();
			File.Delete (file);
		}
	}

	public class WebTests : IClassFixture<WebFixture>
	{
		readonly WebFixture fixture;

		public WebTests (WebFixture fixture)
		{
			this.fixture = fixture;
		}

		/// <summary>
		/// Blocks on each async call, asserts the status code and returns the body before the
		/// response is disposed.
		/// </summary>
		string Get (string path, HttpStatusCode status)
		{
			using (HttpResponseMessage response = fixture.Client.GetAsync (path).Result) {
				Assert.Equal (status, response.StatusCode);
				return response.Content.ReadAsStringAsync ().Result;
			}
		}

		[Theory]
		[InlineData ("/", "<title>Test</title>", "UDP 2500-2503", "Connections</a>:</td><td>2", "Users</a>:</td><td>2", "Objects</a>:</td><td>3")]
		[InlineData ("/topic", "<pre style=\"t\">Hello <b>pilots</b>\n</pre>")]
		[InlineData ("/connections", "UDP +<BR>TCP</td><td>Transmit to 2600<BR>Source 127.0.0.1</td><td>Receive on 2500<BR>Target 127.0.0.1</td><td><a href=\"/users/Jane%20Doe\">Jane Doe</a><BR>jd",
			"UDP</td><td>Transmit to pending STUN</td><td>Receive on 0</td><td><a href=\"/users/Idle\">Idle</a>")]
		[InlineData ("/users", "<a href=\"/users/Jane%20Doe\">Jane Doe</a></td><td>jd</td><td>1</td><td>busy", "Idle</a></td><td></td><td>non</td><td>idle")]
		[InlineData ("/users/Jane%20Doe", "busy</td><td>127.0.0.1:4000", "Transmit to 127.0.0.1:2600", "2023-02-25 00:00:00.0000000</td><td>12:00:00 off",
			"<a href=\"/objects/2\">2</a></td><td>GL&lt;1&gt;</td><td>Glider")]
		[InlineData ("/users/Idle", "idle</td></tr>", "Transmit to pending STUN", "out of sync", "Version:</td><td>unknown")]
		[InlineData ("/objects", "Star</td><td>Sun</td><td>Mass 2000kg", "Planet</td><td>Earth</td><td>Mass 6kg", "Vessel</td><td>GL&lt;1&gt;</td><td>Class Glider")]
		[InlineData ("/objects/0", "Object:</td><td>Sun</td></tr><tr><td align=\"right\">Type:</td><td>Star</td></tr><tr><td align=\"right\">Mass [kg]:</td><td>2000</td></tr></tbody>")]
		[InlineData ("/objects/1", "Mass [kg]:</td><td>6</td></tr><tr><td align=\"right\">Parent:</td><td><a href=\"/objects/0\">0</a>")]
		[InlineData ("/objects/2", "Type:</td><td>Glider</td></tr><tr><td align=\"right\">User:</td><td><a href=\"/users/Jane%20Doe\">Jane Doe</a>",
			"Reference:</td><td><a href=\"/objects/1\">1</a>", "Position [m]:</td><td>3</td><td>4</td><td>0</td><td>5", "Euler attitude [°]:</td><td>90</td>")]
		public void PagesShowTheMap (string path, params string[] parts)
		{
			string page = Get (path, HttpStatusCode.OK);
			foreach (string part in parts)
				Assert.Contains (part, page);
		}

		/// <summary>
		/// Covers an unknown top-level path, an unknown user, a non-numeric id, 70000 beyond the
		/// ushort ids, an unused id and an extra path segment.
		/// </summary>
		[Theory]
		[InlineData ("/nothing")]
		[InlineData ("/users/Nobody")]
		[InlineData ("/objects/abc")]
		[InlineData ("/objects/70000")]
		[InlineData ("/objects/9")]
		[InlineData ("/objects/1/2")]
		public void UnknownPathsGive404 (string path)
		{
			string page = Get (path, HttpStatusCode.NotFound);
			Assert.Contains ("<title>404 Not Found</title>", page);
			Assert.Contains ("The requested URL " + path + " was not found on this server.", page);
		}

		[Theory]
		[InlineData (0, "\"SSun\"2000")]
		[InlineData (1, "\"PEarth\"6\"Sun")]
		public void GenerateInfoGivesTypeNameMassAndParent (ushort id, string info)
		{
			// The string holds a quote, a type letter and the name, then another quote and the
			// mass. For a child body it adds a quote and its parent's name.
			Assert.Equal (new[] { info }, fixture.Server.Map.GlobalsById[id].GenerateInfo ());
		}
	}
}
