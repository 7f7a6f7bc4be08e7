namespace Orbiter.Multiplayer
{
    /// <summary>
    /// The first letter of each name stands for the type in CelestialBody.GenerateInfo.
    /// </summary>
    public enum CelestialBodyType
    {
        Star,
        Planet,
        Moon
    }
}
