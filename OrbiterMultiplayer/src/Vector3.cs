using System;

namespace Orbiter.Interfaces
{
    /// <summary>
    /// A vector in three dimensions, as the state of a vessel carries it.
    /// </summary>
    public struct Vector3
    {
        public Vector3( double x, double y, double z ) : this()
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public double Length { get { return Math.Sqrt( X * X + Y * Y + Z * Z ); } }
    }
}
