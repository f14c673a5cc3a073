using TestApp.math;
using TestApp.simulation.collision;
using TestApp.simulation.dynamics.body;
using TestApp.simulation.collision.collisionshape;
using TestApp.simpleFramework;
using TestApp.simulation;

namespace TestApp.temp
{
    public partial interface TestCharacterController
    {
    }
}
