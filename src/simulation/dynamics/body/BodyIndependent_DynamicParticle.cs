/*
 * A body whose whole state is one DOF. Its centre of mass is the DOF position, it has no collision
 * shape, it reports moment-of-manifold index 0 and adds no manifolds, and applying an integration
 * step moves the DOF by that step's deltas.
 */
using System.Collections.Generic;

using TestApp.math;
using TestApp.simulation.collision;
using TestApp.simulation.collision.collisionshape;
using TestApp.simulation.dynamics.dof;
using TestApp.simulation.dynamics.momentofmanifold;
using TestApp.simulation.dynamics.particle;

namespace TestApp.simulation.dynamics.body
{
    class BodyIndependent_DynamicParticle : Body
    {
        DOF dof;
        Particle particle;

        public BodyIndependent_DynamicParticle(DOF _dof)
        {
            dof = _dof;
            particle = new Particle(32);
        }
        public override DOF GetDOF()
        {
            return dof;
        }
        public override int GetMomentOfManifoldIdx()
        {
            return 0;
        }
        public override vec2 GetCenterOfMass()
        {
            return GetDOF().GetPos();
        }
        public override void GetMomentOfManifolds(List<DynamicConstants> moms)
        {
        }
        public override CollisionShape GetCollisionShape()
        {
            return null;
        }
        public override void Apply(integrationstate.IntegrationState dt)
        {
            // The position and angle changes in dt are applied straight to the DOF with
            // MoveAbsolute; there is no geometry here to refresh afterwards.
            dof.MoveAbsolute(dt.dx, dt.dy, dt.da);
        }
        public override void UpdateGlobalGeometry()
        {

        }
    }
}
