using System.Collections.Generic;

namespace Orbiter.Multiplayer
{
    /// <summary>
    /// A vessel flown by a user; it is listed under its user in the map.
    /// </summary>
    public class Vessel : GlobalObject
    {
        public Vessel( Server server, User user, string className ) : base( server )
        {
            User = user;
            ClassName = className;
            State = new StateInfoPacket();
            lock ( server.Map.VesselsByUser )
            {
                if ( !server.Map.VesselsByUser.ContainsKey( user ) )
                {
                    server.Map.VesselsByUser.Add( user, new List<Vessel>() );
                }
                server.Map.VesselsByUser[ user ].Add( this );
            }
        }

        public string ClassName { get; set; }

        public User User { get; private set; }

        public StateInfoPacket State { get; set; }

        public override bool EvaluateInfo( params string[] strings )
        {
            return true;
        }

        /// <summary>
        /// Encodes the vessel as its name and class, each behind a quote.
        /// </summary>
        public override string[] GenerateInfo()
        {
            return new string[] { "\"" + Name + '"' + ClassName };
        }
    }
}
