using System;

namespace Orbiter.Multiplayer
{
    /// <summary>
    /// An object known to every participant of the session. It enters the server's map when it is
    /// created and takes the lowest global id that is free there.
    /// </summary>
    public abstract class GlobalObject
    {
        protected GlobalObject( Server server )
        {
            lock ( server.Map.GlobalsById )
            {
                UInt16 id = 0;
                while ( server.Map.GlobalsById.ContainsKey( id ) )
                {
                    id++;
                }
                GlobalId = id;
                server.Map.GlobalsById.Add( id, this );
            }
        }

        public UInt16 GlobalId { get; private set; }

        public string Name { get; set; }

        public abstract bool EvaluateInfo( params string[] strings );

        public abstract string[] GenerateInfo();
    }
}
