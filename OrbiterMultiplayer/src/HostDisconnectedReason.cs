/*
 * Tells whether a host disconnected by closing or through an error.
 */
namespace Orbiter.Multiplayer
{
    public enum HostDisconnectedReason
    {
        Closed,
        Error
    }
}
