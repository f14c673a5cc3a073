namespace TestApp.simulation.dynamics.momentofmanifold
{
    /// <summary>
    /// The constants of one moment of manifold, as a body hands them out through
    /// GetMomentOfManifolds.
    /// </summary>
    public class DynamicConstants
    {
    }
}
