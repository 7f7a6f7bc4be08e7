/*
 * A serializable exception that carries a message and an optional inner exception. The
 * SerializationInfo constructor rebuilds instances during deserialization.
 */
using System;
using System.Runtime.Serialization;

namespace Orbiter.Multiplayer
{
	[Serializable()]
	public class VisibilityClusterException : Exception
	{
		public VisibilityClusterException( string message ) : base( message ) { }
		public VisibilityClusterException( string message, Exception innerException ) : base( message, innerException ) { }
		public VisibilityClusterException( SerializationInfo info, StreamingContext context ) : base( info, context ) { }
	}
}
