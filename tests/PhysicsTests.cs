/*
 * Tests the physics engine in two ways. PhysicsTests opens App_PhysicsTest or
 * App_ThicknessSolverTest windows through FormDriver. It steps the simulation only while the mouse
 * is held, and reads bodies from the Metaphysics in the window's private sim field.
 * PhysicsEngineTests builds a bare Metaphysics and loads a scene by calling LoadTestScene plus its
 * name through reflection. It then ticks that scene against a renderer on an offscreen bitmap.
 * Other tests build constraints, DOFs and collision shapes by hand, set private fields through
 * reflection, and check one rule at a time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

using TestApp.math;
using TestApp.simpleFramework;
using TestApp.simulation;
using TestApp.simulation.collision.collisionshape;
using TestApp.simulation.collision.geometryfeature;
using TestApp.simulation.dynamics.body;
using TestApp.simulation.dynamics.constraint;
using TestApp.simulation.dynamics.constraint.frictionconstraint;
using TestApp.simulation.dynamics.dof;
using TestApp.simulation.dynamics.particle;
using TestApp.simulation.dynamics.solver;
using TestApp.simulation.dynamics.constraint.configurationofdof;
using TestApp.simulation.dynamics.constraint.configurationtarget;
using TestApp.simulation.dynamics.constraint.configurationtarget.region1d;
using TestApp.simulation.dynamics.constraint.frame;
using TestApp.simulation.dynamics.constraintgeometry;
using TestApp.simulation.dynamics.constraintgeometry.pathsegment;
using TestApp.temp;
using Xunit;

namespace TestApp.Tests
{
	public class PhysicsTests
	{
		/// <summary>
		/// Each name becomes one case of EverySceneOpensAndSteps.
		/// </summary>
		public static IEnumerable<object[]> Scenes(){
			foreach( string s in new[]{ "", "BOXES", "WALKER", "ROPE", "OMDC", "INFLATION", "CAPSULE", "CAPSTRESS", "FRICTION", "NEWFRIC",
				"CIRCLES", "HOBOS", "CC", "POP", "BELT1", "BELTCREEP", "MOREBELT", "POB", "POB2", "ROPEBELT", "ROPEBELT2", "B", "C",
				"INFTEST", "CCE", "F", "CCG", "CCH", "CCI", "CCJ" } ){
				yield return new object[]{ s };
			}
		}

		static FormDriver Open( string scene ){
			FormDriver d = new FormDriver( new App_PhysicsTest( scene ) );
			// Puts the mouse at the centre first, so mouse-driven tools start from (400, 300).
			d.Move( 400, 300 );
			return d;
		}

		// The mouse held runs the simulation (Caps Lock does too, but a test cannot set it).
		static void Run( FormDriver d, int frames ){
			d.input.HandleMouseDown( d.form, new MouseEventArgs( MouseButtons.Left, 1, 0, 0, 0 ) );
			// Each frame paints once, and the simulation steps during a frame only while the
			// button is held.
			d.Frame( frames );
			d.input.HandleMouseUp( d.form, new MouseEventArgs( MouseButtons.Left, 1, 0, 0, 0 ) );
		}

		static Metaphysics Sim( FormDriver d ){ return (Metaphysics)d.Field( "sim" ); }
		/// <summary>
		/// AClickDropsABoxThatLands keeps this list and sees the added box appear in it, so it is
		/// the system's own list.
		/// </summary>
		static List<Body> Bodies( Metaphysics sim ){ return sim.GetCollisionSystem().HACKY_GET_DYNAMIC_BODIES(); }
		static vec2 Pos( Body b ){ return b.GetDOF().GetPos(); }

		static bool Drawn( Bitmap b, int x0, int y0, int x1, int y1 ){
			// The top-right pixel is taken as the background; the scan covers the half-open box
			// [x0, x1) by [y0, y1) and stops at the first pixel that differs.
			Color bg = b.GetPixel( 799, 0 );
			for( int x=x0; x<x1; x++ ){
				for( int y=y0; y<y1; y++ ){
					if( b.GetPixel( x, y ) != bg ){ return true; }
				}
			}
			return false;
		}

		[Theory]
		[MemberData( nameof( Scenes ) )]
		public void EverySceneOpensAndSteps( string scene ){
			FormDriver d = Open( scene );
			Run( d, 60 );
			foreach( Body b in Bodies( Sim( d ) ) ){
				vec2 p = Pos( b );
				Assert.False( double.IsNaN( p.x ) || double.IsNaN( p.y ), scene );
				// Each position must be a number and lie within 100 px of the 800x600 view.
				Assert.InRange( p.x, -100, 900 );
				Assert.InRange( p.y, -100, 700 );
			}
		}

		[Fact]
		public void FrozenUntilTheMouseIsHeld(){
			FormDriver d = Open( "CC" );
			Body c = Bodies( Sim( d ) )[0];
			d.Frame( 30 );
			// Thirty painted frames without the mouse held leave the body at y = 200, to 6 places.
			Assert.Equal( 200, Pos( c ).y, 6 );
			// character and walls drawn, the timing lines below the room only while stepping
			Assert.True( Drawn( d.screen, 190, 190, 210, 210 ) );
			Assert.True( Drawn( d.screen, 300, 455, 310, 465 ) );
			Assert.False( Drawn( d.screen, 10, 512, 200, 550 ) );
			Run( d, 30 );
			// Larger y is lower on screen, so the body has fallen.
			Assert.True( Pos( c ).y > 210 );
			Assert.True( Drawn( d.screen, 10, 512, 200, 550 ) );
		}

		[Fact]
		public void ZGrabsTheNearestParticleAndDragsIt(){
			FormDriver d = Open( "" );
			Run( d, 100 );
			d.KeyDown( Keys.Z );
			d.Move( 400, 300 );
			// With Z held and the mouse at (400, 300), thirty stepped frames must pull body 0 to
			// within 60 px of the mouse.
			Run( d, 30 );
			d.KeyUp( Keys.Z );
			Body c = Bodies( Sim( d ) )[0];
			Assert.True( Pos( c ).To( new vec2( 400, 300 ) ).Len() < 60, Pos( c ).x + "," + Pos( c ).y );
		}

		[Fact]
		public void XPushesParticleZeroByTheMouseVelocity(){
			// a is an untouched copy of the same scene, kept for comparison.
			FormDriver a = Open( "CC" ), b = Open( "CC" );
			Run( a, 100 ); Run( b, 100 );
			b.KeyDown( Keys.X );
			// The button stays down through the loop, so each of the 5 frames steps b while the
			// mouse moves 20 px right per frame.
			b.input.HandleMouseDown( b.form, new MouseEventArgs( MouseButtons.Left, 1, 0, 0, 0 ) );
			for( int i=1; i<=5; i++ ){ b.Move( 400 + 20*i, 300 ); b.Frame(); }
			b.KeyUp( Keys.X );
			// Both scenes then have 110 steps: b has 100 + 5 + 5 and a has 100 + 10.
			Run( b, 5 ); Run( a, 10 );
			Assert.True( Pos( Bodies( Sim( b ) )[0] ).x > Pos( Bodies( Sim( a ) )[0] ).x + 10 );
		}

		[Fact]
		public void AClickDropsABoxThatLands(){
			FormDriver d = Open( "CC" );
			List<Body> bodies = Bodies( Sim( d ) );
			d.KeyDown( Keys.A );
			// Down leaves the button held, so the 300 frames below all step the scene that has the
			// new box.
			d.Down( 400, 100 );
			d.KeyUp( Keys.A );
			d.Frame( 300 );
			d.Up();
			Assert.Equal( 2, bodies.Count );
			vec2 p = Pos( bodies[1] );
			// The box falls straight down: x is 400 to 0 places, and it rests between y 440 and
			// 460.
			Assert.Equal( 400, p.x, 0 );
			Assert.InRange( p.y, 440, 460 );
		}

		[Fact]
		public void KeysOneAndTwoSetTheWalkersSpeed(){
			FormDriver d = Open( "WALKER" );
			// Reads the first walker controller from the private dList field.
			TestBipedDriver_BlindTrajectory w = ((List<TestBipedDriver_BlindTrajectory>)d.Field( "dList" ))[0];
			Body pelvis = Bodies( Sim( d ) )[0];
			Run( d, 100 );
			double x0 = Pos( pelvis ).x;
			d.KeyDown( Keys.D2 );
			Run( d, 200 );
			// Holding D2 gives speed 0.15, and holding D1 later gives 0.10.
			Assert.Equal( 0.15, w.GetSpeed(), 6 );
			Run( d, 200 );
			d.KeyUp( Keys.D2 );
			Assert.True( Pos( pelvis ).x > x0 + 100, x0 + " " + Pos( pelvis ).x );
			d.KeyDown( Keys.D1 );
			Run( d, 50 );
			Assert.Equal( 0.10, w.GetSpeed(), 6 );
		}

		// the default scene runs controller K; H and J cast their ray away from the closest point on the inflated surface,
		// which lies on the body's far side from the ground
		[Theory]
		[InlineData( "" )]
		[InlineData( "CCH" )]
		[InlineData( "CCJ" )]
		public void ControllersKHAndJWalkAndJump( string scene ){
			FormDriver d = Open( scene );
			Body c = Bodies( Sim( d ) )[0];
			Run( d, 100 );
			vec2 rest = Pos( c );
			d.KeyDown( Keys.Right );
			Run( d, 40 );
			d.KeyUp( Keys.Right );
			// Holding Right for 40 frames must carry the body more than 20 px right.
			Assert.True( Pos( c ).x > rest.x + 20 );
			Run( d, 60 );
			double floor = Pos( c ).y;
			d.KeyDown( Keys.C );
			Run( d, 10 );
			d.KeyUp( Keys.C );
			// Ten frames with C held must lift the body more than 10 px above the floor it stood
			// on.
			Assert.True( Pos( c ).y < floor - 10 );
			Run( d, 150 );
			// After 150 more frames it must be back within 20 px of that floor.
			Assert.InRange( Pos( c ).y, floor - 20, floor + 20 );
		}

		// Middle edge of the solved offset lines, from the two intersections.
		static double MiddleEdge( vec2 p0, vec2 p1, vec2 p2, vec2 p3, double r0, double r1, double r2 ){
			// For each edge p[i] to p[i+1], e[i] is its unit direction and q[i] is p[i] moved by
			// r[i] along the perpendicular, so line i is q[i] + t·e[i].
			vec2[] p = { p0, p1, p2, p3 };
			double[] r = { r0, r1, r2 };
			vec2[] e = new vec2[3], q = new vec2[3];
			for( int i=0; i<3; i++ ){
				e[i] = p[i].To( p[i+1] ); e[i].Normalize();
				vec2 n = e[i].Perp();
				q[i] = new vec2( p[i].x + r[i]*n.x, p[i].y + r[i]*n.y );
			}
			Func<int,int,vec2> cross = ( i, j ) => {
				// Solves for the t at which line i meets line j; the divisor is zero when the two
				// lines are parallel.
				double t = q[i].To( q[j] ).PerpDot( e[j] ) / e[i].PerpDot( e[j] );
				return new vec2( q[i].x + t*e[i].x, q[i].y + t*e[i].y );
			};
			return cross( 1, 0 ).To( cross( 1, 2 ) ).Dot( e[1] );
		}

		[Fact]
		public void ThicknessSolverKeepsTheMiddleEdgeAtLeast20(){
			FormDriver d = new FormDriver( new App_ThicknessSolverTest() );
			// V and Z, pressed with the mouse at two points, place the fixture's corner points.
			d.Move( 400, 300 ); d.Press( Keys.V );
			d.Move( 100, 300 ); d.Press( Keys.Z );
			d.KeyDown( Keys.W ); d.Frame( 100 ); d.KeyUp( Keys.W );
			d.KeyDown( Keys.A ); d.Frame( 100 ); d.KeyUp( Keys.A );
			d.Frame();
			Func<string,double> f = n => (double)d.Field( n );
			// These are the targets that holding W and then A for 100 frames each leaves.
			Assert.Equal( 82, f( "targ1" ) );
			Assert.Equal( 4, f( "targ2" ) );
			vec2 p0 = (vec2)d.Field( "p0" ), p3 = (vec2)d.Field( "p3" );
			Assert.Equal( 400, p0.x ); Assert.Equal( 300, p3.y );
			// The solver has pulled r1 below its target of 82, so that the middle edge comes out
			// at 20, to 3 places.
			Assert.True( f( "r1" ) < 82 );
			Assert.Equal( 20, MiddleEdge( p0, (vec2)d.Field( "p1" ), (vec2)d.Field( "p2" ), p3, f( "r0" ), f( "r1" ), f( "r2" ) ), 3 );
			// an edge already longer than 20 keeps the targets
			d.Press( Keys.S );
			d.Move( 400, 100 ); d.Press( Keys.V );
			d.Move( 100, 100 ); d.Press( Keys.Z );
			// Rebuilt at y = 100, the middle edge is already longer than 20, so r1 stays at its
			// target.
			Assert.Equal( f( "targ1" ), f( "r1" ) );
		}
	}

	// The rules the engine rests on, each through a scene loaded as the window loads it.
	public class PhysicsEngineTests
	{
		static Metaphysics Load( string scene ){
			Metaphysics sim = new Metaphysics();
			// GetMethod finds public methods only, and the empty name picks LoadTestScene itself;
			// the one argument is passed as null.
			typeof( Metaphysics ).GetMethod( "LoadTestScene" + scene ).Invoke( sim, new object[]{ null } );
			return sim;
		}

		static List<Body> Bodies( Metaphysics sim ){ return sim.GetCollisionSystem().HACKY_GET_DYNAMIC_BODIES(); }
		static vec2 Pos( Body b ){ return b.GetDOF().GetPos(); }

		static object Get( object o, string name ){
			return o.GetType().GetField( name, BindingFlags.NonPublic | BindingFlags.Instance ).GetValue( o );
		}

		/// <summary>
		/// One renderer and one bitmap serve all n steps, and each step is given 1000.
		/// </summary>
		static void Tick( Metaphysics sim, int n ){
			SimpleRenderer rend = new SimpleRenderer();
			using( Bitmap b = new Bitmap( 800, 600 ) )
			using( Graphics g = Graphics.FromImage( b ) ){
				rend.Clear( g );
				for( int i=0; i<n; i++ ){ sim.Tick( rend, 1000 ); }
			}
		}

		[Fact]
		public void ContactKeepsAStackOnTheFloor(){
			Metaphysics sim = Load( "HOBOS" );
			Tick( sim, 400 );
			List<Body> boxes = Bodies( sim );
			for( int i=0; i<boxes.Count; i++ ){
				vec2 p = Pos( boxes[i] );
				// The allowed band rises with each box: box 0 lies in 440..454, box 1 in 424..439,
				// box 2 in 408..424.
				Assert.InRange( p.y, 440 - 16*i, 454 - 15*i );
				Assert.InRange( p.x, 90, 110 );
			}
		}

		[Fact]
		public void FrictionHoldsOnASlopeAndASlidBoxStaysWhereItStops(){
			Metaphysics sim = Load( "FRICTION" );
			Tick( sim, 300 );
			List<Body> boxes = Bodies( sim );
			vec2 held = Pos( boxes[0] );
			Tick( sim, 200 );
			// After 300 ticks to settle, 200 more must move box 0 less than 1 px.
			Assert.True( Pos( boxes[0] ).To( held ).Len() < 1 );

			sim = Load( "INFTEST" );
			sim.TEMP_AddBox( 640, 520 );
			Body box = Bodies( sim )[0];
			Tick( sim, 200 );
			double x0 = Pos( box ).x;
			for( int i=0; i<30; i++ ){
				// Sets the particle velocity to (10, 0) before each of 30 single ticks, which
				// slides the box right.
				sim.TEMP_HandleInput_ParticleVel( 10, 0 );
				Tick( sim, 1 );
			}
			Tick( sim, 30 );
			double slid = Pos( box ).x;
			Assert.True( slid > x0 + 15 );
			Tick( sim, 200 );
			// After 200 more ticks the box must still be where it stopped, to 1 decimal place.
			Assert.Equal( slid, Pos( box ).x, 1 );
		}

		[Fact]
		public void FrictionReanchorsAfterASlip(){
			var dofs = new ConfigurationOfDOF_Distance_Directed( new DOF_Kinematic( 0, 0, 0 ), new DOF_Kinematic( 5, 0, 0 ), 0, 0, 0, 0, 1, 0 );
			var friction = new FrictionConstraint_Stationary( dofs );
			var contact = new CollisionConstraint( null, null, null, null, friction );
			BindingFlags f = BindingFlags.NonPublic | BindingFlags.Instance;
			// Puts the contact in its colliding, slipping state with a stale motor target of 100.
			typeof( CollisionConstraint ).GetField( "wasColliding", f ).SetValue( contact, true );
			typeof( FrictionConstraint_Stationary ).GetField( "isSlipping", f ).SetValue( friction, true );
			typeof( FrictionConstraint_Stationary ).GetField( "motor_targ", f ).SetValue( friction, 100.0 );
			contact.UpdateTangentController();
			// Updating the tangent controller must move the target to the current state of the two
			// DOFs.
			Assert.Equal( dofs.CalcCurrentState(), (double)Get( friction, "motor_targ" ) );
		}

		[Fact]
		public void ARopeWrapsAroundTheCave(){
			Metaphysics sim = Load( "ROPE" );
			object rope = ((IList)Get( sim.GetDynamicsSystem(), "ropeList" ))[0];
			// The rope starts with two nodes and gains more as it wraps.
			Assert.Equal( 2, ((IList)Get( rope, "nodeList" )).Count );
			Tick( sim, 200 );
			Assert.True( ((IList)Get( rope, "nodeList" )).Count > 2 );
		}

		[Fact]
		public void ABeltCarriesWhatLiesOnIt(){
			Metaphysics sim = Load( "BELT1" );
			Body box = Bodies( sim )[0];
			Tick( sim, 40 );
			vec2 landed = Pos( box );
			// After 40 ticks the box has landed on the belt.
			Assert.InRange( landed.y, 180, 210 );
			Tick( sim, 40 );
			// the top run goes from (404,208) to (252,208)
			Assert.True( Pos( box ).x < landed.x - 20 );
		}

		[Fact]
		public void APointStaysOnItsPath(){
			Metaphysics sim = Load( "POP" );
			// Takes the first point-on-path constraint from the dynamics system's private popList.
			Constraint_PointOnPath pop = (Constraint_PointOnPath)((IList)Get( sim.GetDynamicsSystem(), "popList" ))[0];
			var a = (TestApp.simulation.dynamics.dof.DOF)Get( pop, "dof1" );
			var b = (TestApp.simulation.dynamics.dof.DOF)Get( pop, "dof2" );
			vec2 r = (vec2)Get( pop, "r1" );
			ConstraintGeometry path = (ConstraintGeometry)Get( pop, "geom" );
			double start = 0, last = 0;
			for( int i=0; i<6; i++ ){
				Tick( sim, 50 );
				vec2 w = a.LocalToGlobal( r.x, r.y );
				vec2 l = b.GlobalToLocal( w.x, w.y );
				// Carries the point r1, fixed on dof1, into dof2's frame, then into the solver
				// frame the path is queried in.
				vec2 p = b.TransformPosition_SolverToBone( l.x, l.y );
				QueryResult_PointOnPath q = path.PointOnPathQuery( p );
				// The point must be within 2 px of its closest point on the path at each of the
				// six samples, 50 ticks apart.
				Assert.True( q.position.To( p ).Len() < 2 );
				if( i == 0 ){ start = q.distance; }
				last = q.distance;
			}
			// the motor moves it along the path
			Assert.True( Math.Abs( last - start ) > 5 );
		}

		[Fact]
		public void AMotorReachesItsTarget(){
			Metaphysics sim = new Metaphysics();
			Body[] b = new Body[2];
			for( int i=0; i<2; i++ ){
				CollisionPolygon poly = new CollisionPolygon( new List<vec2>(), 0.0 );
				poly.AddCircle( new vec2( 0, 0 ), 4.0 );
				// Two circle bodies at x = 300 and x = 400, so they start 100 apart.
				b[i] = sim.MakeAndAddDynamicStickBody( 20.0, poly, 300 + 100*i, 200, 1.0, false );
			}
			ConfigurationOfDOF_Distance_Undirected dist = new ConfigurationOfDOF_Distance_Undirected( b[0].GetDOF(), b[1].GetDOF(), 0, 0, 0, 0 );
			sim.GetDynamicsSystem().AddConstraint( new Constraint_PairDOF( dist, new ConfigurationTarget_Motor( new State1D_Linear( 40.0 ), 1.0 ) ) );
			Assert.Equal( 100, dist.CalcCurrentState(), 3 );
			Tick( sim, 60 );
			// After 60 ticks the motor has brought the distance to 40, to 1 place.
			Assert.Equal( 40, dist.CalcCurrentState(), 1 );
		}

		[Fact]
		public void EachSegmentsBoxCoversItsEndsBesideAnAddedCircle(){
			CollisionPolygon poly = new CollisionPolygon( new List<vec2>{ new vec2( -10, -10 ), new vec2( 10, -10 ), new vec2( 10, 10 ), new vec2( -10, 10 ) }, 2.0 );
			poly.AddCircle( new vec2( 0, 0 ), 4.0 );
			Action covered = () => {
				foreach( Lineseg s in poly.GetLinesegs() ){
					// Each segment's bounding box must hold both of its end vertices, after
					// InitCollisionData and again after the static move.
					Assert.True( s.GetAABB().TestPoint( s.GetPrevVert().GetPos() ) );
					Assert.True( s.GetAABB().TestPoint( s.GetNextVert().GetPos() ) );
				}
			};
			poly.InitCollisionData( new vec2( 100, 100 ), 0.0, null );
			covered();
			poly.UpdateCollisionGeometry_Static( new vec2( 200, 100 ), 0.0 );
			covered();
		}

		[Fact]
		public void TheAxialStateReadsTheCommittedAxis(){
			Particle a = new Particle( 0, 0, 1.0 ), b = new Particle( 20, 0, 1.0 );
			// A 20-long stick from (0, 0) to (20, 0).
			DOF_Stick frame = new DOF_Stick( a, b, new StickConstraint( a, b, 20.0 ) );
			var axial = new ConfigurationOfDOF_Axial( new DOF_Kinematic( 0, 0, 0 ), new DOF_Kinematic( 10, 0, 0 ), frame, 0, 0, 0, 0, 1, 0 );
			// the solver has turned the frame a quarter turn, the committed pose has not moved
			b.t.x = 0; b.t.y = 20;
			// The state must still be read along the original x axis.
			Assert.Equal( -10, axial.CalcCurrentState(), 6 );
		}

		[Fact]
		public void AConstraintFillsTheJacobianSlotAtItsOffset(){
			JMap other = new JMap( 1, 2 );
			JMap[] maps = { other, null, null };
			// Filling at offset 2 must write slot 2 and leave slot 0 the same instance.
			new AngularFreedom( new DOF_Kinematic( 0, 0, 0 ), 0.5 ).FillAndBufferJacMaps( maps, 2 );
			Assert.Same( other, maps[0] );
			Assert.NotNull( maps[2] );
		}

		[Fact]
		public void APointOnACornerOfAPathGetsAUnitTangent(){
			var corner = new PathSegment_Vertex( new vec2( 5, 5 ), new vec2( 1, 0 ), new vec2( 0, 1 ), 0 );
			var result = new QueryResult_PathSegment();
			// The query point is the corner itself, where the distance to the path is zero; the
			// tangent must still have length 1.
			Assert.True( corner.CalcClosestPointInfo( result, new vec2( 5, 5 ) ) );
			Assert.Equal( 1, result.GetTangent().Len(), 6 );
		}
	}
}
