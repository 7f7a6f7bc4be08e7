using System;
using System.Collections.Generic;

namespace Orbiter.Multiplayer
{
    /// <summary>
    /// What the server knows of the session. Readers lock each collection while they use it.
    /// </summary>
    public class Map
    {
        public Map()
        {
            UsersByName = new Dictionary<string, User>();
            GlobalsById = new Dictionary<UInt16, GlobalObject>();
            VesselsByUser = new Dictionary<User, List<Vessel>>();
            Hosts = new List<Host>();
        }

        public Dictionary<string, User> UsersByName { get; private set; }
        public Dictionary<UInt16, GlobalObject> GlobalsById { get; private set; }
        public Dictionary<User, List<Vessel>> VesselsByUser { get; private set; }
        public List<Host> Hosts { get; private set; }
    }
}
