/*
 * Serves a read-only HTML status site for the running server over HTTP. Start opens an
 * HttpListener on the configured web port and runs ListenerThread in the background. Each request
 * path goes through GetContent to one page builder. The thread wraps the returned fragment in a
 * common HTML shell, or in a 404 page when it gets null. The page builders read the server's
 * shared maps while locking those map objects. The active flag is shared between the caller's
 * Start/Stop and the listener thread, and Reconfigure stops and restarts the listener after
 * configuration changes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

using log4net;

using Orbiter.Interfaces;

namespace Orbiter.Multiplayer
{
    public class Web
    {
        #region private variables
        private static readonly ILog log = LogManager.GetLogger( " WEB" );
        private Thread web;
        /// <summary>
        /// Source of the configuration (port, name, styles, messages) and of the maps that every
        /// page reads.
        /// </summary>
        private Server server;
        /// <summary>
        /// Start sets this before the thread exists, and Stop clears it. The listener thread checks
        /// it before each request and ends its loop once it is false.
        /// </summary>
        private bool active;
        private HttpListener listener;
        #endregion

        public Web( Server server )
        {
            this.server = server;
        }

        public void Start()
        {
            active = true;

            // A new listener is created on each Start, so a restart after Stop never reuses a
            // stopped instance.
            listener = new HttpListener();
            listener.Prefixes.Add( "http://*:" + server.Configuration.Network.Web + "/" );

            // If the listener cannot start, the error is logged and no thread is created; the rest
            // of the server keeps running without the pages.
            try
            {
                listener.Start();
                web = new Thread( ListenerThread );
                // A background thread does not keep the process alive at exit, and the lowest
                // priority keeps page building behind the server's other threads.
                web.IsBackground = true;
                web.Priority = ThreadPriority.Lowest;
                web.Start();
            }
            catch ( Exception e )
            {
                log.Error( "Unable to start web server: ", e );
            }
        }

        public void Stop()
        {
            // This is cleared first. When the stopped listener makes the blocked GetContext call
            // fail, the loop then sees false and exits instead of waiting again.
            active = false;

            try
            {
                listener.Stop();
                // Abort ends a thread that is still building a page, and Join waits for it to
                // finish, so a following Start does not overlap with it. Any failure in these
                // steps is logged rather than thrown.
                web.Abort();
                web.Join();
            }
            catch ( Exception e )
            {
                log.Error( "Unable to stop web server: ", e );
            }
        }

        public void Reconfigure()
        {
            // A running server is stopped first. It is started again only if the configuration
            // still names a web port, so removing that setting leaves it stopped.
            if ( active ) Stop();
            if ( server.Configuration.Network.WebSpecified ) Start();
        }

        #region internal methods
        /// <summary>
        /// Handles one request per loop pass, from start to finish, so requests are served one at a
        /// time.
        /// </summary>
        private void ListenerThread()
        {
            // A ThreadAbortException is raised again at the end of the inner catch. This outer
            // handler absorbs it so the thread ends quietly.
            try
            {
                while ( active )
                {
                    // Any other error is logged and the loop continues, so one failed request does
                    // not end the web server.
                    try
                    {
                        // Blocks until a request arrives or the listener is stopped.
                        HttpListenerContext context = listener.GetContext();
                        string content = GetContent( context.Request.RawUrl );
                        Stream stream = context.Response.OutputStream;
                        StringBuilder reply = new StringBuilder();

                        // The doctype and meta tags are identical for every page; only the title
                        // and body differ between the two branches below.
                        reply.Append( "<!DOCTYPE HTML PUBLIC \"-//IETF//DTD HTML 2.0//EN\">" );
                        reply.Append( "<meta http-equiv=\"Content-type\" content=\"text/html; charset=utf-8\">" );
                        reply.Append( "<meta name=\"description\" content=\"Orbiter Multiplayer Project Server Instance\">" );
                        reply.Append( "<meta name=\"keywords\" content=\"OMP,Orbiter,multiplayer,project,server,status\">" );
                        reply.Append( "<html><head><title>" );

                        // A non-null fragment becomes a page titled with the server name, sent
                        // with the listener's default status 200. A null fragment means the path
                        // matched nothing.
                        if ( content != null )
                        {
                            reply.Append( server.Configuration.Name );
                            reply.Append( "</title></head><body style=\"" );
                            reply.Append( server.Configuration.HTML.BodyStyle );
                            reply.Append( "\">" );
                            reply.Append( content );
                        }
                        else
                        {
                            reply.Append( "404 Not Found" );
                            reply.Append( "</title></head><body style=\"" );
                            reply.Append( server.Configuration.HTML.BodyStyle );
                            reply.Append( "\">" );
                            reply.Append( "<h1>Not Found</h1><p>The requested URL " );
                            // The requested URL is HTML-encoded before it is echoed back into the
                            // page.
                            reply.Append( WebUtility.HtmlEncode( context.Request.RawUrl ) );
                            reply.Append( " was not found on this server.</p><hr><address>" );
                            reply.Append( new Version() );
                            reply.Append( " \"" );
                            reply.Append( server.Configuration.Name );
                            reply.Append( "\" at " );
                            reply.Append( server.Configuration.Network.IP );
                            reply.Append( " Port " );
                            reply.Append( server.Configuration.Network.Web );
                            reply.Append( "</address>" );

                            // Only this branch sets the status code.
                            context.Response.StatusCode = 404;
                        }

                        reply.Append( "</body></html>" );

                        // The page is sent as UTF-8, matching the charset declared in the meta
                        // tag.
                        byte[] buffer = Encoding.UTF8.GetBytes( reply.ToString() );
                        try
                        {
                            stream.Write( buffer, 0, buffer.Length );
                        }
                        finally
                        {
                            // The stream and the response are closed in the finally, even if
                            // writing fails, so every connection is released.
                            stream.Close();
                            context.Response.Close();
                        }
                    }
                    catch ( Exception e )
                    {
                        if ( !( e is ThreadAbortException ) )
                        {
                            log.Error( "Error receiving on HTTP port.", e );
                        }
                    }
                }
            }
            catch ( ThreadAbortException ) { }
        }

        /// <summary>
        /// Returns the page fragment for a raw URL, or null for any path that should get a 404.
        /// Splitting on '/' and dropping empty entries turns "/", "//" and "" into zero tokens, and
        /// makes "/users/" the same as "/users". The query string is kept, so "/users?x=1" yields
        /// the token "users?x=1" and matches nothing.
        /// </summary>
        private string GetContent( string url )
        {
            string[] token = url.Split( new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries );

            switch ( token.Length )
            {
                case 0:
                    return GetSummaryPage();
                case 1:
                    switch ( token[ 0 ] )
                    {
                        case "connections":
                            return GetConnectionsPage();
                        case "users":
                            return GetUsersPage();
                        case "objects":
                            return GetObjectsPage();
                        case "topic":
                            return GetTopicPage();
                        default:
                            break;
                    }
                    break;
                // Two tokens address one user or one object. Paths with three or more tokens fall
                // through to null.
                case 2:
                    switch ( token[ 0 ] )
                    {
                        case "users":
#pragma warning disable 612,618
                            lock ( server.Map.UsersByName )
#pragma warning restore 612,618
                            {
                                // User names arrive URL-escaped from the links built with
                                // Uri.EscapeDataString, so they are unescaped before the lookup;
                                // for example "a%20b" becomes "a b".
                                string name = Uri.UnescapeDataString( token[ 1 ] );

                                if ( !server.Map.UsersByName.ContainsKey( name ) )
                                {
                                    return null;
                                }

                                // A name that is not in the map gives null, which leads to a 404,
                                // rather than a KeyNotFoundException.
                                return GetUserPage( server.Map.UsersByName[ name ] );
                            }
                        case "objects":
#pragma warning disable 612,618
                            lock ( server.Map.GlobalsById )
#pragma warning restore 612,618
                            {
                                UInt16 gid;

                                try
                                {
                                    // A token that is not a number, such as "abc", throws
                                    // FormatException. One outside 0 to 65535, such as "70000" or
                                    // "-1", throws OverflowException. Both lead to a 404.
                                    gid = Convert.ToUInt16( token[ 1 ] );
                                }
                                catch ( FormatException )
                                {
                                    return null;
                                }
                                catch ( OverflowException )
                                {
                                    return null;
                                }

                                if ( !server.Map.GlobalsById.ContainsKey( gid ) )
                                {
                                    return null;
                                }

                                // An ID that parses but is not in the map also gives a 404 through
                                // the check above.
                                return GetObjectPage( server.Map.GlobalsById[ gid ] );
                            }
                        default:
                            break;
                    }
                    break;
                default:
                    break;
            }

            return null;
        }

        /// <summary>
        /// Builds one object's detail table. Each row ends by closing its value cell and opening
        /// the next label cell, so the final append after the branches closes whichever value cell
        /// is last. Celestial bodies, vessels and other objects each get their own set of rows.
        /// </summary>
        private string GetObjectPage( GlobalObject o )
        {
            StringBuilder sb = new StringBuilder();
            sb.Append( "<a href=\"/\">Summary</a>-><a href=\"/objects\">Objects</a>->" );
            sb.Append( o.GlobalId );
            sb.Append( "<br><br><table style=\"text-align: center; " );
            sb.Append( server.Configuration.HTML.TableStyle );
            sb.Append( "\" border=\"0\" cellpadding=\"10\" cellspacing=\"2\"><tbody><tr><td align=\"right\">" );
            sb.Append( "ID:" );
            sb.Append( "</td><td>" );
            sb.Append( o.GlobalId );
            sb.Append( "</td></tr><tr><td align=\"right\">" );
            sb.Append( "Object:" );
            sb.Append( "</td><td>" );
            sb.Append( WebUtility.HtmlEncode( o.Name ) );
            sb.Append( "</td></tr><tr><td align=\"right\">" );
            sb.Append( "Type:" );
            sb.Append( "</td><td>" );

            // A celestial body shows its type and mass, and a link to its parent by global ID when
            // it has one.
            CelestialBody c = o as CelestialBody;

            if ( c != null )
            {
                sb.Append( c.Type );
                sb.Append( "</td></tr><tr><td align=\"right\">" );
                sb.Append( "Mass [kg]:" );
                sb.Append( "</td><td>" );
                sb.Append( c.Mass );

                CelestialBody p = c.Parent;

                if ( p != null )
                {
                    sb.Append( "</td></tr><tr><td align=\"right\">" );
                    sb.Append( "Parent:" );
                    sb.Append( "</td><td>" );
                    sb.Append( "<a href=\"/objects/" );
                    sb.Append( p.GlobalId );
                    sb.Append( "\">" );
                    sb.Append( p.GlobalId );
                    sb.Append( "</a>" );
                }
            }
            else
            {
                // A vessel shows its class, an optional link to its owner, and its state: the
                // space reference is linked as an object ID, and the motion vectors follow.
                Vessel v = o as Vessel;

                if ( v != null )
                {
                    sb.Append( WebUtility.HtmlEncode( v.ClassName ) );
                    sb.Append( "</td></tr><tr><td align=\"right\">" );

                    // Without a user, no User row is written and the Reference row follows
                    // directly.
                    User u = v.User;

                    if ( u != null )
                    {
                        sb.Append( "User:" );
                        sb.Append( "</td><td>" );
                        sb.Append( "<a href=\"/users/" );
                        // The name is URL-escaped so it stays one path segment ("a/b" becomes
                        // "a%2Fb") and then HTML-encoded for the attribute. GetContent undoes the
                        // URL escaping before the lookup.
                        sb.Append( WebUtility.HtmlEncode( Uri.EscapeDataString( u.Name ) ) );
                        sb.Append( "\">" );
                        sb.Append( WebUtility.HtmlEncode( u.Name ) );
                        sb.Append( "</a>" );
                        sb.Append( "</td></tr><tr><td align=\"right\">" );
                    }

                    StateInfoPacket s = v.State;

                    sb.Append( "Reference:" );
                    sb.Append( "</td><td>" );
                    sb.Append( "<a href=\"/objects/" );
                    sb.Append( s.SpaceReference );
                    sb.Append( "\">" );
                    sb.Append( s.SpaceReference );
                    sb.Append( "</a>" );
                    sb.Append( "</td></tr><tr><td align=\"right\">" );

                    // Each vector row shows X, Y and Z, then the vector's Length as a fourth cell.
                    Vector3 p = new Vector3( s.Position.X, s.Position.Y, s.Position.Z );

                    sb.Append( "Position [m]:" );
                    sb.Append( "</td><td>" );
                    sb.Append( p.X );
                    sb.Append( "</td><td>" );
                    sb.Append( p.Y );
                    sb.Append( "</td><td>" );
                    sb.Append( p.Z );
                    sb.Append( "</td><td>" );
                    sb.Append( p.Length );
                    sb.Append( "</td></tr><tr><td align=\"right\">" );

                    Vector3 velocity = new Vector3( s.Velocity.X, s.Velocity.Y, s.Velocity.Z );

                    sb.Append( "Velocity [m/s]:" );
                    sb.Append( "</td><td>" );
                    sb.Append( velocity.X );
                    sb.Append( "</td><td>" );
                    sb.Append( velocity.Y );
                    sb.Append( "</td><td>" );
                    sb.Append( velocity.Z );
                    sb.Append( "</td><td>" );
                    sb.Append( velocity.Length );
                    sb.Append( "</td></tr><tr><td align=\"right\">" );

                    Vector3 acceleration = new Vector3( s.Acceleration.X, s.Acceleration.Y, s.Acceleration.Z );

                    sb.Append( "Acceleration [m/s²]:" );
                    sb.Append( "</td><td>" );
                    sb.Append( acceleration.X );
                    sb.Append( "</td><td>" );
                    sb.Append( acceleration.Y );
                    sb.Append( "</td><td>" );
                    sb.Append( acceleration.Z );
                    sb.Append( "</td><td>" );
                    sb.Append( acceleration.Length );
                    sb.Append( "</td></tr><tr><td align=\"right\">" );

                    Vector3 rotationalVelocity = new Vector3( s.RotationalVelocity.X, s.RotationalVelocity.Y, s.RotationalVelocity.Z );

                    sb.Append( "Rotational Velocity [°/s]:" );
                    sb.Append( "</td><td>" );
                    // Dividing by π/180 converts radians to degrees; for example, 1 rad/s is shown
                    // as about 57.2958 °/s.
                    sb.Append( rotationalVelocity.X / 0.017453292519943295 );
                    sb.Append( "</td><td>" );
                    sb.Append( rotationalVelocity.Y / 0.017453292519943295 );
                    sb.Append( "</td><td>" );
                    sb.Append( rotationalVelocity.Z / 0.017453292519943295 );
                    sb.Append( "</td><td>" );
                    sb.Append( rotationalVelocity.Length / 0.017453292519943295 );
                    sb.Append( "</td></tr><tr><td align=\"right\">" );

                    // The attitude row has no Length cell; its last value cell is closed by the
                    // common append after the branches.
                    Vector3 attitude = new Vector3( s.RotationalAttitude.X, s.RotationalAttitude.Y, s.RotationalAttitude.Z );

                    sb.Append( "Euler attitude [°]:" );
                    sb.Append( "</td><td>" );
                    sb.Append( attitude.X / 0.017453292519943295 );
                    sb.Append( "</td><td>" );
                    sb.Append( attitude.Y / 0.017453292519943295 );
                    sb.Append( "</td><td>" );
                    sb.Append( attitude.Z / 0.017453292519943295 );
                }
                else
                {
                    // Any other object type shows only its ID and name, with "unknown" as the
                    // type.
                    sb.Append( "unknown" );
                }
            }

            sb.Append( "</td></tr></tbody></table>" );

            return sb.ToString();
        }

        /// <summary>
        /// Builds one user's detail table, followed by a table of the user's vessels when there are
        /// any. The name appears in plain form and again in quotes.
        /// </summary>
        private string GetUserPage( User user )
        {
            StringBuilder sb = new StringBuilder();

            sb.Append( "<a href=\"/\">Summary</a>-><a href=\"/users\">Users</a>->" );
            sb.Append( WebUtility.HtmlEncode( user.Name ) );
            sb.Append( "<br><br><table style=\"text-align: center; " );
            sb.Append( server.Configuration.HTML.TableStyle );
            sb.Append( "\" border=\"0\" cellpadding=\"10\" cellspacing=\"2\"><tbody><tr><td align=\"right\">" );
            sb.Append( "User:" );
            sb.Append( "</td><td>" );
            sb.Append( WebUtility.HtmlEncode( user.Name ) );
            sb.Append( "</td><td>" );
            sb.Append( '"' );
            sb.Append( WebUtility.HtmlEncode( user.Name ) );
            sb.Append( '"' );
            sb.Append( "</td></tr><tr><td align=\"right\">" );
            sb.Append( "Status:" );
            sb.Append( "</td><td>" );

            // The status comes from the host. No host means idle. A container host shows
            // "container" even if it is also an admin; otherwise the status is admin or busy.
            Host host = user.Host;

            if ( host != null )
            {
                if ( host.IsContainer )
                {
                    sb.Append( "container" );
                }
                else
                {
                    if ( host.IsAdmin )
                    {
                        sb.Append( "admin" );
                    }
                    else
                    {
                        sb.Append( "busy" );
                    }
                }

                sb.Append( "</td><td>" );
                sb.Append( host.Address );
                sb.Append( ':' );
                sb.Append( host.Port );
            }
            else
            {
                sb.Append( "idle" );
            }

            sb.Append( "</td></tr><tr><td align=\"right\">" );
            sb.Append( "Ports:" );
            sb.Append( "</td><td>" );
            sb.Append( "Transmit to " );

            // Without a host, only the port is shown, e.g. "Transmit to 5000"; with one it becomes
            // the host IP, a colon and 5000. A port of 0 shows "pending", and " STUN" is added
            // when NAT is set.
            if ( host != null )
            {
                sb.Append( host.IP );
                sb.Append( ':' );
            }

            sb.Append( user.SendToPort == 0 ? "pending" : user.SendToPort.ToString() );

            if ( user.NAT )
            {
                sb.Append( " STUN" );
            }

            sb.Append( "</td><td>" );
            sb.Append( "Receive on " );
            sb.Append( user.ReceiverPort );
            sb.Append( "</td></tr><tr><td align=\"right\">" );
            sb.Append( "Time:" );
            sb.Append( "</td><td>" );
            sb.Append( HighResolutionDateTime.FromModifiedJulianDay( user.Time.Now ) );
            sb.Append( "</td><td>" );

            // The offset is LocalTime minus Time, shown as a TimeSpan; a clock one second ahead
            // shows "00:00:01 off". If this computation throws ArgumentOutOfRangeException, the
            // cell reads "out of sync" instead.
            try
            {
                sb.Append( HighResolutionDateTime.FromModifiedJulianDay( user.LocalTime.Now ).DateTime - HighResolutionDateTime.FromModifiedJulianDay( user.Time.Now ).DateTime );
                sb.Append( " off" );
            }
            catch ( ArgumentOutOfRangeException )
            {
                sb.Append( "out of sync" );
            }

            sb.Append( "</td></tr><tr><td align=\"right\">" );
            sb.Append( "Version:" );
            sb.Append( "</td><td>" );
            // Without a host, the version is shown as "unknown".
            sb.Append( host != null ? host.Version.ToString() : "unknown" );
            sb.Append( "</td><td>" );
            sb.Append( "</td><td>" );
            sb.Append( "</td></tr><tr><td align=\"right\">" );
            sb.Append( "</td></tr></tbody></table>" );

#pragma warning disable 612,618
            // The vessel table is written only if the map holds a list for this user and that list
            // is not empty. The lock protects the enumeration from other code that locks the same
            // map.
            lock ( server.Map.VesselsByUser )
#pragma warning restore 612,618
            {
                if ( server.Map.VesselsByUser.ContainsKey( user ) )
                {
                    List<Vessel> vessels = server.Map.VesselsByUser[ user ];

                    if ( vessels.Count > 0 )
                    {
                        sb.Append( "<table style=\"text-align: left;\" border=\"1\" cellpadding=\"10\" cellspacing=\"0\"><thead><tr><th colspan=\"1\" align=\"center\">" );
                        sb.Append( "ID" );
                        sb.Append( "</th><th colspan=\"1\" align=\"center\">" );
                        sb.Append( "Name" );
                        sb.Append( "</th><th colspan=\"1\" align=\"center\">" );
                        sb.Append( "Class" );
                        sb.Append( "</th></tr></thead><tbody><tr><td align=\"left\">" );

                        // The header already opened the first row's first cell, so a separator is
                        // added before every vessel except the first.
                        bool rowWritten = false;

                        foreach ( Vessel v in vessels )
                        {
                            if ( rowWritten )
                            {
                                sb.Append( "</td></tr><tr><td align=\"right\">" );
                            }
                            else
                            {
                                rowWritten = true;
                            }

                            sb.Append( "<a href=\"/objects/" );
                            sb.Append( v.GlobalId );
                            sb.Append( "\">" );
                            sb.Append( v.GlobalId );
                            sb.Append( "</a>" );
                            sb.Append( "</td><td>" );
                            sb.Append( WebUtility.HtmlEncode( v.Name ) );
                            sb.Append( "</td><td>" );
                            sb.Append( WebUtility.HtmlEncode( v.ClassName ) );
                        }

                        sb.Append( "</td></tr></tbody></table>" );
                    }
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Shows the configured welcome message inside a pre element. Each line is appended as it
        /// is and followed by '\n', so the line breaks survive.
        /// </summary>
        private string GetTopicPage()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append( "<a href=\"/\">Summary</a>->Topic<br><br><pre style=\"" );
            sb.Append( server.Configuration.HTML.TableStyle );
            sb.Append( "\">" );

            foreach ( string line in server.Configuration.Messages.Welcome.Line )
            {
                sb.Append( line );
                sb.Append( '\n' );
            }

            sb.Append( "</pre>" );

            return sb.ToString();
        }

        /// <summary>
        /// Lists every global object as a row that links to its detail page. With no objects, the
        /// table still holds one empty row, because the header opens the first cell.
        /// </summary>
        private string GetObjectsPage()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append( "<a href=\"/\">Summary</a>->Objects<br><br><table style=\"text-align: left; " );
            sb.Append( server.Configuration.HTML.TableStyle );
            sb.Append( "\" border=\"1\" cellpadding=\"10\" cellspacing=\"0\"><thead><tr><th colspan=\"1\" align=\"center\">" );
            sb.Append( "ID" );
            sb.Append( "</th><th colspan=\"1\" align=\"center\">" );
            sb.Append( "Type" );
            sb.Append( "</th><th colspan=\"1\" align=\"center\">" );
            sb.Append( "Name" );
            sb.Append( "</th><th colspan=\"1\" align=\"center\">" );
            sb.Append( "Data" );
            sb.Append( "</th></tr></thead><tbody><tr><td align=\"left\">" );

            bool rowWritten = false;


#pragma warning disable 612,618
            lock ( server.Map.GlobalsById )
#pragma warning restore 612,618
            {
                // The whole enumeration runs under the lock, because changing a dictionary while
                // enumerating it throws.
                foreach ( GlobalObject o in server.Map.GlobalsById.Values )
                {
                    if ( rowWritten )
                    {
                        sb.Append( "</td></tr><tr><td align=\"left\">" );
                    }
                    else
                    {
                        rowWritten = true;
                    }

                    sb.Append( "<a href=\"/objects/" );
                    sb.Append( o.GlobalId.ToString() );
                    sb.Append( "\">" );
                    sb.Append( o.GlobalId.ToString() );
                    sb.Append( "</a>" );
                    sb.Append( "</td><td>" );

                    // An object that is neither a vessel nor a celestial body gets only its ID
                    // cell in its row.
                    Vessel v = o as Vessel;

                    if ( v != null )
                    {
                        sb.Append( "Vessel" );
                        sb.Append( "</td><td>" );
                        sb.Append( WebUtility.HtmlEncode( v.Name ) );
                        sb.Append( "</td><td>" );
                        sb.Append( "Class " + WebUtility.HtmlEncode( v.ClassName ) );
                    }
                    else
                    {
                        CelestialBody c = o as CelestialBody;

                        if ( c != null )
                        {
                            sb.Append( c.Type );
                            sb.Append( "</td><td>" );
                            sb.Append( WebUtility.HtmlEncode( c.Name ) );
                            sb.Append( "</td><td>" );
                            // The mass uses the current culture's number format, followed by "kg".
                            sb.Append( "Mass " + c.Mass.ToString() + "kg" );
                        }
                    }
                }
            }

            sb.Append( "</td></tr></tbody></table>" );

            return sb.ToString();
        }

        /// <summary>
        /// Lists every user with their nick, vessel count and status, one row each, linked to the
        /// user detail page.
        /// </summary>
        private string GetUsersPage()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append( "<a href=\"/\">Summary</a>->Users<br><br><table style=\"text-align: left; " );
            sb.Append( server.Configuration.HTML.TableStyle );
            sb.Append( "\" border=\"1\" cellpadding=\"10\" cellspacing=\"0\"><thead><tr><th colspan=\"1\" align=\"center\">" );
            sb.Append( "Username" );
            sb.Append( "</th><th colspan=\"1\" align=\"center\">" );
            sb.Append( "Nick" );
            sb.Append( "</th><th colspan=\"1\" align=\"center\">" );
            sb.Append( "Vessels" );
            sb.Append( "</th><th colspan=\"1\" align=\"center\">" );
            sb.Append( "Status" );
            sb.Append( "</th></tr></thead><tbody><tr><td align=\"left\">" );

            bool rowWritten = false;

            Host host;

#pragma warning disable 612,618
            // UsersByName is locked before VesselsByUser. Other code that takes both locks in the
            // opposite order could deadlock with this page.
            lock ( server.Map.UsersByName )
#pragma warning restore 612,618
            {
#pragma warning disable 612,618
                lock ( server.Map.VesselsByUser )
#pragma warning restore 612,618
                {
                    foreach ( User o in server.Map.UsersByName.Values )
                    {
                        if ( rowWritten )
                        {
                            sb.Append( "</td></tr><tr><td align=\"left\">" );
                        }
                        else
                        {
                            rowWritten = true;
                        }

                        sb.Append( "<a href=\"/users/" );
                        sb.Append( WebUtility.HtmlEncode( Uri.EscapeDataString( o.Name ) ) );
                        sb.Append( "\">" );
                        sb.Append( WebUtility.HtmlEncode( o.Name ) );
                        sb.Append( "</a>" );
                        sb.Append( "</td><td>" );
                        sb.Append( WebUtility.HtmlEncode( o.Nick ) );
                        sb.Append( "</td><td>" );

                        // A user with no entry in the vessel map shows "non"; a user with an empty
                        // list shows 0.
                        if ( server.Map.VesselsByUser.ContainsKey( o ) )
                        {
                            sb.Append( server.Map.VesselsByUser[ o ].Count.ToString() );
                        }
                        else
                        {
                            sb.Append( "non" );
                        }

                        sb.Append( "</td><td>" );

                        // The status follows the same precedence as the user page: idle without a
                        // host, then container, then admin, otherwise busy.
                        host = o.Host;

                        if ( host != null )
                        {
                            if ( host.IsContainer )
                            {
                                sb.Append( "container" );
                            }
                            else
                            {
                                if ( host.IsAdmin )
                                {
                                    sb.Append( "admin" );
                                }
                                else
                                {
                                    sb.Append( "busy" );
                                }
                            }
                        }
                        else
                        {
                            sb.Append( "idle" );
                        }
                    }
                }
            }

            sb.Append( "</td></tr></tbody></table>" );

            return sb.ToString();
        }

        /// <summary>
        /// Lists connections in two passes: first every host, then every user without a host. Both
        /// passes fill one table, and the rowWritten flag carries the separator state across them.
        /// </summary>
        private string GetConnectionsPage()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append( "<a href=\"/\">Summary</a>->Connections<br><br><table style=\"text-align: left; " );
            sb.Append( server.Configuration.HTML.TableStyle );
            sb.Append( "\" border=\"1\" cellpadding=\"10\" cellspacing=\"0\"><thead><tr><th colspan=\"1\" align=\"center\">" );
            sb.Append( "Type" );
            sb.Append( "</th><th colspan=\"2\" align=\"center\">" );
            sb.Append( "Data" );
            sb.Append( "</th><th colspan=\"1\" align=\"center\">" );
            sb.Append( "Name" );
            sb.Append( "</th></tr></thead><tbody><tr><td align=\"left\">" );

            bool rowWritten = false;
            User u;

#pragma warning disable 612,618
            lock ( server.Map.Hosts )
#pragma warning restore 612,618
            {
                foreach ( Host h in server.Map.Hosts )
                {
                    if ( rowWritten )
                    {
                        sb.Append( "</td></tr><tr><td align=\"left\">" );
                    }
                    else
                    {
                        rowWritten = true;
                    }

                    u = h.User;

                    // A host with a user is shown as TCP together with that user's UDP ports in
                    // one row; a host without a user is plain TCP with its address and port.
                    if ( u != null )
                    {
                        sb.Append( "UDP +<BR>TCP" );
                        sb.Append( "</td><td>" );
                        sb.Append( "Transmit to " );
                        sb.Append( u.SendToPort == 0 ? "pending" : u.SendToPort.ToString() );

                        if ( u.NAT )
                        {
                            sb.Append( " STUN" );
                        }

                        sb.Append( "<BR>Source " );
                        sb.Append( h.Address );
                        sb.Append( "</td><td>" );
                        sb.Append( "Receive on " );
                        sb.Append( u.ReceiverPort );
                        sb.Append( "<BR>Target " );
                        // Source is the host's Address and Target its IP, as in the user page,
                        // where IP is the transmit target.
                        sb.Append( h.IP );
                        sb.Append( "</td><td>" );
                        sb.Append( "<a href=\"/users/" );
                        sb.Append( WebUtility.HtmlEncode( Uri.EscapeDataString( u.Name ) ) );
                        sb.Append( "\">" );
                        sb.Append( WebUtility.HtmlEncode( u.Name ) );
                        sb.Append( "</a>" );
                        sb.Append( "<BR>" );
                        sb.Append( WebUtility.HtmlEncode( h.Nick ) );
                    }
                    else
                    {
                        sb.Append( "TCP" );
                        sb.Append( "</td><td>" );
                        sb.Append( "IP " );
                        sb.Append( h.Address );
                        sb.Append( "</td><td>" );
                        sb.Append( "Port " );
                        sb.Append( h.Port );
                        sb.Append( "</td><td>" );
                        sb.Append( WebUtility.HtmlEncode( h.Nick ) );
                    }
                }
            }

#pragma warning disable 612,618
            // Users with no host have only a UDP channel; these are the same users the summary
            // adds to the host count.
            lock ( server.Map.UsersByName )
#pragma warning restore 612,618
            {
                foreach ( User o in server.Map.UsersByName.Values )
                {
                    if ( o.Host == null )
                    {
                        if ( rowWritten )
                        {
                            sb.Append( "</td></tr><tr><td align=\"left\">" );
                        }
                        else
                        {
                            rowWritten = true;
                        }

                        sb.Append( "UDP" );
                        sb.Append( "</td><td>" );
                        sb.Append( "Transmit to " );
                        sb.Append( o.SendToPort == 0 ? "pending" : o.SendToPort.ToString() );

                        if ( o.NAT )
                        {
                            sb.Append( " STUN" );
                        }

                        sb.Append( "</td><td>" );
                        sb.Append( "Receive on " );
                        sb.Append( o.ReceiverPort );
                        sb.Append( "</td><td>" );
                        sb.Append( "<a href=\"/users/" );
                        sb.Append( WebUtility.HtmlEncode( Uri.EscapeDataString( o.Name ) ) );
                        sb.Append( "\">" );
                        sb.Append( WebUtility.HtmlEncode( o.Name ) );
                        sb.Append( "</a>" );
                    }
                }
            }

            sb.Append( "</td></tr></tbody></table>" );

            return sb.ToString();
        }

        private string GetSummaryPage()
        {
            StringBuilder sb = new StringBuilder();

            sb.Append( "Summary<br><br><table style=\"text-align: center; " );
            sb.Append( server.Configuration.HTML.TableStyle );
            sb.Append( "\" border=\"0\" cellpadding=\"10\" cellspacing=\"2\"><tbody><tr><td align=\"right\">" );
            // The links are relative; because the summary is served only at "/", they resolve to
            // "/topic", "/connections" and so on.
            sb.Append( "<a href=\"topic\">Server</a>:" );
            sb.Append( "</td><td>" );
            sb.Append( server.Configuration.Name );
            sb.Append( "</td></tr><tr><td align=\"right\">" );
            sb.Append( "Address:" );
            sb.Append( "</td><td>" );
            sb.Append( server.Configuration.Network.IP );
            sb.Append( "</td></tr><tr><td align=\"right\">" );
            sb.Append( "Ports:" );
            sb.Append( "</td><td>" );
            sb.Append( "TCP " );
            sb.Append( server.Configuration.Network.TCP );
            sb.Append( "</td><td>" );
            sb.Append( "UDP " );
            sb.Append( server.Configuration.Network.UDP );
            sb.Append( "-" );
            // The UDP range covers Count ports starting at UDP; for example, UDP 10000 with Count
            // 4 shows "10000-10003".
            sb.Append( server.Configuration.Network.UDP + server.Configuration.Network.Count - 1 );
            sb.Append( "</td></tr><tr><td align=\"right\">" );
            sb.Append( "NTP Skew:" );
            sb.Append( "</td><td>" );
            // The skew values are fractions of a second per second. Multiplying by 1e6 and
            // formatting with two decimals gives µs/s; for example, 0.0000123 shows as 12.30.
            sb.Append( ( server.NTP.Skew * 1e6 ).ToString( "F2" ) );
            sb.Append( " µs/s" );
            sb.Append( "</td><td>" );
            sb.Append( "min. " );
            sb.Append( ( server.NTP.SkewMinimum * 1e6 ).ToString( "F2" ) );
            sb.Append( " µs/s" );
            sb.Append( "</td><td>" );
            sb.Append( "max. " );
            sb.Append( ( server.NTP.SkewMaximum * 1e6 ).ToString( "F2" ) );
            sb.Append( " µs/s" );
            sb.Append( "</td></tr><tr><td align=\"right\">" );
            sb.Append( "<a href=\"connections\">Connections</a>:" );
            sb.Append( "</td><td>" );
            // Each host counts once, and each user without a host, as the connections page lists
            // them. The other counts are read without locks, so they are only a momentary snapshot.
            int connections = server.Map.Hosts.Count;
#pragma warning disable 612,618
            lock ( server.Map.UsersByName )
#pragma warning restore 612,618
            {
                connections += server.Map.UsersByName.Values.Count( u => u.Host == null );
            }
            sb.Append( connections );
            sb.Append( "</td></tr><tr><td align=\"right\">" );
            sb.Append( "<a href=\"users\">Users</a>:" );
            sb.Append( "</td><td>" );
            sb.Append( server.Map.UsersByName.Count );
            sb.Append( "</td></tr><tr><td align=\"right\">" );
            sb.Append( "<a href=\"objects\">Objects</a>:" );
            sb.Append( "</td><td>" );
            // The object count comes from the same map that the objects page lists.
            sb.Append( server.Map.GlobalsById.Count );
            sb.Append( "</td></tr></tbody></table>" );

            return sb.ToString();
        }
        #endregion
    }
}
