using System;
using System.Collections.Generic;
using TestApp.simpleFramework;
using TestApp.math;
using TestApp.simulation.dynamics.dof;
using TestApp.simulation.dynamics.constraint;
using TestApp.simulation.collision.aabb;
using TestApp.simulation.collision.collisionshape;
using TestApp.simulation.collision.sweptpolygon;
using TestApp.simulation.dynamics.particle;
using TestApp.simulation.collision.geometryfeature;
using TestApp.simulation.error;
using TestApp.simulation.dynamics.momentofmanifold;

namespace TestApp.simulation.dynamics.body
{
    public class Body
    {
        public int UID;

        private DOF dof;
        private CollisionShape poly;
        private SweptPolygon swept;

        /// <summary>
        /// Collision data is initialised from the DOF's current pose, so the DOF must already be
        /// placed when the body is built. The swept shape is optional and may be null.
        /// </summary>
        public Body(DOF d, CollisionShape s, SweptPolygon sp)
        {
            dof = d;
            poly = s; swept = sp;
            poly.InitCollisionData(dof.GetPos(), dof.GetOrn(), this);
            if (swept != null) { swept.InitCollisionData(dof.GetPos(), dof.GetOrn(), this); }
            // -1 marks the body as not yet registered, until SetUID is called.
            UID = -1;
        }

        /// <summary>
        /// For bodies that bring their own DOF and shape by overriding the getters; the fields
        /// stay null.
        /// </summary>
        protected Body()
        {
            UID = -1;
        }

        public void SetUID(int n) { UID = n; }
        public virtual DOF GetDOF() { return dof; }
        public virtual CollisionShape GetCollisionShape() { return poly; }
        public SweptPolygon GetSweptShape() { return swept; }

        public virtual int GetMomentOfManifoldIdx() { return 0; }
        public virtual vec2 GetCenterOfMass() { return dof.GetPos(); }
        /// <summary>
        /// Adds this body's moments of manifold to moms; a plain body has none, and index 0.
        /// </summary>
        public virtual void GetMomentOfManifolds(List<DynamicConstants> moms) { }

        /// <summary>
        /// Moves the DOF by the integration deltas for position and angle.
        /// </summary>
        public virtual void Apply(integrationstate.IntegrationState dt)
        {
            dof.MoveAbsolute(dt.dx, dt.dy, dt.da);
        }

        /// <summary>
        /// Puts the world-space geometry at the current pose.
        /// </summary>
        public virtual void UpdateGlobalGeometry()
        {
            UpdateCollisionGeometry_Static();
        }

        /// <summary>
        /// Builds collision geometry that covers the motion from the solver start pose to a
        /// predicted end pose. The scale factors control how much of the velocity is swept. With
        /// pscale = 0.5, only half of this step's displacement is covered.
        /// </summary>
        public void UpdateCollisionGeometry_Swept(double pscale, double oscale)
        {
            //physical state : start state of the body (end of last timestep and the beginning of this timestep)
            vec2 p0 = dof.GetPos_Solver();
            double o0 = dof.GetOrn_Solver();

            //physical state : end state of the body (if it were to move concurrently through the entire timestep)
            vec2 dp = dof.GetPos_Vel();
            double dr = dof.GetOrn_Vel();
            
            dp.Scale(pscale);
            dr *= oscale;

            vec2 p1 = p0.Plus(dp);
            // The end orientation is wrapped, so a large angular velocity cannot leave the angle
            // outside the wrapped range.
            double o1 = mathutils.WrapAngle_Pos(o0 + dr);

            //update the body's collision geometry to reflect physical swept position, for collision detection
            poly.UpdateCollisionGeometry_Swept(p0, o0, p1, o1);
        }

        /// <summary>
        /// Rebuilds the geometry at the final committed pose, with no sweep.
        /// </summary>
        public void UpdateCollisionGeometry_Static()
        {
            //physical state
            vec2 p = dof.GetPos();
            double o = dof.GetOrn();

            //update the body to use final physical state, for collision resolution and clean up
            poly.UpdateCollisionGeometry_Static(p, o);
        }

        /// <summary>
        /// The swept polygon tracks the solver pose, not the committed pose.
        /// </summary>
        public void UpdateSweptPoints()
        {
            if (swept != null)
            {
                vec2 p1 = dof.GetPos_Solver();
                double o1 = dof.GetOrn_Solver();

                swept.UpdatePoints(p1, o1);
            }
        }

        /// <summary>
        /// Extent of the collision shape along (nx,ny). Only convex vertices are visited, since
        /// the extreme point of a polygon in any direction is always one of them.
        /// </summary>
        public Projection Projection(double nx, double ny)
        {
            List<ConvexVert> verts = poly.GetConvexVerts();
            vec2 pMin = verts[0].GetPos();
            vec2 pMax = verts[0].GetPos();
            double min = nx * pMin.x + ny * pMin.y;
            double max = min;
            for (int i = 1; i < verts.Count; ++i)
            {
                vec2 p = verts[i].GetPos();
                double dist = nx * p.x + ny * p.y;
                if (dist < min) { min = dist; pMin = p; }
                if (dist > max) { max = dist; pMax = p; }
            }
            return new Projection(pMin.x, pMin.y, pMax.x, pMax.y, min, max);
        }

        public void Draw(SimpleRenderer rend, Boolean drawbounds)
        {
            // Bounds are drawn first so that the shape is drawn on top of them.
            if (drawbounds)
            {
                rend.SetStyle(0, 153, 153, 153, 1);
                poly.Draw_AABBs(rend);
            }
            poly.Draw(rend);
        }

    }
}
