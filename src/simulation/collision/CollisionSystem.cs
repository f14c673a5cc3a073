/*
 * Owns the scene's bodies, collision shapes and ropes, and sorts their geometry into four binning
 * grids: a pair for rigid-body contact search, one for rope probes and one for spatial queries.
 * RigidBodyCollision rebuilds the two rigid-body grids on each call. It inserts static shapes
 * first, then queries and inserts the dynamic bodies one by one, and hands every passing feature
 * pair to the DynamicsSystem as a constraint. RopeCollision refreshes the swept points, fills the
 * swept-point grid and then hands itself to each rope; QuerySweptPoints reads that grid.
 * PrepareForQueries fills the segment grid, and the ray and closest-point queries read only that
 * grid, so it must run before them.
 */
using System;
using System.Collections.Generic;
using TestApp.math;
using TestApp.simpleFramework;
using TestApp.simulation.collision.geometryfeature;
using TestApp.simulation.collision.collisionshape;
using TestApp.simulation.collision.queryresults;
using TestApp.simulation.collision.sweptpolygon;
using TestApp.simulation.collision.aabb;
using TestApp.simulation.collision.grid;
using TestApp.simulation.dynamics.body;
using TestApp.simulation.dynamics;
using TestApp.simulation.dynamics.dynrope;

namespace TestApp.simulation.collision{

    public class CollisionSystem {
		
		//List of all geometry assets in the collision system
		private List<CollisionShape> shapeList;
		/// <summary>
		/// Next UID handed out by AddShape; after n shapes it equals n, and the shapes hold UIDs 0
		/// to n-1.
		/// </summary>
		private int shapeUID;
		//List of all active ropes
		private List<DynRope> ropeList;
		/// <summary>
		/// Next UID handed out by AddRope, kept in step with ropeList.Count the same way shapeUID
		/// is.
		/// </summary>
		private int ropeUID;
		//List of all non-participating bodies in the collision system
		private List<Body> static_bodyList;
		//List of all participating bodies in the collision system
		private List<Body> dynamic_bodyList;
		
		/// <summary>
		/// Debug drawing switches read by Draw; the constructor clears all three, and nothing in
		/// this class sets them.
		/// </summary>
		bool isDrawAABBs;
		bool isDrawRigidGrid;
		bool isDrawRopeDebug;

		//Collision margins for expanding collision shapes
		private double sweepscale_linear;
		/// <summary>
		/// Both sweep scales go to each dynamic body's UpdateCollisionGeometry_Swept in
		/// RigidBodyCollision; the two remaining margins are passed to CollisionPolygon in the
		/// constructor.
		/// </summary>
		private double sweepscale_angular;
		private double inflationmargin;
		private double AABBbias;
		
		//Dimensions for collision detection binning grids
		private uint numcols;
		/// <summary>
		/// With 64 columns, 64 rows and 32-pixel square cells, every grid spans 64 × 32 = 2048
		/// pixels on each axis.
		/// </summary>
		private uint numrows;
		private uint cellsize;

		//Sorting spatial grid structures used by the broadphase of the rigid body collider
		private Grid<ConvexVert> convexGrid;
		/// <summary>
		/// Both rigid-body grids hold static geometry plus the dynamic bodies already processed in
		/// the current RigidBodyCollision pass; convex verts are kept apart from the other features
		/// so each query can choose which kinds it meets.
		/// </summary>
		private Grid<GeometryFeature> nonconvexGrid;
		
		//Sorting spatial grid structures used by the query system
		private Grid<Lineseg> queryGrid_segs;
		/// <summary>
		/// Filled by RopeCollision with the swept points of every body that has a swept shape, and
		/// read back through QuerySweptPoints.
		/// </summary>
		private Grid<SweptPoint> sweptpointGrid;

		//------------------------------------------------------------------------------------------------------
		public CollisionSystem () {
			
			isDrawAABBs = false;
			isDrawRigidGrid = false;
			isDrawRopeDebug = false;
			
			//Collision margins for expanding collision shapes
			sweepscale_linear = 3.0;
			sweepscale_angular = 3.0;
			inflationmargin = 2.0;
			AABBbias = 4.0;
		
			//Dimensions for collision detection binning grids (pixels)
			numcols = 64;
			numrows = 64;
			cellsize = 32;
			
			// Static call on CollisionPolygon that hands it the AABB bias and the inflation
			// margin; it runs once for each CollisionSystem constructed.
			CollisionPolygon.SetInflationAmounts(AABBbias, inflationmargin);

			shapeList = new List<CollisionShape> ();
			shapeUID = 0;
			
			ropeList = new List<DynRope>();
			ropeUID = 0;
			
			static_bodyList = new List<Body>();
			dynamic_bodyList = new List<Body>();

			// All four grids are built with the same column count, row count and cell size.
			convexGrid = new Grid<ConvexVert> (numcols, numrows, cellsize, cellsize);
			nonconvexGrid = new Grid<GeometryFeature>(numcols, numrows, cellsize, cellsize);

			queryGrid_segs = new Grid<Lineseg>(numcols, numrows, cellsize, cellsize);
			sweptpointGrid = new Grid<SweptPoint>(numcols, numrows, cellsize, cellsize);
		}
		//------------------------------------------------------------------------------------------------------
		public List<Body> HACKY_GET_DYNAMIC_BODIES() {
			// Returns the live list rather than a copy, so a caller that adds or removes bodies
			// changes what every pass here iterates, and UIDs set by AddBody_Dynamic then stop
			// matching list positions.
			return this.dynamic_bodyList;
		}
		//------------------------------------------------------------------------------------------------------
		public void RopeCollision() {
			
			//Update local cache data
			for(int i = 0; i<dynamic_bodyList.Count; i++) {
				// Swept points of bodies and ropes are refreshed before the grid is cleared and
				// refilled, so the grid holds this step's points.
				Body bod = dynamic_bodyList[i];
				bod.UpdateSweptPoints();
			}
			for(int i = 0; i<ropeList.Count; i++) {
				DynRope rope = ropeList[i];
				rope.UpdateSweptPoints();
			}
			
			//Populate sorting grid with probes
			sweptpointGrid.Clear();
			// Static and dynamic bodies go into the same grid; any body whose GetSweptShape
			// returns null is left out.
			for(int i = 0; i<static_bodyList.Count; i++) {
				Body bod = static_bodyList[i];
				SweptPolygon shape = bod.GetSweptShape();
				if(shape != null) {
					InsertShapeIntoRopeGrid(shape);
				}
			}
			for(int i = 0; i<dynamic_bodyList.Count; i++) {
				Body bod = dynamic_bodyList[i];
				SweptPolygon shape = bod.GetSweptShape();
				if(shape != null) {
					InsertShapeIntoRopeGrid(shape);
				}
			}
			
			//Collide ropes vs stuff
			for(int i = 0; i<ropeList.Count; i++) {
				// Ropes collide only after every body's points are inserted; each rope receives
				// this system, whose QuerySweptPoints reads the grid just filled.
				DynRope rope = ropeList[i];
				rope.CollideRope(this);				
			}
		}
		
		//------------------------------------------------------------------------------------------------------
		public List<SweptPoint> QuerySweptPoints(AABB box) {
			// No test beyond the grid lookup is applied, and the result reflects the grid as of
			// the last RopeCollision.
			return sweptpointGrid.GetNearbyFeatures (box.xmin, box.ymin, box.xmax, box.ymax);
		}
		//------------------------------------------------------------------------------------------------------
		public void RigidBodyCollision(DynamicsSystem dynsys) {
			// Both grids are rebuilt from scratch on each call, so geometry inserted by an earlier
			// call never lingers.
			convexGrid.Clear ();
			nonconvexGrid.Clear ();

			//Insert Static Verts and Normals into grid
			for (int i=0; i<static_bodyList.Count; i++) {
				// Static shapes are inserted as they stand; only dynamic bodies have their
				// geometry updated below.
				Body bod = static_bodyList [i];
				InsertShapeIntoRigidbodyGrids(bod.GetCollisionShape());
			}
			
			//Update verts positions of participating collision bodies
			for(int i = 0; i<dynamic_bodyList.Count; i++) {
				// Every dynamic body is updated before any is queried, so each query sees this
				// step's swept AABBs for all dynamic bodies, including those inserted later in the
				// loop.
				dynamic_bodyList[i].UpdateCollisionGeometry_Swept(sweepscale_linear, sweepscale_angular);
			}
			
			//For each body, query the grids with the AABB of each of its geom features
			for (int i =0; i<dynamic_bodyList.Count; i++) {
				// A body is queried before it is inserted, so it finds only static geometry and
				// the dynamic bodies ahead of it in the list. With bodies A then B, A sees static
				// shapes only and B sees static shapes and A, so each dynamic pair is tested once
				// and no body meets itself.
				Body bod = dynamic_bodyList[i];
				List<ConvexVert> convexVerts = bod.GetCollisionShape().GetConvexVerts();
				
				for(int v = 0; v<convexVerts.Count; v++) {
					ConvexVert vert = convexVerts[v];
					
					AABB aabb = vert.GetAABB();
					List<ConvexVert> nearby_verts = convexGrid.GetNearbyFeatures(aabb.xmin,aabb.ymin,aabb.xmax,aabb.ymax);
					
					for (int o = 0; o<nearby_verts.Count; o++) {
						ConvexVert n = nearby_verts[o];
						if(TestFeaturePair(vert, n)) {
							dynsys.GenerateCollisionConstraint(vert, n);
						}
					}
					
					// Convex verts are tested against both grids, but the non-convex loop below
					// reads only the convex grid, so two non-convex features are never paired.
					List<GeometryFeature> nearby_nonconvex = nonconvexGrid.GetNearbyFeatures(aabb.xmin,aabb.ymin,aabb.xmax,aabb.ymax);
					
					for(int p = 0; p<nearby_nonconvex.Count; p++) {
						GeometryFeature n = nearby_nonconvex[p];
						if(TestFeaturePair(vert, n)) {
							dynsys.GenerateCollisionConstraint(vert, n);
						}
					}
				}
				
				List<GeometryFeature> nonconvexFeatures = bod.GetCollisionShape().GetNonConvexFeatures();
				
				for(int v = 0; v<nonconvexFeatures.Count; v++) {
					GeometryFeature feature = nonconvexFeatures[v];
					
					AABB aabb = feature.GetAABB();
					List<ConvexVert> nearby_verts = convexGrid.GetNearbyFeatures(aabb.xmin,aabb.ymin,aabb.xmax,aabb.ymax);
					
					for (int o = 0; o<nearby_verts.Count; o++) {
						ConvexVert n = nearby_verts[o];
						if(TestFeaturePair(feature, n)) {
							dynsys.GenerateCollisionConstraint(feature, n);
						}
					}
				}
				
				// Inserting here also resets each feature's last-tested UID, which TestFeaturePair
				// uses for its repeat check.
				InsertShapeIntoRigidbodyGrids(bod.GetCollisionShape());
			}
		}

		
		
		//------------------------------------------------------------------------------------------------------
		//Call on simulation init or when collision shapes are edited or moved via CPU
		private void InsertShapeIntoRigidbodyGrids(CollisionShape shape) {
			// Each feature is binned by its own AABB; setting its last-tested UID to 0 lets
			// queries made after insertion test it afresh.
			List<ConvexVert> list = shape.GetConvexVerts();
			
			for (int o = 0; o<list.Count; ++o) {
				ConvexVert vert = list[o];
				vert.SetLastTestedFeatureUID(0);
				AABB aabb = vert.GetAABB();
				convexGrid.InsertFeature(aabb.xmin, aabb.ymin, aabb.xmax, aabb.ymax, vert);
			}
			
			List<GeometryFeature> nc = shape.GetNonConvexFeatures();
			
			for (int o = 0; o<nc.Count; ++o) {
				GeometryFeature feature = nc[o];
				feature.SetLastTestedFeatureUID(0);
				AABB aabb = feature.GetAABB();
				nonconvexGrid.InsertFeature(aabb.xmin, aabb.ymin, aabb.xmax, aabb.ymax, feature);
			}
		}
		//------------------------------------------------------------------------------------------------------
		//Call on simulation init or when collision shapes are edited or moved via CPU
		public void PrepareForQueries() {
			// The segment grid is rebuilt whole, so queries see only segments inserted by the
			// latest call.
			queryGrid_segs.Clear();

			//Insert "static" segments into query grid
			for (int i = 0; i<static_bodyList.Count; i++) {
				Body bod = static_bodyList[i];
				InsertShapeIntoQueryGrids(bod.GetCollisionShape());
			}
			
			// Update dynamic bodies
			for (int i=0; i<dynamic_bodyList.Count; i++) {
				dynamic_bodyList[i].UpdateCollisionGeometry_Static();
			}
			
			//Insert "dynamic" shapes into query grid
			// insert into nearbygrid after doing derivative stuff (depends on neighbor data)
			for (int i =0; i<dynamic_bodyList.Count; i++) {
				
				Body bod = dynamic_bodyList [i];
				
				
				InsertShapeIntoQueryGrids(bod.GetCollisionShape());
			}
		}
				
		//------------------------------------------------------------------------------------------------------
		//Pushes all collision segments onto the segment query grid
		private void InsertShapeIntoQueryGrids(CollisionShape shape) {
			// Only line segments go in; the ray and closest-point queries reach vertices through
			// each segment's prev and next verts.
			List<Lineseg> list = shape.GetLinesegs();
			
			for(int p = 0; p<list.Count; ++p) {
				Lineseg lseg = list[p];
				AABB aabb = lseg.GetAABB();
				queryGrid_segs.InsertFeature(aabb.xmin, aabb.ymin, aabb.xmax, aabb.ymax, lseg);
			}
		}
		//------------------------------------------------------------------------------------------------------
		//----------------------------------------------------------
		private bool TestFeaturePair(GeometryFeature A, GeometryFeature B) {
			// B remembers the UID of the last feature tested against it, so if a lookup returns B
			// more than once for the same A, the repeat is rejected at once. The mark is set
			// before the group and AABB checks, so a rejected pair is not retried for that A
			// either.
			if(B.GetLastTestedFeatureUID() == A.GetUID()) {
				return false;
			} else {

				B.SetLastTestedFeatureUID(A.GetUID());
				
				// Check if these features are from the same collision group...
				if(A.GetBody().GetCollisionShape().GetCollisionGroup() == B.GetBody().GetCollisionShape().GetCollisionGroup()) {
					return false;
				}

				// Check if this pair's Minkowski difference AABB overlaps
				AABB bodyA_box = A.GetAABB();
				AABB bodyB_box = B.GetAABB();
				
				// A passing pair only needs overlapping AABBs; no finer test is made before the
				// constraint is requested.
				if(!bodyA_box.TestAABB(bodyB_box)) {
					return false;
				}

				return true;
			}
		}
		//------------------------------------------------------------------------------------------------------
		//Call on simulation init or when collision shapes are edited or moved via CPU
		private void InsertShapeIntoRopeGrid(SweptPolygon shape) {
			// Swept points are binned by their AABBs; no last-tested UID is reset, since no pair
			// check runs on this grid.
			List<SweptPoint> list = shape.GetSweptPoints();
			
			for(int p = 0; p<list.Count; ++p) {
				SweptPoint point = list[p];
				AABB aabb = point.GetAABB();
				sweptpointGrid.InsertFeature(aabb.xmin, aabb.ymin, aabb.xmax, aabb.ymax, point);
			}
		}
		//------------------------------------------------------------------------------------------------------
		//Returns the first result of the ray query against the CollisionSystem QueryGrid - or null if there is no intersection before a '1'
		public QueryResult_Ray RayQuery_FirstIntersection(uint CollisionGroupToIgnore, double x0, double y0, double x1, double y1, double r) {
			
			// The lookup box is the ray's bounding box grown by r on every side.
			List<Lineseg> nearby_segs = queryGrid_segs.GetNearbyFeatures(Math.Min(x0,x1) - r, Math.Min(y0,y1) - r, Math.Max(x0,x1) + r, Math.Max(y0,y1) + r);
			
			// best_t stays -1 until a hit is kept. t is the ray parameter, with the hit point at
			// (x0,y0) + t·(x1-x0, y1-y0), so 0 is the start and 1 the end.
			double best_t = -1;
			double best_n_x = 0;
			double best_n_y = 0;
			Body collided_body = null;
			
			//Test inflated capsule versus segment
			for(int i = 0; i<nearby_segs.Count; i++) {
				Lineseg lseg = nearby_segs[i];
				
				if((CollisionGroupToIgnore != 0) 
				   && (lseg.GetBody().GetCollisionShape().GetCollisionGroup() == CollisionGroupToIgnore)) {
					continue;
				}
				
				Vertex_Base vert0 = lseg.GetPrevVert();
				Vertex_Base vert1 = lseg.GetNextVert();
				double body_inflation = lseg.GetBody().GetCollisionShape().GetRadius();
				
				vec2 p0 = vert0.GetPos();
				vec2 p1 = vert1.GetPos();
				
				vec2 t = p0.To(p1);
				t.Normalize();
				// n is the segment's unit normal; the quad test below shifts the segment along n
				// by r plus the body's radius, which gives the flat side of the inflated shape.
				vec2 n = t.Perp();
				
				//TEST INFLATED CIRCLES FOR "CONVEX" VERTICES					
				if(vert0.GetFeatureType() == GeomHelper.GEOMETRYFEATURE_CONVEXVERT) {
					//ray vs circle
					double t0 = GeomHelper.RayCircleIntersection(x0, y0, x1, y1, p0.x, p0.y, r+body_inflation);
					
					// Only the segment's start vertex gets a circle test, so each convex vertex is
					// checked through the segment that begins at it. Example: ray (0,0) to (10,0),
					// r 1, body radius 1, vertex (5,0). If t0 comes back as 0.3, the hit point is
					// (3,0) and the normal is (3-5,0)/2 = (-1,0).
					if(0 <= t0) {
						if((best_t < 0)||(t0 < best_t)) {
							double px = (x0 + t0 * (x1 - x0) - p0.x);
							double py = (y0 + t0 * (y1 - y0) - p0.y);
							double pmag = Math.Sqrt(px*px + py*py);
							// A hit exactly at the vertex centre gives no direction for a normal,
							// so it is reported and skipped instead of being divided by zero.
							if(pmag == 0) {
								Console.WriteLine("WARNING! colsys.RaycastVsSeglist_Inflated() found a ray origin coincident with a vert!");
							} else {
								best_t = t0;
								best_n_x = px / pmag;
								best_n_y = py / pmag;
								collided_body = vert0.GetBody();
							}
						}
					}
				}

				//TEST QUAD - skip if the ray moves away from the segment's front side
				double separation = n.x*(x1-x0) + n.y*(y1-y0);
				// A positive dot product of n with the ray direction means the ray heads toward
				// the side n points to, and this segment's quad is skipped; zero or negative goes
				// on.
				if(0 < separation) {
					continue;
				}
						
				double qn_x = n.x*(r + body_inflation);
				double qn_y = n.y*(r + body_inflation);
						
				// A segment-segment test confirms that the ray crosses the shifted side within
				// both spans; RayRayIntersection then gives the ray parameter used to rank this
				// hit against the others.
				if(GeomHelper.IntersectSegSeg_Safe(x0,y0,x1,y1,	p0.x + qn_x,p0.y + qn_y,		p1.x + qn_x,p1.y + qn_y))				{
						
					double ray_t = GeomHelper.RayRayIntersection(x0, y0, x1-x0, y1-y0, p0.x + qn_x, p0.y + qn_y, t.x, t.y);
					if(0 <= ray_t) {
						if((best_t < 0)||(ray_t < best_t)) {
							best_t = ray_t;
							best_n_x = n.x;
							best_n_y = n.y;
							collided_body = lseg.GetBody();
						}
					}
				}
			}
			
			// Hits past t 1 lie beyond (x1,y1) and count as no hit, as does best_t still at -1.
			if((best_t < 0) || (1 < best_t)) {
				return null;
			}
			
			return new QueryResult_Ray(collided_body, best_t, best_n_x, best_n_y);
		}
		//------------------------------------------------------------------------------------------------------
		//Returns the set of closest surface points with respect to inflated surfaces
		public List<QueryResult_Point> ClosestPointQuery_List(uint CollisionGroupToIgnore, double x, double y, double r) {

			List<QueryResult_Point> results = new List<QueryResult_Point>();
			// Candidates are the segments the grid returns for the square of half-width r around
			// the query point.
			List<Lineseg> nearby_segs = queryGrid_segs.GetNearbyFeatures(x - r, y - r, x + r, y + r);

			//Test inflated capsule versus segment
			for(int i = 0; i<nearby_segs.Count; i++) {
				Lineseg lseg = nearby_segs[i];
				
				if((CollisionGroupToIgnore != 0) 
				   && (lseg.GetBody().GetCollisionShape().GetCollisionGroup() == CollisionGroupToIgnore)) {
					continue;
				}
				
				Vertex_Base vert0 = lseg.GetPrevVert();
				Vertex_Base vert1 = lseg.GetNextVert();
				double body_inflation = lseg.GetBody().GetCollisionShape().GetRadius();
				// rr is the squared reach (query radius plus body radius), compared with the
				// squared distance d0 so that the reject needs no square root.
				double rr = r+body_inflation;
				rr *= rr;

				vec2 p0 = vert0.GetPos();
				vec2 p1 = vert1.GetPos();
				
				vec2 v = p0.To(p1);
				double d = v.Len();
				v.Scale(1.0/d);
				vec2 n = v.Perp();

				double qp_x = x - p0.x;
				double qp_y = y - p0.y;
				
				// d0 is the squared distance from p0 to the query; d1 below is the query's
				// projection onto the unit direction v, running from 0 at p0 to d at p1.
				double d0 = qp_x*qp_x + qp_y*qp_y;
				if(d0 == 0) {
					//query is robot pos is coincident with vert
					continue;
				}

				double d1 = qp_x*v.x + qp_y*v.y;

				// Points past p1 add nothing from this segment.
				if(d < d1) {
					//After segment, ignore
					continue;
				}
				if(d1 < 0) {
					//Before segment
					if(vert0.GetFeatureType() == GeomHelper.GEOMETRYFEATURE_CONVEXVERT) {
						// Before p0, a corner point is added only for a convex start vertex, and
						// only when the query also lies behind the previous segment, judged by a
						// negative dot product with the vector from p0 to that segment's start.
						Lineseg prev_lseg = vert0.GetPrevSeg();
						vec2 q = prev_lseg.GetPrevVert().GetPos();
						vec2 b = p0.To(q);
				
						double qb = qp_x*b.x + qp_y*b.y;
						if(qb < 0) {
							if(rr < d0) {
								continue;
							}
							
							// The result sits on the inflated circle around p0, one body radius
							// out along the unit vector toward the query; true is passed in this
							// vertex case and false in the segment case below.
							double D = Math.Sqrt(d0);
							
							qp_x = qp_x / D;
							qp_y = qp_y / D;
							
							QueryResult_Point qr = new QueryResult_Point(vert0.GetBody(),p0.x + qp_x*body_inflation,p0.y + qp_y*body_inflation, true);
							results.Add(qr);
							//hit endpt
						} else {
							continue;
						}
					}
				} else {
					//On segment
					double dn = qp_x*n.x + qp_y*n.y;
					// dn is the signed distance along n; points behind the segment or farther than
					// r plus the body radius are dropped. Example: segment (0,0) to (10,0), query
					// 3 units out on the n side at 4 along it, r 2, body radius 1: d1 is 4 and dn
					// is 3, which is not above 3, so the point 4 along the segment and 1 unit out
					// along n is added.
					if(dn < 0) {
						continue;
					}
					if(r+body_inflation < dn) {
						continue;
					}
					
					QueryResult_Point qr = new QueryResult_Point(lseg.GetBody(),p0.x + d1*v.x + n.x*body_inflation,p0.y + d1*v.y + n.y*body_inflation, false);
					results.Add(qr);
				}
			}
			
			// The list holds one entry per segment or corner that passed, may be empty, and is in
			// grid order rather than sorted by distance.
			return results;
		}
		//------------------------------------------------------------------------------------------------------
		
		//------------------------------------------------------------------------------------------------------
		public bool CalculateClosestPointOnInflatedSurfaceOLD3(vec2 result, uint CollisionGroupToIgnore, vec2 query_pos, double query_radius) {
			// Pushes a copy of the query position out of all nearby inflated surfaces in repeated
			// steps and writes it to result; the candidate segments are looked up once around the
			// start position and reused as q moves.
			vec2 q = query_pos.Clone();
			
			List<Lineseg> nearby_segs = queryGrid_segs.GetNearbyFeatures(q.x - query_radius, q.y - query_radius, q.x + query_radius, q.y + query_radius);
			
			//Pretty much every x multi-iterates... some stable iteration? Or projection algorithm
			int numIterations = 8;
			for(int i = 0; i<numIterations; i++) {
				double closest_d = -1;
				vec2 closest_n = new vec2(0,0);
				
				// The step fraction grows linearly from 0.1 on the first pass to 1.0 on the
				// eighth; the second pass uses 0.1 + 0.9·1/7 ≈ 0.229.
				double mult = 0.1 + 0.9*((double)i/(numIterations-1));
				
				for(int j = 0; j<nearby_segs.Count; j++) {
					Lineseg lseg = nearby_segs[j];

					if((CollisionGroupToIgnore != 0) 
					   && (lseg.GetBody().GetCollisionShape().GetCollisionGroup() == CollisionGroupToIgnore)) {
						continue;
					}
					
					Vertex_Base vert0 = lseg.GetPrevVert();
					Vertex_Base vert1 = lseg.GetNextVert();
					double body_inflation = lseg.GetBody().GetCollisionShape().GetRadius();
					double rr = query_radius+body_inflation;
					rr *= rr;
					
					vec2 p0 = vert0.GetPos();
					vec2 p1 = vert1.GetPos();
					
					vec2 v = p0.To(p1);
					double d = v.Len();
					v.Scale(1.0/d);
					vec2 n = v.Perp();
					
					double qp_x = q.x - p0.x;
					double qp_y = q.y - p0.y;	
					
					double d0 = qp_x*qp_x + qp_y*qp_y;
					
					if(d0 == 0) {
						//query is robot pos is coincident with vert
						continue;
					}
					
					double d1 = qp_x*v.x + qp_y*v.y;
					
					if(d < d1) {
						//After segment, ignore
						continue;
					}
					
					if(d1 < 0) { //Before segment
						if(vert0.GetFeatureType() == GeomHelper.GEOMETRYFEATURE_CONVEXVERT) {
							Lineseg prev_lseg = vert0.GetPrevSeg();
							vec2 q_prev = prev_lseg.GetPrevVert().GetPos();
							vec2 b = p0.To(q_prev);
							
							double qb = qp_x*b.x + qp_y*b.y;
							if(qb < 0) {
								if(rr < d0) {
									continue; //No overlap
								}
								
								double D = Math.Sqrt(d0);
								qp_x *= 1/D;
								qp_y *= 1/D;
								
								double d_test = (query_radius + body_inflation - D);
								
								// Each pass keeps only the deepest overlap, the largest d_test,
								// together with its push direction; closest_d starts at -1, so a
								// slightly negative depth can be recorded, but only a positive one
								// moves q.
								if(closest_d < d_test) {
									closest_d = d_test;
									closest_n.x = qp_x;
									closest_n.y = qp_y;
								}
								
								//hit endpt
							} else {
								continue;
							}
						}
					} else {
						//On segment
						double d_ = qp_x*n.x + qp_y*n.y;
						if(d_ < 0) {
							continue;
						}
						
						// The on-segment case has no upper distance check; a point far out gives a
						// negative d_test, which never causes a push.
						double d_test = (query_radius + body_inflation - d_);
						
						if(closest_d < d_test) {
							closest_d = d_test;
							closest_n.x = n.x;
							closest_n.y = n.y;
						}
					}
				}
				
				// A pass with no positive depth ends the loop early; the method returns true
				// whether or not q moved.
				if(0 < closest_d) {
					q.x += closest_d * mult * closest_n.x;
					q.y += closest_d * mult * closest_n.y;
				} else {
					break;
				}
			}
			
			result.Copy (q);
			return true;
		}
		//------------------------------------------------------------------------------------------------------
		public bool CalculateClosestPointOnInflatedSurface(vec2 result, uint CollisionGroupToIgnore, vec2 query_pos, double query_radius) {
			// Same search as the stepped version above, but each pass moves q by the full depth of
			// its deepest overlap, and the result reports whether any move happened.
			vec2 q = query_pos.Clone();
			
			List<Lineseg> nearby_segs = queryGrid_segs.GetNearbyFeatures(q.x - query_radius, q.y - query_radius, q.x + query_radius, q.y + query_radius);
			
			//Pretty much every x multi-iterates... some stable iteration? Or projection algorithm
			int numIterations = 8;
			// Counts the passes that actually moved q; zero means the query cleared every
			// candidate surface and result is just a copy of query_pos.
			int numActualIterations = 0;
			for(int i = 0; i<numIterations; i++) {
				double closest_d = -1;
				vec2 closest_n = new vec2(0,0);
				
				for(int j = 0; j<nearby_segs.Count; j++) {
					Lineseg lseg = nearby_segs[j];

					if((CollisionGroupToIgnore != 0) 
					   && (lseg.GetBody().GetCollisionShape().GetCollisionGroup() == CollisionGroupToIgnore)) {
						continue;
					}
					
					Vertex_Base vert0 = lseg.GetPrevVert();
					Vertex_Base vert1 = lseg.GetNextVert();
					double body_inflation = lseg.GetBody().GetCollisionShape().GetRadius();
					double rr = query_radius+body_inflation;
					rr *= rr;
					
					vec2 p0 = vert0.GetPos();
					vec2 p1 = vert1.GetPos();
					
					vec2 v = p0.To(p1);
					double d = v.Len();
					v.Scale(1.0/d);
					vec2 n = v.Perp();
					
					double qp_x = q.x - p0.x;
					double qp_y = q.y - p0.y;	
					
					double d0 = qp_x*qp_x + qp_y*qp_y;
					
					if(d0 == 0) {
						//query is robot pos is coincident with vert
						continue;
					}
					
					double d1 = qp_x*v.x + qp_y*v.y;
					
					if(d < d1) {
						//After segment, ignore
						continue;
					}
					
					if(d1 < 0) { //Before segment
						if(vert0.GetFeatureType() == GeomHelper.GEOMETRYFEATURE_CONVEXVERT) {
							Lineseg prev_lseg = vert0.GetPrevSeg();
							vec2 q_prev = prev_lseg.GetPrevVert().GetPos();
							vec2 b = p0.To(q_prev);
							
							double qb = qp_x*b.x + qp_y*b.y;
							if(qb < 0) {
								if(rr < d0) {
									continue; //No overlap
								}
								
								double D = Math.Sqrt(d0);
								qp_x *= 1/D;
								qp_y *= 1/D;
								
								double d_test = (query_radius + body_inflation - D);
								
								if(closest_d < d_test) {
									closest_d = d_test;
									closest_n.x = qp_x;
									closest_n.y = qp_y;
								}
								
								//hit endpt
							} else {
								continue;
							}
						}
					} else {
						//On segment
						double d_ = qp_x*n.x + qp_y*n.y;
						if(d_ < 0) {
							continue;
						}
						
						double d_test = (query_radius + body_inflation - d_);
						
						if(closest_d < d_test) {
							closest_d = d_test;
							closest_n.x = n.x;
							closest_n.y = n.y;
						}
					}
				}
				
				// Example with one segment: a point 1.5 in front of it, query radius 1, body
				// radius 1 gives d_test 0.5, so q moves 0.5 along n to distance 2. The next pass
				// gets d_test 0, which is not positive, so the loop stops after one move and true
				// is returned.
				if(0 < closest_d) {
					q.x += closest_d * closest_n.x;
					q.y += closest_d * closest_n.y;
					numActualIterations++;
				} else {
					break;
				}
			}
			
			result.Copy (q);
			if(numActualIterations == 0) {
				return false;
			} else {
				return true;
			}
		}
		//------------------------------------------------------------------------------------------------------
		public bool CalculateClosestPointOnInflatedSurfaceOLD(vec2 result, uint CollisionGroupToIgnore, vec2 query_pos, double query_radius) {
			// Variant that pushes q out of each overlapping surface as soon as it is found, in
			// list order, instead of picking the deepest overlap per pass.
			vec2 q = query_pos.Clone();
			
			List<Lineseg> nearby_segs = queryGrid_segs.GetNearbyFeatures(q.x - query_radius, q.y - query_radius, q.x + query_radius, q.y + query_radius);
			
			//Pretty much every x multi-iterates... some stable iteration? Or projection algorithm
			int numIterations = 8;
			// Overlaps shallower than 0.5 are ignored, so q can be left up to that far inside a
			// surface; a full pass with no push of at least 0.5 ends the loop.
			double d_limit = 0.5;
			
			for(int i = 0; i<numIterations; i++) {
				
				bool did_break = false;
				
				for(int j = 0; j<nearby_segs.Count; j++) {
					Lineseg lseg = nearby_segs[j];

					if((CollisionGroupToIgnore != 0) 
					   && (lseg.GetBody().GetCollisionShape().GetCollisionGroup() == CollisionGroupToIgnore)) {
						continue;
					}
					
					Vertex_Base vert0 = lseg.GetPrevVert();
					Vertex_Base vert1 = lseg.GetNextVert();
					double body_inflation = lseg.GetBody().GetCollisionShape().GetRadius();
					double rr = query_radius+body_inflation;
					rr *= rr;
					
					vec2 p0 = vert0.GetPos();
					vec2 p1 = vert1.GetPos();
					
					vec2 v = p0.To(p1);
					double d = v.Len();
					v.Scale(1.0/d);
					vec2 n = v.Perp();
					
					double qp_x = q.x - p0.x;
					double qp_y = q.y - p0.y;	
					
					double d0 = qp_x*qp_x + qp_y*qp_y;
					
					if(d0 == 0) {
						//query is robot pos is coincident with vert
						continue;
					}
					
					double d1 = qp_x*v.x + qp_y*v.y;
					
					if(d < d1) {
						//After segment, ignore
						continue;
					}
					
					if(d1 < 0) { //Before segment
						if(vert0.GetFeatureType() == GeomHelper.GEOMETRYFEATURE_CONVEXVERT) {
							Lineseg prev_lseg = vert0.GetPrevSeg();
							vec2 q_prev = prev_lseg.GetPrevVert().GetPos();
							vec2 b = p0.To(q_prev);
							
							double qb = qp_x*b.x + qp_y*b.y;
							if(qb < 0) {
								if(rr < d0) {
									continue; //No overlap
								}
								
								double D = Math.Sqrt(d0);
								qp_x *= 1/D;
								qp_y *= 1/D;
								
								double d_test = (query_radius + body_inflation - D);
								
								if(d_test < d_limit) {
									continue;
								} else {
									q.x += qp_x * d_test;
									q.y += qp_y * d_test;
									did_break = true;
								}
								//hit endpt
							} else {
								continue;
							}
						}
					} else {
						//On segment
						double d_ = qp_x*n.x + qp_y*n.y;
						if(d_ < 0) {
							continue;
						}
						
						double d_test = (query_radius + body_inflation - d_);
						
						if(d_test < d_limit) {
							continue;
						} else {
							q.x += n.x * d_test;
							q.y += n.y * d_test;
							did_break = true;
						}
					}
				}
				
				if(did_break == false) {
					break;
				}
			}
			
			// Returns true in every case, whether q moved or not.
			result.Copy (q);
			return true;
		}
		//------------------------------------------------------------------------------------------------------
		
		//List of all geometry assets in the collision system
		public void AddShape (CollisionShape poly) {
			
			// UIDs come from a counter starting at 0; the warning is printed if the list size and
			// the counter disagree after the add.
			poly.SetUID(shapeUID);
			shapeList.Add (poly);
			shapeUID++;
			
			if(shapeList.Count != shapeUID) {
				Console.WriteLine("WARNING! CollisionSystem.AddShape() has an out-of-sync shapeList: " + shapeList.Count + "," + shapeUID);
			}
		}
		//------------------------------------------------------------------------------------------------------
		public void AddBody_Static (Body bod) {
			
			// The body's UID is its index in the static list when added; the static and dynamic
			// lists each count from 0, so a static body and a dynamic body can share a UID.
			bod.SetUID(static_bodyList.Count);
			static_bodyList.Add (bod);
		}
		//------------------------------------------------------------------------------------------------------
		public void AddBody_Dynamic (Body bod) {
			
			bod.SetUID(dynamic_bodyList.Count);
			dynamic_bodyList.Add (bod);
		}
		//------------------------------------------------------------------------------------------------------
		public void AddRope (DynRope r) {
			
			// Same counter scheme as AddShape, checked against ropeList.
			r.SetUID(ropeUID);
			ropeList.Add (r);
			ropeUID++;
			
			if(ropeList.Count != ropeUID) {
				Console.WriteLine("WARNING! CollisionSystem.AddRope() has an out-of-sync shapeList: " + ropeList.Count + "," + ropeUID);
			}
		}
		//------------------------------------------------------------------------------------------------------
		public void Draw (SimpleRenderer rend) {
			
			// Drawing order is the grids (only when the flag is set), then ropes, static bodies
			// and dynamic bodies.
			if(isDrawRigidGrid) {
				convexGrid.Draw(rend);
				nonconvexGrid.Draw(rend);
			}
			
			//Draw ropes
			for(int i = 0; i<ropeList.Count; i++) {
				DynRope r = ropeList[i];
				r.Draw(rend, isDrawRopeDebug);
			}
			
			//Draw static bodies
			for (int i=0; i<static_bodyList.Count; i++) {
				Body bod = static_bodyList [i];
				bod.Draw (rend, isDrawAABBs);
			}
			
			//Draw dynamic bodies
			for (int i=0; i<dynamic_bodyList.Count; i++) {
				Body bod = dynamic_bodyList [i];
				bod.Draw (rend, isDrawAABBs);
			}
		}
		//------------------------------------------------------------------------------------------------------
    }
}
