/*
 * Runs a position-based particle and body simulation step by step and owns every particle, stick,
 * constraint, degree of freedom, rope, belt, controller and contact it solves. A caller drives a
 * frame by ticking controllers, calling PreIntegrateParticles to set each particle's target,
 * SolveConstraints to relax all constraints over several passes, and PostIntegrateParticles to
 * turn the moved targets back into velocity. Contacts live in a dictionary keyed by a pair of
 * feature UIDs. GenerateCollisionConstraint creates an entry or refreshes an existing one, and
 * UpdateCollisionStaleness drops entries that are no longer refreshed. Draw renders the same
 * collections, with sticks and contacts hidden by default.
 */
using System;
using System.Collections.Generic;
using TestApp.simpleFramework;
using TestApp.temp;
using TestApp.math;
using TestApp.simulation.collision;
using TestApp.simulation.collision.geometryfeature;
using TestApp.simulation.dynamics.body;
using TestApp.simulation.dynamics.constraint;
using TestApp.simulation.dynamics.constraint.configurationofdof;
using TestApp.simulation.dynamics.constraint.configurationtarget;
using TestApp.simulation.dynamics.constraint.configurationtarget.region1d;
using TestApp.simulation.dynamics.constraint.frictionconstraint;
using TestApp.simulation.dynamics.constraintgeometry;
using TestApp.simulation.dynamics.constraintgeometry.pathdof;
using TestApp.simulation.dynamics.dof;
using TestApp.simulation.dynamics.dynrope;
using TestApp.simulation.dynamics.particle;
using TestApp.simulation.error;

namespace TestApp.simulation.dynamics {
	public class DynamicsSystem {
		/// <summary>
		/// Particles get a UID equal to their list index (see AddParticle); the TEMP input helpers
		/// index this list directly.
		/// </summary>
		private List<Particle> pList;
		private Int32 pUID;
		private List<StickConstraint> sList;
		private Int32 sUID;
		private List<Constraint> cList;
		private Int32 cUID;
		/// <summary>
		/// Motor constraints that last only until ClearTransientConstraints; they get PreSolve and
		/// Solve each step like the permanent ones.
		/// </summary>
		private List<Constraint_PairDOF_Motor> transientList;
		private List<DOF> dofList;
		private Int32 dofUID;
		private List<DynRope> ropeList;
		private List<Constraint_PointOnPath> popList;
		private List<Constraint_PointOnBelt> pobList;
		private List<ConveyorBelt> beltList;
		private List<TestController> controllerList;
		/// <summary>
		/// Live contacts keyed by GenerateCollisionKey, so one pair of features has at most one
		/// contact.
		/// </summary>
		private Dictionary<UInt32,CollisionConstraint> colList;

		private Boolean isDrawConstraints;
		private Boolean isDrawConstraints_Collision;
		private Boolean isDrawSticks;

		private Double grav;
		private Double drag;
		private UInt32 numits;
		/// <summary>
		/// A contact whose staleness rises above this value is removed in UpdateCollisionStaleness.
		/// </summary>
		private UInt32 collisionstalenessthreshold;

		public DynamicsSystem() {
			this.isDrawSticks = false;
			this.isDrawConstraints = true;
			this.isDrawConstraints_Collision = false;
			// Eight relaxation passes per step; SolveConstraints also divides by this count to get
			// its result.
			this.numits = 8;
			this.grav = +0.2;
			this.drag = 0.0;
			this.collisionstalenessthreshold = 2;
			this.colList = new Dictionary<UInt32,CollisionConstraint>();
			this.pList = new List<Particle>();
			this.pUID = 0;
			this.sList = new List<StickConstraint>();
			this.sUID = 0;
			this.cList = new List<Constraint>();
			this.cUID = 0;
			this.transientList = new List<Constraint_PairDOF_Motor>();
			this.dofList = new List<DOF>();
			this.dofUID = 0;
			this.popList = new List<Constraint_PointOnPath>();
			this.pobList = new List<Constraint_PointOnBelt>();
			this.beltList = new List<ConveyorBelt>();
			this.ropeList = new List<DynRope>();
			this.controllerList = new List<TestController>();
		}

		public Int32 GetCollisionCount() {
			return this.colList.Count;
		}

		public void TEMP_HandleInput_SetController(Int32 cID,Double n) {
			TestController c;
			c = this.controllerList[cID];
			c.SetTarget(n);
		}

		public void TEMP_HandleInput_MoveController(Int32 cID, Double n) {
			TestController c;
			c = this.controllerList[cID];
			c.MoveTarget(n);
		}

		/// <summary>
		/// Nudges the first particle's velocity by a tenth of the input, e.g. input (10,0) adds 1.0
		/// to v.x; the particle list must not be empty.
		/// </summary>
		public void TEMP_HandleInput_ParticleVel(Double x, Double y) {
			Double strength;
			Particle p;

			strength = 0.1;
			p = this.pList[0];
			p.v.x += (strength*x);
			p.v.y += (strength*y);
		}

		/// <summary>
		/// Shifts the first particle by the vector To returns toward (x,y) and keeps 90% of its
		/// velocity so it does not fling off when released.
		/// </summary>
		public void TEMP_HandleInput_ParticlePos(Double x,Double y) {
			Particle p;
			vec2 D;

			p = this.pList[0];
			D = p.p.To(new vec2(x,y));
			p.p.x += D.x;
			p.p.y += D.y;
			p.v.x *= 0.9;
			p.v.y *= 0.9;
		}

		/// <summary>
		/// Linear scan that keeps the first strict minimum; returns -1 when the list is empty,
		/// which TEMP_HandleInput_IndexedParticle then ignores.
		/// </summary>
		public Int32 TEMP_HandleInput_GetClosestParticleIndex(Double x,Double y) {
			vec2 look;
			Int32 bestIndex;
			Double bestDist;
			Particle p;
			vec2 dif;
			Double dist;

			look = new vec2(x,y);
			bestIndex = -1;
			bestDist = +99999999.9;
			for (var i=0;i<this.pList.Count;++i) {
				p = this.pList[i];
				dif = look.To(p.p);
				dist = dif.Len();
				if (dist<bestDist) {
					bestDist = dist;
					bestIndex = i;
				}
			}
			return bestIndex;
		}

		/// <summary>
		/// Pulls particle i 70% of the way toward the given position and velocity, e.g. p.x=10, x=0
		/// gives dif=10, scaled to -7, so p.x becomes 3; out-of-range indices do nothing.
		/// </summary>
		public void TEMP_HandleInput_IndexedParticle(Int32 i,
														Double x,Double y,
														Double vx,Double vy) {
			Particle p;
			vec2 dif;
			vec2 vel;

			if (i<0) return;
			if (i>=this.pList.Count) return;

			p = this.pList[i];

			dif = new vec2(p.p.x - x,p.p.y - y); 
			vel = new vec2(p.v.x - vx, p.v.y - vy);				
			dif.Scale(-0.7);
			vel.Scale(-0.7);				
			p.p.x += dif.x;
			p.p.y += dif.y;
			p.v.x += vel.x;
			p.v.y += vel.y;
		}

		/// <summary>
		/// Ticks user controllers first, then contact tangent controllers, path constraints and
		/// belts, once per frame before solving.
		/// </summary>
		public void UpdateControllers() {
			TestController c;
			Dictionary<UInt32,CollisionConstraint>.ValueCollection cv;
			Constraint_PointOnPath p;
			ConveyorBelt b;

			for (var i=0;i<this.controllerList.Count;++i) {
				c = this.controllerList[i];
				c.Tick();
			}

			cv = this.colList.Values;
			foreach (CollisionConstraint contact in cv) {
				contact.UpdateTangentController();
			}

			for (var i=0;i<this.popList.Count;++i) {
				p = this.popList[i];
				p.UpdateController();
			}

			for (var i=0;i<this.beltList.Count;++i) {
				b = this.beltList[i];
				b.UpdateController();
			}
		}

		/// <summary>
		/// A particle with w equal to zero gets neither drag nor gravity; every particle still gets
		/// its target t = p + v, e.g. p=(0,0), v=(1,0.2) gives t=(1,0.2).
		/// </summary>
		public void PreIntegrateParticles() {
			Particle p;
			Double friction;

			// Drag of 0 leaves velocity unchanged; drag of 0.01 keeps 99% of it per step.
			friction = 1.0 - this.drag;

			for (var i=0;i<this.pList.Count;++i) {
				p = this.pList[i];
				if (p.w!=0.0) {
					p.v.x *= friction;
					p.v.y *= friction;
					p.v.y += this.grav;
				}
			}

			for (var i=0;i<this.pList.Count;++i) {
				p = this.pList[i];
				p.t.x = p.p.x + p.v.x;
				p.t.y = p.p.y + p.v.y;
			}
		}

		/// <summary>
		/// Velocity becomes the displacement from p to t, so anything that moved t after
		/// PreIntegrateParticles turns into velocity; it must follow that call in each step.
		/// </summary>
		public void PostIntegrateParticles() {
			Particle p;

			for (var i=0;i<this.pList.Count;++i) {
				p = this.pList[i];
				p.v.x = p.t.x - p.p.x;
				p.v.y = p.t.y - p.p.y;
				p.p.x = p.t.x;
				p.p.y = p.t.y;
			}
		}

		/// <summary>
		/// PreSolve runs once per step for motors, paths and belts; then each pass solves every
		/// group in a fixed order, so contacts, solved last, get the final say within a pass.
		/// </summary>
		public Int32 SolveConstraints() {
			Constraint_PairDOF_Motor t;
			Constraint_PointOnPath p;
			ConveyorBelt cb;
			Constraint_PointOnBelt b;
			StickConstraint s;
			Int32 solves;

			for (var i=0;i<this.transientList.Count;++i) {
				t = this.transientList[i];
				t.PreSolve();
			}

			for (var i=0;i<this.popList.Count;++i) {
				p = this.popList[i];
				p.PreSolve();
			}

			for (var i=0;i<this.beltList.Count;++i) {
				cb = this.beltList[i];
				cb.PreSolve();
			}

			Dictionary<UInt32,CollisionConstraint>.ValueCollection colVal;
			colVal = this.colList.Values;

			for (var i=0;i<this.numits;++i) {
				for (var j=0;j<this.ropeList.Count;j++) {
					this.ropeList[j].Solve();
				}

				for (var j=0;j<this.cList.Count;j++) {
					Constraint c;
					c = this.cList[j];
					c.Solve();
				}

				for (var j=0;j<this.transientList.Count;++j) {
					t = this.transientList[j];
					t.Solve();
				}

				for (var j=0;j<this.popList.Count;++j) {
					p = this.popList[j];
					p.Solve();			// solve point on path
				}

				for (var j=0;j<this.pobList.Count;++j) {
					b = this.pobList[j];
					b.Solve();
				}

				for (var j=0;j<this.beltList.Count;++j) {
					cb = this.beltList[j];
					cb.Solve();
				}

				for (var j=0;j<this.sList.Count;j++) {
					s = this.sList[j];
					s.Solve();
				}

				foreach (CollisionConstraint contact in colVal) {
					contact.Solve();
				}
			}

			// Returns the integer average of contact solve counts per pass, e.g. 40 total solves
			// over 8 passes gives 5.
			solves = 0;
			foreach (CollisionConstraint contact in colVal) {
				solves+=contact.GetSolveCount();
			}

			return (Int32)(solves / (Int64)this.numits);
		}

		/// <summary>
		/// Staleness is updated for every contact first, and removal is based on the updated value.
		/// </summary>
		public void UpdateCollisionStaleness() {
			Dictionary<UInt32,CollisionConstraint>.ValueCollection v;
			CollisionConstraint c;
			List<UInt32> toRemove;
			Dictionary<UInt32,CollisionConstraint>.KeyCollection k;
			UInt32 staleKey;

			v = this.colList.Values;
			foreach (CollisionConstraint contact in v) {
				contact.UpdateStaleness();
			}

			// Keys are gathered first because removing from a Dictionary while enumerating its
			// Keys throws InvalidOperationException.
			toRemove = new List<UInt32>();

			k = this.colList.Keys;
			foreach (UInt32 key in k) {
				c = this.colList[key];
				// Keeps a contact while its staleness is at most the threshold; with threshold 2,
				// a value of 3 removes it.
				if (!(this.collisionstalenessthreshold>=c.GetStaleness())) {
					toRemove.Add(key);
				}
			}

			for (var i=0;i<toRemove.Count;++i) {
				staleKey = toRemove[i];
				this.RemoveCollisionConstraint(staleKey);
			}
		}

		public void ClearTransientConstraints() {
			this.transientList.Clear();	
		}

		/// <summary>
		/// Builds a contact between two features, putting the vertex with the lower feature type
		/// first; bodyF belongs to that vertex and bodyD to the other feature.
		/// </summary>
		public void GenerateCollisionConstraint(GeometryFeature feature1,GeometryFeature feature2) {
			Body bodyA;
			Body bodyB;
			GeometryFeature featA;
			GeometryFeature featB;
			Body bodyF;
			Body bodyD;
			Vertex_Base vertA;
			vec2 featAP;
			UInt32 key;
			CollisionConstraint existing;
			vec2 pA;
			vec2 featAParent;
			Double radius;
			CircleVert cv;
			ConcaveVert concaveb;
			Region1D_Linear_Point rP;
			ConfigurationTarget_Limit cdL;
			vec2 p3;
			vec2 featBParent;

			bodyA = feature1.GetBody();
			bodyB = feature2.GetBody();
			featA = feature1;
			featB = feature2;

			if (featA.GetFeatureType()>featB.GetFeatureType()) {
				bodyF = bodyB;
				bodyD = bodyA;
				featA = feature2;
				featB = feature1;
			} else {
				bodyF = bodyA;
				bodyD = bodyB;
			}

			vertA = featA as Vertex_Base;
			// The first feature must be a vertex after ordering; otherwise no contact is made.
			if (vertA==null) {
				Console.WriteLine("WARNING! DynamicsSystem.GenerateCollisionConstraint() has a featureA that's not a vertex "+featA.GetFeatureType());
				return;
			}

			featAP = vertA.GetPos();
			// A vertex behind the second feature gets no contact.
			if (featB.IsBackfacing(featAP)) return;

			key = this.GenerateCollisionKey(featA,featB);

			// A pair that is already in contact is only refreshed, which keeps it alive through
			// UpdateCollisionStaleness.
			if (this.colList.ContainsKey(key)) {
				existing = this.colList[key];
				existing.ResetStaleness();
				return;
			}

			pA = vertA.GetPos_Local();
			// The vertex anchor goes into bodyF's solver frame; the required separation is the sum
			// of both bodies' collision radii plus any circle radius on the vertex.
			featAParent = bodyF.GetDOF().TransformPosition_BoneToSolver(pA.x,pA.y);
			radius = bodyF.GetCollisionShape().GetRadius() + bodyD.GetCollisionShape().GetRadius();

			if (vertA is CircleVert) {
				cv = vertA as CircleVert;
				radius += cv.GetRadius();
			}

			// Against a concave vertex, the other end is a point computed with the radius already
			// applied, so the limit drives the undirected distance to zero.
			if (featB is ConcaveVert) {
				concaveb = featB as ConcaveVert;
				rP = new Region1D_Linear_Point(0.0);
				cdL = new ConfigurationTarget_Limit(rP);
				p3 = GeomHelper.CalcConcaveVertexAbsoluteQ(concaveb,radius);
				featBParent = bodyD.GetDOF().GlobalToLocal_Solver(p3.x,p3.y);
				ConfigurationOfDOF_Distance_Undirected cdU = new ConfigurationOfDOF_Distance_Undirected(bodyF.GetDOF(),
					bodyD.GetDOF(),featAParent.x,featAParent.y,featBParent.x,featBParent.y);
				FrictionConstraint_Null frictionConstraint = new FrictionConstraint_Null();
				CollisionConstraint constraint = new CollisionConstraint(featA,featB,cdU,cdL,frictionConstraint);
				this.AddCollisionConstraint(constraint,key);
			} else if (featB is Lineseg) {
				Lineseg lB;
				lB = featB as Lineseg;
				vec2 segStart = lB.GetPrevVert().GetPos_Local();
				vec2 featBParent2 = bodyD.GetDOF().TransformPosition_BoneToSolver(segStart.x,segStart.y);
				vec2 globalNormal = lB.GetTangent().Perp();
				globalNormal.Normalize();
				vec2 normal = bodyD.GetDOF().RotToLocal_Solver(globalNormal.x,globalNormal.y);
				Region1D_Linear_Min linearMin = new Region1D_Linear_Min(radius);
				ConfigurationTarget_Limit cdL2 = new ConfigurationTarget_Limit(linearMin);
				ConfigurationOfDOF_Distance_Directed cdNormal = new ConfigurationOfDOF_Distance_Directed(bodyF.GetDOF(),bodyD.GetDOF(),
					featAParent.x,featAParent.y,featBParent2.x,featBParent2.y,normal.x,normal.y);
				ConfigurationOfDOF_Distance_Directed cdDir = new ConfigurationOfDOF_Distance_Directed(bodyF.GetDOF(),bodyD.GetDOF(),
					featAParent.x,featAParent.y,featBParent2.x,featBParent2.y,-normal.y,normal.x);

				ConveyorBelt feat_belt1 = featA.GetBelt();
				ConveyorBelt feat_belt2 = featB.GetBelt();
				FrictionConstraint frictionConstraint;
				// If either feature sits on a belt, friction is moving and a missing belt is
				// replaced by a static path DOF; with no belts, friction is stationary.
				if (!(feat_belt1==null && feat_belt2==null)) {
					PathDOF pdof1;
					if (feat_belt1==null) {
						pdof1 = new PathDOF_Static();
					} else {
						pdof1 = feat_belt1.GetPathDOF();						
					}

					PathDOF pdof2;
					if (feat_belt2==null) {
						pdof2 = new PathDOF_Static();
					} else {
						pdof2 = feat_belt2.GetPathDOF();
					}

					frictionConstraint = new FrictionConstraint_Moving(cdDir,pdof1,pdof2);
				} else {
					frictionConstraint = new FrictionConstraint_Stationary(cdDir);
				}
				
				CollisionConstraint constraint = new CollisionConstraint(featA,featB,cdNormal,cdL2,frictionConstraint);
				this.AddCollisionConstraint(constraint,key);
			} else if (featB is ConvexVert) {
				// Against a convex vertex, the undirected centre distance is held at least the
				// radius, which for a circle vertex also includes its own radius; these contacts
				// have no friction.
				if (featB is CircleVert) {
					Vertex_Base vertB = featB as Vertex_Base;
					vec2 featBParent2 = vertB.GetPos_Local();
					CircleVert circ = featB as CircleVert;
					radius += circ.GetRadius();
					featBParent2 = bodyD.GetDOF().TransformPosition_BoneToSolver(featBParent2.x,featBParent2.y);
					Region1D_Linear_Min rmin = new Region1D_Linear_Min(radius);
					ConfigurationTarget_Limit cdl = new ConfigurationTarget_Limit(rmin);
					ConfigurationOfDOF_Distance_Undirected cd = new ConfigurationOfDOF_Distance_Undirected(bodyF.GetDOF(),bodyD.GetDOF(),featAParent.x,featAParent.y,featBParent2.x,featBParent2.y);
					FrictionConstraint_Null frictionConstraint = new FrictionConstraint_Null();
					CollisionConstraint constraint = new CollisionConstraint(featA,featB,cd,cdl,frictionConstraint);
					this.AddCollisionConstraint(constraint,key);
				} else {
					Vertex_Base vertB = featB as Vertex_Base;
					vec2 featBParent2 = vertB.GetPos_Local();
					featBParent2 = bodyD.GetDOF().TransformPosition_BoneToSolver(featBParent2.x,featBParent2.y);
					Region1D_Linear_Min rmin = new Region1D_Linear_Min(radius);
					ConfigurationTarget_Limit cdl = new ConfigurationTarget_Limit(rmin);
					ConfigurationOfDOF_Distance_Undirected cd = new ConfigurationOfDOF_Distance_Undirected(bodyF.GetDOF(),bodyD.GetDOF(),featAParent.x,featAParent.y,featBParent2.x,featBParent2.y);
					FrictionConstraint_Null frictionConstraint = new FrictionConstraint_Null();
					CollisionConstraint constraint = new CollisionConstraint(featA,featB,cd,cdl,frictionConstraint);
					this.AddCollisionConstraint(constraint,key);	
				}

			}
			else {
				Console.WriteLine("WARNING! DynSys.GenerateCollisionConstraint() has an unknown type of feature: "+featB.GetType());
			}
		}

		/// <summary>
		/// Duplicate keys are rejected with a warning, so an existing contact is never replaced.
		/// </summary>
		private void AddCollisionConstraint(CollisionConstraint c,UInt32 key) {
			if (this.colList.ContainsKey(key)) {
				Console.WriteLine("WARNING! DynamicsSystem.AddConstraint_Collision() was passed a constraint that already exists! "+key);
				return;
			}

			this.colList.Add(key,c);
		}

		private void RemoveCollisionConstraint(UInt32 key) {
			if (!this.colList.ContainsKey(key)) {
				Console.WriteLine("WARNING! DynamicsSystem.RemoveCollisionConstraint() was passed a constraint that doesn't exist! "+key);
				return;
			}

			this.colList.Remove(key);
		}

		/// <summary>
		/// Puts the smaller UID in the upper 16 bits and the larger in the lower bits, so the
		/// result does not depend on argument order, e.g. UIDs 7 and 3 give (3&lt;&lt;16)|7 =
		/// 196615.
		/// </summary>
		private UInt32 GenerateCollisionKey(GeometryFeature featA,GeometryFeature featB) {
			UInt32 val1;
			UInt32 val2;
			UInt32 valTemp;
			UInt32 res;

			val1 = featA.GetUID();
			val2 = featB.GetUID();


			if (val1>val2) {
				valTemp = val1;
				val1 = val2;
				val2 = valTemp;
			}

			res = val2 | (val1 << 16);
		
			return res;
		}

		public void AddController(TestController c) {
			this.controllerList.Add(c);
		}

		public void AddPOPConstraint(Constraint_PointOnPath pop) {
			this.popList.Add(pop);
		}

		public void AddPOBConstraint(Constraint_PointOnBelt pob) {
			this.pobList.Add(pob);
		}

		public void AddConveyorBelt(ConveyorBelt b) {
			this.beltList.Add(b);
		}

		public void AddTransientConstraint(Constraint_PairDOF_Motor c) {
			this.transientList.Add(c);
		}

		/// <summary>
		/// UIDs are handed out in order, so each UID matches the particle's list index; the warning
		/// fires if the counter and count diverge. The same pattern holds for sticks, constraints
		/// and DOFs below.
		/// </summary>
		public void AddParticle(Particle p) {
			p.SetUID(this.pUID);
			this.pList.Add(p);
			this.pUID++;
			if (this.pList.Count!=this.pUID) {
				Console.WriteLine("WARNING! DynSys has an out-of-sync pList!: "+this.pList.Count+","+this.pUID);
			}
		}

		public void AddStick(StickConstraint s) {
			s.SetUID(this.sUID);
			this.sList.Add(s);
			this.sUID++;
			if (this.sList.Count!=this.sUID) {
				Console.WriteLine("WARNING! DynSys has an out-of-sync sList!: "+this.sList.Count+","+this.sUID);
			}
		}

		public void AddConstraint(Constraint c) {
			c.SetUID(this.cUID);
			this.cList.Add(c);
			this.cUID++;
			if (this.cList.Count!=this.cUID) {
				Console.WriteLine("WARNING! DynSys has an out-of-sync cList!: "+this.cList.Count+","+this.cUID);
			}
		}

		public void AddDOF(DOF b) {
			b.SetUID(this.dofUID);
			this.dofList.Add(b);
			this.dofUID++;
			if (this.dofList.Count!=this.dofUID) {
				Console.WriteLine("WARNING! DynSys has an out-of-sync dofList!: "+this.dofList.Count+","+this.dofUID);			
			}
		}

		public void RegisterRope(DynRope r) {
			this.ropeList.Add(r);
		}

		/// <summary>
		/// Overlaps read off two projections on the axis (nx,ny) alone, with no narrow phase: each
		/// extreme point of shape whose position along the axis lies inside region's interval.
		/// </summary>
		public List<Overlap> GetOverlapsMagically(Projection region,Projection shape,Double nx,Double ny) {
			List<Overlap> overlaps = new List<Overlap>();
			vec2[] points = { shape.minPoint, shape.maxPoint };
			foreach (vec2 p in points) {
				Double dist = nx*p.x+ny*p.y;
				if (dist>=region.min && dist<=region.max) {
					overlaps.Add(new Overlap(p));
				}
			}
			return overlaps;
		}

		/// <summary>
		/// Particles, DOFs and belts are always drawn; sticks, constraints and contacts depend on
		/// their flags, and each group sets the same style before drawing.
		/// </summary>
		public void Draw(SimpleRenderer rend) {
			foreach (Particle p in this.pList) {
				p.Draw(rend);
			}

			if (this.isDrawSticks) {
				rend.SetStyle(0.0,136,34,34,1.0);
				foreach (StickConstraint s in this.sList) {
					s.Draw(rend);
				}				
			}
							
			if (this.isDrawConstraints) {
				rend.SetStyle(0.0,136,34,34,1.0);
				foreach (Constraint t in this.cList) {
					t.Draw(rend);
				}

				foreach (Constraint_PairDOF_Motor e in this.transientList) {
					e.Draw(rend);
				}

				for (var i=0;i<this.popList.Count;++i) {
					Constraint_PointOnPath p = this.popList[i];
					p.Draw(rend);
				}

				for (var i=0;i<this.pobList.Count;++i) {
					Constraint_PointOnBelt p = this.pobList[i];
					p.Draw(rend);					
				}	
			}

			if (this.isDrawConstraints_Collision) {
				rend.SetStyle(0.0,136,34,34,1.0);
				Dictionary<UInt32,CollisionConstraint>.ValueCollection col;
				col = this.colList.Values;
				
				foreach (CollisionConstraint c in col) {
					c.Draw(rend);
				}
			}


			foreach (DOF b in this.dofList) {
				b.Draw(rend);
			}

			for (var i=0;i<this.beltList.Count;++i) {
				ConveyorBelt b = this.beltList[i];
				b.Draw(rend);
			}
		}
	}
}
