using System;

using Orbiter.Interfaces;

namespace Orbiter.Multiplayer
{
    /// <summary>
    /// The state of a vessel relative to the celestial body whose global id is SpaceReference.
    /// Rotational values are in radians.
    /// </summary>
    public class StateInfoPacket
    {
        public UInt16 SpaceReference { get; set; }
        public Vector3 Position { get; set; }
        public Vector3 Velocity { get; set; }
        public Vector3 Acceleration { get; set; }
        public Vector3 RotationalVelocity { get; set; }
        public Vector3 RotationalAttitude { get; set; }
    }
}
