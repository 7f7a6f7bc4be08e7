/*
 * Describes a celestial body as a global object. The type, index and parent are set once in the
 * constructor; only the mass can change later. GenerateInfo packs the body into one quoted text
 * record, and EvaluateInfo accepts any input without reading it.
 */
using System;

namespace Orbiter.Multiplayer
{
    public class CelestialBody : GlobalObject
    {
        #region Private variables.
        private double mass;
        private CelestialBodyType type;
        private int index;
        private CelestialBody parent;
        #endregion

        #region Public interface.
        public CelestialBodyType Type { get { return type; } }

        public double Mass { get { return mass; } set { mass = value; } }

        public CelestialBody Parent { get { return parent; } }

        public CelestialBody( Server server, CelestialBodyType type, int index, CelestialBody parent ) : base( server )
        {
            this.type = type;
            this.index = index;
            this.parent = parent;
        }
        #endregion

        #region Internal interface.
        public override bool EvaluateInfo( params string[] strings )
        {
            return true;
        }

        public new string Name
        {
            get { return base.Name; }
            set { base.Name = value; }
        }

        /// <summary>
        /// The record is a quote, the first letter of the type name, the name, a quote, and the
        /// mass in current-culture format. A body with a parent adds a quote and the parent's name.
        /// For example, a type starting with P, name "Earth", mass 5.97E+24 and parent "Sun" give
        /// "PEarth"5.97E+24"Sun.
        /// </summary>
        public override string[] GenerateInfo()
        {
            if ( parent != null )
            {
                return new string[] { "\"" + Type.ToString()[ 0 ] + Name + '"' + Mass + '"' + Parent.Name };
            }
            else
            {
                return new string[] { "\"" + Type.ToString()[ 0 ] + Name + '"' + Mass };
            }
        }
        #endregion
    }
}
