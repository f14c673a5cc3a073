namespace TestApp.simulation.dynamics.integrationstate
{
    /// <summary>
    /// One integration step as deltas: dx and dy for position, da for angle.
    /// </summary>
    public class IntegrationState
    {
        public double dx;
        public double dy;
        public double da;
    }
}
