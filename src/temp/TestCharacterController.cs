/*
 * Contract for a per-frame character: Tick acts using the simulation and input, and Draw renders
 * it.
 */
using TestApp.math;
using TestApp.library;
using TestApp.simulation.collision;
using TestApp.simulation.dynamics.body;
using TestApp.simulation.collision.collisionshape;
using TestApp.simpleFramework;
using TestApp.simulation;

namespace TestApp.temp
{
    public interface TestCharacterController
    {
        void Tick(Metaphysics sim, SimpleInput input);
        void Draw(SimpleRenderer rend);
    }
}
