/*
 * Runs a 2D physics test bed by pairing one dynamics system with one collision system and driving
 * both in a fixed per-frame order. Tick updates controllers, pre-integrates particles, resolves
 * rigid-body collision against the dynamics system, solves constraints, handles rope collision,
 * post-integrates, then clears per-tick state and readies the collision system for queries. It
 * times the collision and solve phases and draws the results on screen. Most of the code builds
 * test scenes. Each scene parses vertex strings into static wall polygons attached to a kinematic
 * DOF. It then adds dynamic bodies, each made of two particles joined by a stick, whose DOF
 * carries a collision shape registered with both systems.
 */
using System;
using System.Collections.Generic;

using vec2 = TestApp.math.vec2;

using TestApp.simulation.dynamics.body;
using TestApp.simulation.dynamics.constraint;
using TestApp.simulation.dynamics.constraint.configurationofdof;
using TestApp.simulation.dynamics.constraint.configurationtarget;
using TestApp.simulation.dynamics.constraint.configurationtarget.region1d;
using TestApp.simulation.dynamics.constraintgeometry;
using TestApp.simulation.dynamics.dof;
using TestApp.simulation.dynamics.dynrope;
using TestApp.simulation.dynamics.particle;

using TestApp.simulation.collision;
using TestApp.simulation.collision.collisionshape;
using TestApp.simulation.collision.sweptpolygon;

using TestApp.temp;

using TestApp.simpleFramework;



namespace TestApp.simulation
{
    /// <summary>
    /// Shapes, bodies and ropes are registered with colsys, and particles, sticks, DOFs,
    /// constraints, controllers and belts with dynsys. A single Body object ties a dynsys-owned DOF
    /// to a colsys-owned shape.
    /// </summary>
    public class Metaphysics
    {
	    /// <summary>
	    /// Created once in the constructor and never replaced. Tick, Draw, the getters and every
	    /// scene loader all work on this same instance.
	    /// </summary>
	    private dynamics.DynamicsSystem dynsys;
	    /// <summary>
	    /// Paired with dynsys for the object's lifetime. Tick hands dynsys to it for rigid-body
	    /// collision, so the two must be the systems the scene bodies were added to.
	    /// </summary>
	    private collision.CollisionSystem colsys;
	
	    public Metaphysics()
	    {
		    dynsys = new dynamics.DynamicsSystem();
		    colsys = new collision.CollisionSystem();
	    }
	
	    /// <summary>
	    /// Character controllers receive this whole object in their constructors, so they reach the
	    /// dynamics system through this getter rather than holding their own.
	    /// </summary>
	    public dynamics.DynamicsSystem GetDynamicsSystem()
	    {
		    return dynsys;
	    }
	
	    /// <summary>
	    /// Same pairing as the dynamics getter. The collision system returned here is the one
	    /// PrepareForQueries readies at the end of each Tick.
	    /// </summary>
	    public collision.CollisionSystem GetCollisionSystem()
	    {
		    return colsys;
	    }

        // ------------------- INPUT ---------------------------

	    public void TEMP_HandleInput_ParticleVel(double x, double y)
	    {
		    // Input calls go straight to dynsys with no checks here, so any range handling for x
		    // and y is whatever the dynamics system does.
		    dynsys.TEMP_HandleInput_ParticleVel(x,y);
	    }

	    public void TEMP_HandleInput_ParticlePos(double x, double y)
	    {
		    // Same pass-through as the velocity call above, with the values given as a position
		    // instead.
		    dynsys.TEMP_HandleInput_ParticlePos(x,y);
	    }
	
	    public int TEMP_HandleInput_GetClosestParticleIndex(double x, double y)
	    {
		    // The index comes back unchanged from dynsys. A caller is expected to pass it to
		    // TEMP_HandleInput_IndexedParticle to act on that particle.
		    return dynsys.TEMP_HandleInput_GetClosestParticleIndex(x,y);
	    }

	    public void TEMP_HandleInput_IndexedParticle(int i, double x, double y, double vx, double vy)
	    {
		    // Forwards an index together with a position and a velocity. Whether the index refers
		    // to a real particle is left to dynsys.
		    dynsys.TEMP_HandleInput_IndexedParticle(i,x,y,vx,vy);
	    }
        
        // ---------------- TICK -------------------

        public void Tick(SimpleRenderer rend, long tps)
        {
		    // Controllers run first, so any motor or limit target they change is already in place
		    // when SolveConstraints runs later in the same tick.
		    dynsys.UpdateControllers();
		    // Pre-integration opens the step and PostIntegrateParticles closes it. Collision and
		    // the constraint solve both run between the two and see the pre-integrated state.
		    dynsys.PreIntegrateParticles();

            // ----
		    long timenow_start_collisionbroad = System.Diagnostics.Stopwatch.GetTimestamp();

		    // dynsys is passed in here, the one call in Tick that links the two systems directly.
		    // It must come after pre-integration and before the solve.
		    colsys.RigidBodyCollision(dynsys);
		
		    // Stopwatch timestamps are raw ticks. They only become time once divided by the tick
		    // rate the caller supplies as tps.
		    long timenow_stop_collisionbroad = System.Diagnostics.Stopwatch.GetTimestamp();
		    // The tick difference is cast to double before dividing. For example, 30000 ticks at
		    // tps = 10,000,000 gives 0.003 s, or 3 ms. A tps of 0 makes the division produce
		    // infinity or NaN, which is then printed.
		    double dt_collisionbroad_clk = ((double)timenow_stop_collisionbroad - (double)timenow_start_collisionbroad);
		    double dt_collisionbroad_sec = dt_collisionbroad_clk / (double) tps;
		    double dt_collisionbroad_millis = dt_collisionbroad_sec * 1000.0;

            // ----

		    long timenow_start_solve = System.Diagnostics.Stopwatch.GetTimestamp();

		    // The count returned by the solve is used only for the on-screen line below. Nothing
		    // else in Tick depends on it.
		    int nSolved = dynsys.SolveConstraints();

		    long timenow_stop_solve = System.Diagnostics.Stopwatch.GetTimestamp();
		    // Same conversion as the collision timing: ticks divided by tps, then multiplied by
		    // 1000 to give milliseconds.
		    double dt_solve_clk = ((double)timenow_stop_solve - (double)timenow_start_solve);
		    double dt_solve_sec = dt_solve_clk / (double) tps;
		    double dt_solve_millis = dt_solve_sec * 1000.0;
		
		    // Read after the solve, so it reports the collision count as it stands after this
		    // tick's rigid-body pass and solve.
		    int nColChk = dynsys.GetCollisionCount();

		    // The three debug lines sit at x = 10 and y = 510, 525 and 540, 15 units apart. The
		    // millisecond values are printed with default double formatting and no rounding.
		    rend.DrawString(10, 510.0, "     collision: " + dt_collisionbroad_millis);
		    rend.DrawString(10, 525.0, "         solve: " + dt_solve_millis);
		    rend.DrawString(10, 540.0, "# colcon: " + nColChk + " .. # solved: " + nSolved);

            // ----

		    colsys.RopeCollision();
		
		    // Post-integration comes after both the solve and rope collision, so both of them act
		    // on the state before it is finalised.
		    dynsys.PostIntegrateParticles();

		    // Staleness is updated and transient constraints are cleared only after everything
		    // else in the step has used them.
		    dynsys.UpdateCollisionStaleness();
		    dynsys.ClearTransientConstraints();

            // Runs last in the tick. Anything that queries colsys between ticks therefore sees
            // data prepared after this tick's post-integration and cleanup.
            colsys.PrepareForQueries();
        }
        
        
        // ------------------- RENDER ------------------

        public void Draw(SimpleRenderer rend, SimpleInput input)
        {
		    // colsys draws before dynsys. If the renderer paints in call order, dynamics drawing
		    // appears over collision drawing. The input argument is not read here.
		    colsys.Draw(rend);
		    dynsys.Draw(rend);
	    }


        // -------------- MISC TEST SCENES -------------------

	    public void AddRope(DynRope r)
	    {
		    // A rope must be known to both systems. colsys is the one Tick asks for RopeCollision,
		    // and dynsys registers it alongside its other objects.
		    colsys.AddRope(r);
		    dynsys.RegisterRope(r);
	    }

	    /// <summary>
	    /// Each polygon in the '#'-separated string becomes its own static body, and all of them
	    /// share the one DOF passed in. The inflation value is forwarded to every polygon, and
	    /// every wall body always gets a swept polygon.
	    /// </summary>
	    private void GenerateStaticGrapTestBodies(DOF staticDOF, double inflation, String str)
	    {
		    // The list order follows the order of the '#' pieces, so shapes and bodies are added
		    // in string order.
		    List<CollisionPolygon> list = GenerateGrapTestPolygon_List(str, inflation);
		    for(int i=0;i<list.Count;i++)
		    {
			    CollisionPolygon poly = list[i];
			    // The shape is added to colsys before the body that refers to it. Each dynamic
			    // builder below keeps this same order.
			    colsys.AddShape(poly);
			    colsys.AddBody_Static(new Body(staticDOF, poly, poly.GenerateSweptPolygon()));
		    }
	    }

	    private List<CollisionPolygon> GenerateGrapTestPolygon_List(String str, double prad)
	    {
		    // Each '#' piece yields exactly one polygon. A string with no '#' gives one polygon,
		    // and "a#b" gives two.
		    String[] strs = str.Split('#');
		    List<CollisionPolygon> outList = new List<CollisionPolygon>();
		
		    for(int i=0;i<strs.Length;i++)
		    {
			    String str_i = strs[i];
			    // The same inflation value is applied to every polygon parsed from this string.
			    outList.Add(GenerateGrapTestPolygon(str_i, prad));
		    }
		    return outList;
	    }

	    /// <summary>
	    /// Parses one polygon's vertices and passes prad straight through as the CollisionPolygon's
	    /// second constructor argument.
	    /// </summary>
	    private CollisionPolygon GenerateGrapTestPolygon(String polyStr, double prad)
	    {
		    List<vec2> vlist = GenerateVertListFromString(polyStr);

		    CollisionPolygon poly = new CollisionPolygon(vlist, prad);

		    return poly;
	    }

	    private List<vec2> GenerateVertListFromString(String polyStr)
	    {
		    // '!' separates vertices and ',' separates x from y. For example, "620,20!620,460"
		    // gives two vertices.
		    String[] parsedstrs = polyStr.Split('!');
		    List<vec2> vlist = new List<vec2>();
		    for(int i=0;i<parsedstrs.Length;i++)
		    {
			    String s = parsedstrs[i];
			    String[] pair = s.Split(',');
			    // A piece that does not split into exactly two parts is skipped with a console
			    // message, so "1,2,3" and an empty piece add no vertex. An empty input string
			    // therefore prints one message and returns an empty list; the circle scenes start
			    // from that empty list and then add circles.
			    if(pair.Length==2)
			    {
				    // Invariant culture means '.' is always the decimal separator, whatever the
				    // machine's locale. Text that is not a number makes Double.Parse throw, and
				    // that exception is not caught here.
				    vec2 v = new vec2(Double.Parse(pair[0], System.Globalization.CultureInfo.InvariantCulture), Double.Parse(pair[1], System.Globalization.CultureInfo.InvariantCulture));
				    // Every vertex is shifted by (-320, -240), so the strings are written around
				    // the point (320, 240). For example, "620,20" becomes (300, -220) and
				    // "320,240" becomes (0, 0).
				    v.x -= 320.0;
				    v.y -= 240.0;
				    vlist.Add(v);
			    }else System.Console.WriteLine("GenerateVertListFromString has a problem string: " + pair.Length);			
		    }
		    return vlist;
	    }

	    /// <summary>
	    /// Turns a point given in the DOF's solver space into a point relative to the DOF's solver
	    /// position and orientation. The point is first mapped to global coordinates, then the
	    /// DOF's transform is undone. The ropes use the result as their anchor.
	    /// </summary>
	    private vec2 GenerateRigidLocalPosFromSolverspacePos(DOF dof, vec2 r)
	    {
		    vec2 point = dof.LocalToGlobal_Solver(r.x, r.y);

            // Uses the same DOF's solver position and orientation as the mapping above, so the two
            // steps are undone against a single consistent pose.
            point = GeomHelper.UnTransformVert(dof.GetPos_Solver(), dof.GetOrn_Solver(), point);

		    return point;
	    }
	
	    /// <summary>
	    /// Places two particles of the given mass slen apart on a horizontal line through (x, y).
	    /// For example, slen 100 at (200, 330) puts them at (150, 330) and (250, 330). The order
	    /// matters: each constructor below takes the objects made before it.
	    /// </summary>
	    private Body MakeAndAddDynamicStickBody(double slen, String polystr, double x, double y, double Mass, bool collidesWithRope)
	    {
		    Particle p0 = new Particle(x-0.5*slen, y, Mass);
		    dynsys.AddParticle(p0);
		    Particle p1 = new Particle(x+0.5*slen, y, Mass);
		    dynsys.AddParticle(p1);

		    // The stick holds the two particles at the same distance slen they were created with,
		    // so it starts out already satisfied.
		    StickConstraint stick = new StickConstraint(p0, p1, slen);
		    dynsys.AddStick(stick);

		    DOF_Stick dof = new DOF_Stick(p0,p1,stick);
		    dynsys.AddDOF(dof);



		    // The shape is built with zero inflation. Inflated bodies go through the _Inflated
		    // builder instead.
		    CollisionPolygon poly = GenerateGrapTestPolygon(polystr, 0.0);
		    colsys.AddShape(poly);

		    SweptPolygon swept = null;

		    // Only bodies flagged to collide with ropes get a swept polygon. Otherwise the Body is
		    // built with null in that slot.
		    if(collidesWithRope)
			    swept = poly.GenerateSweptPolygon();



		    Body body = new Body(dof, poly, swept);
		    // The body is added to the dynamic list, unlike wall bodies, which use AddBody_Static
		    // with the kinematic DOF.
		    colsys.AddBody_Dynamic(body);
		    return body;
	    }
	
	    /// <summary>
	    /// The only public body builder in this class. It follows the same particle, stick, DOF and
	    /// body order, but takes an already built shape. The shape is registered here, and its
	    /// swept polygon is made only when collidesWithRope is true.
	    /// </summary>
	    public Body MakeAndAddDynamicStickBody(double slen, CollisionShape poly, double x, double y, double Mass, bool collidesWithRope)
	    {
		    Particle p0 = new Particle(x-0.5*slen, y, Mass);
		    dynsys.AddParticle(p0);
		    Particle p1 = new Particle(x+0.5*slen, y, Mass);
		    dynsys.AddParticle(p1);

		    StickConstraint stick = new StickConstraint(p0, p1, slen);
		    dynsys.AddStick(stick);

		    DOF_Stick dof = new DOF_Stick(p0,p1,stick);
		    dynsys.AddDOF(dof);



		    colsys.AddShape(poly);

		    SweptPolygon swept = null;

		    if(collidesWithRope)
			    swept = poly.GenerateSweptPolygon();



		    Body body = new Body(dof, poly, swept);
		    colsys.AddBody_Dynamic(body);
		    return body;
	    }
	
	    /// <summary>
	    /// Same construction as the string overload, except that the inflation is passed to the
	    /// polygon and a swept polygon is always generated. There is no rope flag.
	    /// </summary>
	    private Body MakeAndAddDynamicStickBody_Inflated(double slen, String polystr, double inflation, double x, double y, double Mass)
	    {
		    Particle p0 = new Particle(x-0.5*slen, y, Mass);
		    dynsys.AddParticle(p0);
		    Particle p1 = new Particle(x+0.5*slen, y, Mass);
		    dynsys.AddParticle(p1);

		    StickConstraint stick = new StickConstraint(p0, p1, slen);
		    dynsys.AddStick(stick);

		    DOF_Stick dof = new DOF_Stick(p0,p1,stick);
		    dynsys.AddDOF(dof);



		    CollisionPolygon poly = GenerateGrapTestPolygon(polystr, inflation);
		    colsys.AddShape(poly);

		    Body body = new Body(dof, poly, poly.GenerateSweptPolygon());
		    colsys.AddBody_Dynamic(body);
		    return body;
	    }
        
	    /// <summary>
	    /// Builds a 48 by 12 rectangle around (320, 240). After the parser's shift its corners are
	    /// (-24, -6) to (24, 6), centred on the body's origin.
	    /// </summary>
	    public void TEMP_AddBox(double x, double y)
	    {		
		    double bx=320.0;
		    double by=240.0;
		    double hx=24.0;
		    double hy=6.0;

		    double Mass=65.0; // too big and the physics can't solve right due to the extreme velocities and "shock" colfeedback
		
		    double x0 = bx-hx;
		    double x1 = bx+hx;
		    double y0 = by-hy;
		    double y1 = by+hy;
		    // With whole-number coordinates the string is "296,234!296,246!344,246!344,234". The
		    // corners run (x0,y0), (x0,y1), (x1,y1), (x1,y0).
		    String polystr = "" + x0 + "," + y0 + "!" + x0 + "," + y1 + "!" + x1 + "," + y1 + "!" + x1 + "," + y0;

		    // The value named Mass lands in the slen slot, so the stick is 65 long and each
		    // particle gets mass 1.0.
		    Body b = MakeAndAddDynamicStickBody(Mass, polystr, x,y, 1.0, false);
	    }

	    /// <summary>
	    /// Builds five columns of 20 boxes inside a rectangular wall running from 20 to 620 in x
	    /// and 20 to 460 in y.
	    /// </summary>
	    public void LoadTestSceneBOXES(App_PhysicsTest app)
	    {
		    double bx=320.0;
		    double by=240.0;
		    String wallstr = "620,20!620,460!20,460!20,20";
		    // Every scene creates its own kinematic DOF at (320, 240) with orientation 0 and adds
		    // it to dynsys before any wall refers to it.
		    DOF staticDOF = new DOF_Kinematic(bx,by, 0.0);
		    dynsys.AddDOF(staticDOF);

		    GenerateStaticGrapTestBodies(staticDOF, 0.0, wallstr);

		    double hx=24.0;
		    double hy=6.0;

		    double Mass=65.0; // too big and the physics can't solve right due to the extreme velocities and "shock" colfeedback

		    int num = 20;
		    for(int i=0;i<num;i++)
		    {
			    Random r = new Random();
			    double offset = r.NextDouble();
			    double gx = 100.0;
			    // Rows are hy * 3.5 = 21 apart. i = 0 gives y = 435 and i = 19 gives 435 - 399 =
			    // 36, so each column reaches the top area of the wall.
			    double gy = 435.0 - (double)i*(hy*3.5);

			    double x0 = bx-hx;
			    double x1 = bx+hx;
			    double y0 = by-hy;
			    double y1 = by+hy;

			    String polystr = "" + x0 + "," + y0 + "!" + x0 + "," + y1 + "!" + x1 + "," + y1 + "!" + x1 + "," + y0;

			    // As in TEMP_AddBox, the value named Mass is passed as the stick length, so the
			    // stick is 65 long with particle mass 1.0.
			    Body b = MakeAndAddDynamicStickBody(Mass, polystr, gx,gy, 1.0, false);
		    }

		    num = 20;
		    for(int i=0;i<num;i++)
		    {
			    Random r = new Random();
			    double offset = r.NextDouble();
			    // The columns are hx * 4 = 96 apart. This one starts at x = 196 plus up to 4 units
			    // of jitter, since NextDouble returns a value in [0, 1).
			    double gx = 100.0 + hx*4.0 + offset*4.0;
			    double gy = 435.0 - (double)i*(hy*3.5);

			    double x0 = bx-hx;
			    double x1 = bx+hx;
			    double y0 = by-hy;
			    double y1 = by+hy;

			    String polystr = "" + x0 + "," + y0 + "!" + x0 + "," + y1 + "!" + x1 + "," + y1 + "!" + x1 + "," + y0;

			    Body b = MakeAndAddDynamicStickBody(Mass, polystr, gx,gy, 1.0, false);
		    }

		    num = 20;
		    for(int i=0;i<num;i++)
		    {
			    Random r = new Random();
			    double offset = r.NextDouble();
			    // The third column sits at x = 100 + 192 = 292, with the same jitter of up to 4
			    // units.
			    double gx = 100.0 + hx*8.0 + offset*4.0;
			    double gy = 435.0 - (double)i*(hy*3.5);

			    double x0 = bx-hx;
			    double x1 = bx+hx;
			    double y0 = by-hy;
			    double y1 = by+hy;

			    String polystr = "" + x0 + "," + y0 + "!" + x0 + "," + y1 + "!" + x1 + "," + y1 + "!" + x1 + "," + y0;

			    Body b = MakeAndAddDynamicStickBody(Mass, polystr, gx,gy, 1.0, false);
		    }

		    num = 20;
		    for(int i=0;i<num;i++)
		    {
			    Random r = new Random();
			    double offset = r.NextDouble();
			    // The fourth column sits at x = 100 + 288 = 388.
			    double gx = 100.0 + hx*12.0 + offset*4.0;
			    double gy = 435.0 - (double)i*(hy*3.5);

			    double x0 = bx-hx;
			    double x1 = bx+hx;
			    double y0 = by-hy;
			    double y1 = by+hy;

			    String polystr = "" + x0 + "," + y0 + "!" + x0 + "," + y1 + "!" + x1 + "," + y1 + "!" + x1 + "," + y0;

			    Body b = MakeAndAddDynamicStickBody(Mass, polystr, gx,gy, 1.0, false);
		    }

		    num = 20;
		    for(int i=0;i<num;i++)
		    {
			    Random r = new Random();
			    double offset = r.NextDouble();
			    // The fifth column sits at x = 100 + 384 = 484.
			    double gx = 100.0 + hx*16.0 + offset*4.0;
			    double gy = 435.0 - (double)i*(hy*3.5);

			    double x0 = bx-hx;
			    double x1 = bx+hx;
			    double y0 = by-hy;
			    double y1 = by+hy;

			    String polystr = "" + x0 + "," + y0 + "!" + x0 + "," + y1 + "!" + x1 + "," + y1 + "!" + x1 + "," + y0;

			    Body b = MakeAndAddDynamicStickBody(Mass, polystr, gx,gy, 1.0, false);
		    }
	    }

	    /// <summary>
	    /// Builds walls, a walker at (100, 300), and ten triangles stacked 40 apart at x = 400,
	    /// from y = 435 up to y = 75.
	    /// </summary>
	    public void LoadTestSceneWALKER(App_PhysicsTest app)
	    {
		    double bx=320.0;
		    double by=240.0;
		    String wallstr = "620,20!620,460!20,460!20,20";
		    DOF staticDOF = new DOF_Kinematic(bx,by, 0.0);
		    dynsys.AddDOF(staticDOF);
		    GenerateStaticGrapTestBodies(staticDOF, 0.0, wallstr);

		    MakeTestWalker(app, 100.0, 300.0);

		    double hx=24.0;
		    double hy=6.0;

		    double Mass=65.0; // too big and the physics can't solve right due to the extreme velocities and "shock" colfeedback

		    int num = 10;
		    for(int i=0;i<num;i++)
		    {
			    Random r = new Random();
			    double offset = r.NextDouble();
			    double gx = 400.0;
			    // i = 9 gives 435 - 360 = 75, the highest triangle.
			    double gy = 435 - i*40;

			    double x0 = bx-hx;
			    double x1 = bx+hx;
			    double y0 = by-hy;
			    double y1 = by+hy;
			    // The triangle becomes (0, -12), (-41, 8) and (41, 7) after the shift. The box
			    // corner values computed just above are not part of this string.
			    String polystr = "320,228!279,248!361,247";

			    // The value named Mass is passed as the stick length, as in the box scenes, giving
			    // triangles on 65-long sticks.
			    Body b = MakeAndAddDynamicStickBody(Mass, polystr, gx,gy, 1.0, false);
		    }
	    }

	    /// <summary>
	    /// Builds seven stick bodies: men_p, and for each side three bodies (_f, _f_f and _f_t). It
	    /// joins them with distance constraints, adds motor and limit constraints on two directed
	    /// measures and one orientation per side, and hands the foot controllers to a driver.
	    /// </summary>
	    private void MakeTestWalker(App_PhysicsTest app, double x, double y)
	    {
		    String men_p_str = "341,230!298,230!299,250!341,250";
		    String men_f_str = "345,245.5!344,236.5!296.5,235.5!298,243";
		    String men_t_str = "293,257!346,257!334,224!297,240";

		    double men_p_len = 65.0;

		    // men_p has a 65-long stick with particle mass 2. The other sticks use 50, or
		    // men_p_len + 10 = 75 for the _t bodies.
		    Body men_p = MakeAndAddDynamicStickBody(men_p_len,men_p_str, x, y, 2.0, false);
		    Body men_lf = MakeAndAddDynamicStickBody(50.0, men_f_str, x-50.0, y+25.0, 1.0, false);
		    Body men_lf_f = MakeAndAddDynamicStickBody(50.0, men_f_str, x-50.0, y+75.0, 1.0, false);
		    Body men_lf_t = MakeAndAddDynamicStickBody(men_p_len + 10.0, men_t_str, x-20.0, y+80.0, 2.0, false);
		
		    // The right-side bodies start at exactly the same positions as the left-side ones, so
		    // the two legs overlap at creation.
		    Body men_rf = MakeAndAddDynamicStickBody(50.0, men_f_str, x-50.0, y+25.0, 1.0, false);
		    Body men_rf_f = MakeAndAddDynamicStickBody(50.0, men_f_str, x-50.0, y+75.0, 1.0, false);
		    Body men_rf_t = MakeAndAddDynamicStickBody(men_p_len + 10.0, men_t_str, x-20.0, y+80.0, 2.0, false);
		
		
		    // One new group id is shared by all seven shapes. The same pattern appears in other
		    // scenes where bodies are built overlapping on purpose.
		    uint buddyGroup = GeomHelper.GetNewCollisionGroupUID();

		    men_p.GetCollisionShape().SetCollisionGroup(buddyGroup);
		    men_lf.GetCollisionShape().SetCollisionGroup(buddyGroup);
		    men_lf_f.GetCollisionShape().SetCollisionGroup(buddyGroup);
		    men_lf_t.GetCollisionShape().SetCollisionGroup(buddyGroup);
		    men_rf.GetCollisionShape().SetCollisionGroup(buddyGroup);
		    men_rf_f.GetCollisionShape().SetCollisionGroup(buddyGroup);
		    men_rf_t.GetCollisionShape().SetCollisionGroup(buddyGroup);




            // First joint: men_lf to men_p, with offset (0, 0) and bias (0.2, 0). The target is a
            // single point region at 0.0 used as a limit.
            vec2 liqOffset = new vec2(0.0, 0.0);
            vec2 liqBias = new vec2(0.2, 0.0);
		    ConfigurationOfDOF_Distance_Undirected distHipL = new ConfigurationOfDOF_Distance_Undirected(men_lf.GetDOF(),men_p.GetDOF(), liqOffset.x,liqOffset.y, liqBias.x,liqBias.y);
		    Region1D_Linear_Point dist_0 = new Region1D_Linear_Point(0.0);
		    ConfigurationTarget_Limit distLimit0 = new ConfigurationTarget_Limit(dist_0);
		    Constraint_PairDOF con0 = new Constraint_PairDOF(distHipL, distLimit0);
		    dynsys.AddConstraint(con0);

            vec2 fixoffset = new vec2(0.0, 0.0);
            vec2 fixbias = new vec2(1.0, 0.0);
		    // Second joint: men_lf_f to men_lf, with offset (0, 0) and bias (1, 0), also limited
		    // to the point 0.0.
		    ConfigurationOfDOF_Distance_Undirected distKneeL = new ConfigurationOfDOF_Distance_Undirected(men_lf_f.GetDOF(),men_lf.GetDOF(), fixoffset.x,fixoffset.y, fixbias.x,fixbias.y);
		    Region1D_Linear_Point dist_1 = new Region1D_Linear_Point(0.0);
		    ConfigurationTarget_Limit distLimit1 = new ConfigurationTarget_Limit(dist_1);
		    Constraint_PairDOF con1 = new Constraint_PairDOF(distKneeL, distLimit1);
		    dynsys.AddConstraint(con1);



            // Third joint: men_lf_t to men_lf_f. It is the only joint with a non-zero offset,
            // (0.3, -0.3).
            vec2 bfixoffset = new vec2(0.3, -0.3);
            vec2 bfixbias = new vec2(1.0, 0.0);
		    ConfigurationOfDOF_Distance_Undirected distFootL = new ConfigurationOfDOF_Distance_Undirected(men_lf_t.GetDOF(),men_lf_f.GetDOF(), bfixoffset.x,bfixoffset.y, bfixbias.x,bfixbias.y);
		    Region1D_Linear_Point dist_2 = new Region1D_Linear_Point(0.0);
		    ConfigurationTarget_Limit distLimit2 = new ConfigurationTarget_Limit(dist_2);
		    Constraint_PairDOF con2 = new Constraint_PairDOF(distFootL, distLimit2);
		    dynsys.AddConstraint(con2);



            // The two foot measures reuse the third joint's offset and the first joint's bias, and
            // are taken between men_lf_t and men_p.
            vec2 foot_L_offset = bfixoffset;
            vec2 foot_L_bias = liqBias;


            // The axis is scaled by 1 / 65 ≈ 0.01538. The second measure uses (-y, x) of this
            // axis, which is (0, 0.01538), perpendicular to the first.
            vec2 footAxis = new vec2(1.0 / men_p_len, 0.0);
		    ConfigurationOfDOF_Distance_Directed dirAngleFootL_UP = new ConfigurationOfDOF_Distance_Directed(men_lf_t.GetDOF(),men_p.GetDOF(), foot_L_offset.x,foot_L_offset.y, foot_L_bias.x,foot_L_bias.y, footAxis.x,footAxis.y);
		    ConfigurationOfDOF_Distance_Directed dirAngleFootL_FWD = new ConfigurationOfDOF_Distance_Directed(men_lf_t.GetDOF(),men_p.GetDOF(), foot_L_offset.x,foot_L_offset.y, foot_L_bias.x,foot_L_bias.y, -footAxis.y, footAxis.x);

		    // Each motor starts at its own default value: 0 for the first measure and 80 for the
		    // second. Both use 1.0 as the motor's second argument.
		    State1D_Linear sta_gmotor0 = new State1D_Linear(0.0);
		    State1D_Linear sta_gmotor1 = new State1D_Linear(80.0);
		    ConfigurationTarget_Motor gmotor0 = new ConfigurationTarget_Motor(sta_gmotor0, 1.0);
		    ConfigurationTarget_Motor gmotor1 = new ConfigurationTarget_Motor(sta_gmotor1, 1.0);

		    Constraint_PairDOF conFootAng_A0 = new Constraint_PairDOF(dirAngleFootL_UP, gmotor0);
		    Constraint_PairDOF conFootAng_B0 = new Constraint_PairDOF(dirAngleFootL_FWD, gmotor1);
		    dynsys.AddConstraint(conFootAng_A0);
		    dynsys.AddConstraint(conFootAng_B0);


		    // Limits are [-32, 32] for the first measure and [16, 80] for the second. The second
		    // motor's starting value of 80 sits at the top of its interval.
		    Region1D_Linear_Interval fanglts_g0 = new Region1D_Linear_Interval(-32.0, 32.0);
		    Region1D_Linear_Interval fanglts_g1 = new Region1D_Linear_Interval(16.0, 80.0);
		    ConfigurationTarget_Limit fanglts_glim0 = new ConfigurationTarget_Limit(fanglts_g0);
		    ConfigurationTarget_Limit fanglts_glim1 = new ConfigurationTarget_Limit(fanglts_g1);

		    // The motor and the limit constraints share the same configuration objects, so both
		    // act on one measured quantity each.
		    Constraint_PairDOF conFootAngLim_A0 = new Constraint_PairDOF(dirAngleFootL_UP, fanglts_glim0);
		    Constraint_PairDOF conFootAngLim_B0 = new Constraint_PairDOF(dirAngleFootL_FWD, fanglts_glim1);

		    dynsys.AddConstraint(conFootAngLim_A0);
		    dynsys.AddConstraint(conFootAngLim_B0);


		    // Each controller is given a motor, its matching limit and the same starting value the
		    // motor was built with. Adding them to dynsys makes UpdateControllers run them at the
		    // start of every Tick.
		    TestController contAngFoot_TEST = new TestController(gmotor0, fanglts_glim0, 0.0, false);
		    TestController contAngFoot_TEST_B = new TestController(gmotor1, fanglts_glim1, 80.0, false);
		    dynsys.AddController(contAngFoot_TEST);
		    dynsys.AddController(contAngFoot_TEST_B);




		    // Orientation between men_lf_t and men_p, driven by an angular motor with 10.0 as its
		    // second argument instead of 1.0.
		    ConfigurationOfDOF_Orn ornFootKneeL = new ConfigurationOfDOF_Orn(men_lf_t.GetDOF(),men_p.GetDOF());
		    State1D_Angular sta_gornKnee = new State1D_Angular(0.0);
		    ConfigurationTarget_Motor ornKnee0 = new ConfigurationTarget_Motor(sta_gornKnee, 10.0);
		    Constraint_PairDOF conOrnFootKneeL = new Constraint_PairDOF(ornFootKneeL, ornKnee0);
		    dynsys.AddConstraint(conOrnFootKneeL);

		    // This controller gets null for its limit and true for its last flag, unlike the two
		    // foot controllers.
		    TestController contOrnFootKnee_TEST = new TestController(ornKnee0, null, 0.0, true);
		    dynsys.AddController(contOrnFootKnee_TEST);






		    ////////////// R LEG COPY


		    vec2 r_liqOffset = new vec2(0.0, 0.0);
		    // The right leg repeats the left-leg setup constraint for constraint, using the men_rf
		    // bodies. Every offset, bias, target, interval and controller value matches the left
		    // side.
		    vec2 r_liqBias = new vec2(0.2, 0.0);
		    ConfigurationOfDOF_Distance_Undirected r_distHipL = new ConfigurationOfDOF_Distance_Undirected(men_rf.GetDOF(),men_p.GetDOF(), r_liqOffset.x,r_liqOffset.y, r_liqBias.x,r_liqBias.y);
		    Region1D_Linear_Point r_dist_0 = new Region1D_Linear_Point(0.0);
		    ConfigurationTarget_Limit r_distLimit0 = new ConfigurationTarget_Limit(r_dist_0);
		    Constraint_PairDOF r_con0 = new Constraint_PairDOF(r_distHipL, r_distLimit0);
		    dynsys.AddConstraint(r_con0);

		    vec2 r_fixoffset = new vec2(0.0, 0.0);
		    vec2 r_fixbias = new vec2(1.0, 0.0);
		    ConfigurationOfDOF_Distance_Undirected r_distKneeL = new ConfigurationOfDOF_Distance_Undirected(men_rf_f.GetDOF(),men_rf.GetDOF(), r_fixoffset.x,r_fixoffset.y, r_fixbias.x,r_fixbias.y);
		    Region1D_Linear_Point r_dist_1 = new Region1D_Linear_Point(0.0);
		    ConfigurationTarget_Limit r_distLimit1 = new ConfigurationTarget_Limit(r_dist_1);
		    Constraint_PairDOF r_con1 = new Constraint_PairDOF(r_distKneeL, r_distLimit1);
		    dynsys.AddConstraint(r_con1);



		    vec2 r_bfixoffset = new vec2(0.3, -0.3);
		    vec2 r_bfixbias = new vec2(1.0, 0.0);
		    ConfigurationOfDOF_Distance_Undirected r_distFootL = new ConfigurationOfDOF_Distance_Undirected(men_rf_t.GetDOF(),men_rf_f.GetDOF(), r_bfixoffset.x,r_bfixoffset.y, r_bfixbias.x,r_bfixbias.y);
		    Region1D_Linear_Point r_dist_2 = new Region1D_Linear_Point(0.0);
		    ConfigurationTarget_Limit r_distLimit2 = new ConfigurationTarget_Limit(r_dist_2);
		    Constraint_PairDOF r_con2 = new Constraint_PairDOF(r_distFootL, r_distLimit2);
		    dynsys.AddConstraint(r_con2);



		    vec2 r_foot_L_offset = r_bfixoffset;
            vec2 r_foot_L_bias = r_liqBias;





		    // Same 1 / 65 scaling as the left axis, with the same perpendicular second axis.
		    vec2 r_footAxis = new vec2(1.0 / men_p_len, 0.0);


		    ConfigurationOfDOF_Distance_Directed r_dirAngleFootL_UP = new ConfigurationOfDOF_Distance_Directed(men_rf_t.GetDOF(),men_p.GetDOF(), r_foot_L_offset.x,r_foot_L_offset.y, r_foot_L_bias.x,r_foot_L_bias.y, r_footAxis.x,r_footAxis.y);
		    ConfigurationOfDOF_Distance_Directed r_dirAngleFootL_FWD = new ConfigurationOfDOF_Distance_Directed(men_rf_t.GetDOF(),men_p.GetDOF(), r_foot_L_offset.x,r_foot_L_offset.y, r_foot_L_bias.x,r_foot_L_bias.y, -r_footAxis.y, r_footAxis.x);
		

		
		    State1D_Linear r_sta_gmotor0 = new State1D_Linear(0.0);
		    State1D_Linear r_sta_gmotor1 = new State1D_Linear(80.0);
		    ConfigurationTarget_Motor r_gmotor0 = new ConfigurationTarget_Motor(r_sta_gmotor0, 1.0);
		    ConfigurationTarget_Motor r_gmotor1 = new ConfigurationTarget_Motor(r_sta_gmotor1, 1.0);

		    Constraint_PairDOF r_conFootAng_A0 = new Constraint_PairDOF(r_dirAngleFootL_UP, r_gmotor0);
		    Constraint_PairDOF r_conFootAng_B0 = new Constraint_PairDOF(r_dirAngleFootL_FWD, r_gmotor1);
		    dynsys.AddConstraint(r_conFootAng_A0);
		    dynsys.AddConstraint(r_conFootAng_B0);


		    Region1D_Linear_Interval r_fanglts_g0 = new Region1D_Linear_Interval(-32.0, 32.0);
		    Region1D_Linear_Interval r_fanglts_g1 = new Region1D_Linear_Interval(16.0, 80.0);
		    ConfigurationTarget_Limit r_fanglts_glim0 = new ConfigurationTarget_Limit(r_fanglts_g0);
		    ConfigurationTarget_Limit r_fanglts_glim1 = new ConfigurationTarget_Limit(r_fanglts_g1);

		    Constraint_PairDOF r_conFootAngLim_A0 = new Constraint_PairDOF(r_dirAngleFootL_UP, r_fanglts_glim0);
		    Constraint_PairDOF r_conFootAngLim_B0 = new Constraint_PairDOF(r_dirAngleFootL_FWD, r_fanglts_glim1);

		    dynsys.AddConstraint(r_conFootAngLim_A0);
		    dynsys.AddConstraint(r_conFootAngLim_B0);

		    // Right-side controllers mirror the left ones with starting values 0 and 80 and their
		    // own limit objects.
		    TestController r_contAngFoot_TEST = new TestController(r_gmotor0, r_fanglts_glim0, 0.0, false);
		    TestController r_contAngFoot_TEST_B = new TestController(r_gmotor1, r_fanglts_glim1, 80.0, false);
		    dynsys.AddController(r_contAngFoot_TEST);
		    dynsys.AddController(r_contAngFoot_TEST_B);





		    ConfigurationOfDOF_Orn r_ornFootKneeL = new ConfigurationOfDOF_Orn(men_rf_t.GetDOF(),men_p.GetDOF());
		    State1D_Angular r_sta_gornKnee = new State1D_Angular(0.0);
		    ConfigurationTarget_Motor r_ornKnee0 = new ConfigurationTarget_Motor(r_sta_gornKnee, 10.0);
		    Constraint_PairDOF r_conOrnFootKneeL = new Constraint_PairDOF(r_ornFootKneeL, r_ornKnee0);
		    dynsys.AddConstraint(r_conOrnFootKneeL);

		    // The right-side orientation controller, again with a null limit and true as its last
		    // flag.
		    TestController r_contOrnFootKnee_TEST = new TestController(r_ornKnee0, null, 0.0, true);
		    dynsys.AddController(r_contOrnFootKnee_TEST);


		    ////////////////////////


		    TestBipedDriver_BlindTrajectory driver = new TestBipedDriver_BlindTrajectory(men_p, contAngFoot_TEST, contAngFoot_TEST_B,
			    r_contAngFoot_TEST, r_contAngFoot_TEST_B, 
			    new vec2(0.0, 64.0), new vec2(-16.0, 64.0), new vec2(-32.0, 64.0), 
			    new vec2(-16.0,32.0), 0.0);


		    // The driver was given men_p, the four foot controllers (left pair, then right pair),
		    // three vec2 values, another vec2 and 0.0. The orientation controllers are not passed
		    // to it. It is added to the app, not dynsys, so Tick does not call it.
		    app.AddDriver(driver);
	    }
	
	    /// <summary>
	    /// Builds an irregular single-polygon wall and two planks joined by a rope, then adds two
	    /// more boxes. Every dynamic body here is built with collidesWithRope true, so each carries
	    /// a swept polygon.
	    /// </summary>
	    public void LoadTestSceneROPE(App_PhysicsTest app)
	    {
		    double bx=320.0;
		    double by=240.0;
		    String wallstr = "617.95,34!628.95,281!607.95,380!543.95,351!522.95,377!595.95,411.95!575.95,465.95!500.95,464.95!428.95,428.95!423.95,354!395,372!397,432.95!313,447.95!260,391!308,340!284,329!230,396!254,430.95!203,452.95!139,447.95!144,390!120,383!112,409!63,412.95!46,360!108,331!107,306!43,334!28,313!43,159!117,148!117,206!145,233!194,241!232,207!210,174!186,204!137,196!131,117!76,128!55,97!61,23!380,6!388,37!479.95,10";
		    DOF staticDOF = new DOF_Kinematic(bx,by, 0.0);
		    dynsys.AddDOF(staticDOF);

		    GenerateStaticGrapTestBodies(staticDOF, 0.0, wallstr);

		
		    double gx = 100.0;
		    double gy = 100.0;

		    String polystr = "351,234!289,234!288,246!351,246";

		
		    // Both planks use a 100-long stick. The plank shape shifts to roughly x from -32 to 31
		    // and y from -6 to 6.
		    Body b0 = MakeAndAddDynamicStickBody(100.0, polystr, gx,gy, 1.0, true);
		
		
		    Body b1 = MakeAndAddDynamicStickBody(100.0, polystr, 400.0,80.0, 1.0, true);



		    // Rope anchors are given in solver space and converted with the DOF helper. They must
		    // be converted after the bodies exist, since the conversion reads each DOF's current
		    // pose.
		    vec2 r0local_solver = new vec2(0.65, 0.03);
		    vec2 r0local_rigid = GenerateRigidLocalPosFromSolverspacePos(b0.GetDOF(), r0local_solver);

		    vec2 r1local_solver = new vec2(0.75, 0.0);
		    vec2 r1local_rigid = GenerateRigidLocalPosFromSolverspacePos(b1.GetDOF(), r1local_solver);

		    // The rope links the two body DOFs at their converted anchors, with 300.0 as the last
		    // constructor argument. AddRope then registers it with both systems.
		    DynRope rope = new DynRope(b0.GetDOF(), r0local_rigid, b1.GetDOF(), r1local_rigid, 300.0);
		    AddRope(rope);





		    for(int i=0;i<2;i++)
		    {
			    String man_s_str = "335,231!302,231!302,259!336,259";
			    double man_s_len = 100.0;
			
			    // Two boxes at x = 200 and x = 275 (200 + i * 75), both at y = 200 with 100-long
			    // sticks.
			    Body man_s = MakeAndAddDynamicStickBody(man_s_len, man_s_str, 200.0+i*75.0, 200.0, 1.0, true);
		    }
	    }

	    /// <summary>
	    /// Places four concave outlines, each ending back near its starting corner, on 100-long
	    /// sticks at four spread-out positions inside the rectangular wall.
	    /// </summary>
	    public void LoadTestSceneOMDC(App_PhysicsTest app)
	    {
		    double bx=320.0;
		    double by=240.0;
		    String wallstr = "620,20!620,460!20,460!20,20";
		    DOF staticDOF = new DOF_Kinematic(bx,by, 0.0);
		    dynsys.AddDOF(staticDOF);

		    GenerateStaticGrapTestBodies(staticDOF, 0.0, wallstr);


		    String s1 = "381,191!258,190!260,316!383,317!382,192!341,237!342,281!292,284!289,233!341,236";
		    String s2 = "366,199!344,199!320,225!302,202!277,203!272,301!306,304!307,251!324,270!342,240!340,307!370,305";
		    String s3 = "352,216!261,217!260,320!391,320!392,117!353,118!353,287!291,288!292,248!354,245";
		    String s4 = "370,182!259,184!254,309!378,308!375,266!296,268!298,223!373,223";

		    Body b1 = MakeAndAddDynamicStickBody(100.0, s1, 100.0, 150.0, 1.0, false);
		    Body b2 = MakeAndAddDynamicStickBody(100.0, s2, 230.0, 200.0, 1.0, false);
		    Body b3 = MakeAndAddDynamicStickBody(100.0, s3, 360.0, 250.0, 1.0, false);
		    Body b4 = MakeAndAddDynamicStickBody(100.0, s4, 520.0, 200.0, 1.0, false);

	    }

	    /// <summary>
	    /// The walls are inflated by 32 while the box keeps inflation 0. A single 200 by 50 box
	    /// runs on a 200-long stick at (290, 250).
	    /// </summary>
	    public void LoadTestSceneINFLATION(App_PhysicsTest app)
	    {
		    double bx=320.0;
		    double by=240.0;
		    String wallstr = "776,56!772,568!612,568!436,300!312,572!24,580!28,24!788,12";
		    DOF staticDOF = new DOF_Kinematic(bx,by, 0.0);
		    dynsys.AddDOF(staticDOF);

		    GenerateStaticGrapTestBodies(staticDOF, 32.0, wallstr);




		    // The box corners are (bx ± 100, by ± 25), which become (±100, ±25) after the parser's
		    // shift.
		    String s1 = ""+(bx+100.0)+","+(by+25.0)+"!"+(bx+100.0)+","+(by-25.0)+"!"+(bx-100.0)+","+(by-25.0)+"!"+(bx-100.0)+","+(by+25.0);

		    Body b1 = MakeAndAddDynamicStickBody_Inflated(200.0, s1, 0.0, 290, 250.0, 1.0);

	    }

	    /// <summary>
	    /// Builds one body whose polygon has only two vertices: a 120-long segment with inflation
	    /// 24, on a 100-long stick with particle mass 10.
	    /// </summary>
	    public void LoadTestSceneCAPSULE(App_PhysicsTest app)
	    {
		    double bx=320.0;
		    double by=240.0;
		    String wallstr = "764,28!768,288!592,236!552,268!760,356!756,456!564,376!588,432!748,508!744,560!704,572!552,556!528,568!460,524!420,552!376,532!316,564!260,564!260,336!200,508!140,548!44,560!40,272!196,192!196,88!100,156!24,140!32,8!732,8";
		    DOF staticDOF = new DOF_Kinematic(bx,by, 0.0);
		    dynsys.AddDOF(staticDOF);

		    GenerateStaticGrapTestBodies(staticDOF, 0.0, wallstr);





		    // The two points (380, 240) and (260, 240) become (60, 0) and (-60, 0).
		    String s1 = ""+(bx+60.0)+","+(by)+"!"+(bx-60.0)+","+(by);
		    Body b1 = MakeAndAddDynamicStickBody_Inflated(100.0, s1, 24.0, 290, 250.0, 10.0);



		    // num sets how many smaller 60-long segment bodies are added in the loop below. With
		    // 0, none are.
		    int num = 0;

		    String s2 = ""+(bx+30.0)+","+(by)+"!"+(bx-30.0)+","+(by);

		    for(int i=0;i<num;i++)
		    {
			    Body b2 = MakeAndAddDynamicStickBody_Inflated(60.0, s2, 6.0, 490-i*17, 250.0-i*17, 1.0);
		    }
	    }

	    /// <summary>
	    /// Adds 7 columns of 12 segment bodies, 84 in total. Each is a 60-long segment with
	    /// inflation 6 on a 100-long stick.
	    /// </summary>
	    public void LoadTestSceneCAPSTRESS(App_PhysicsTest app)
	    {
		    double bx=320.0;
		    double by=240.0;
		    String wallstr = "772,32!776,188!668,208!656,236!748,268!784,344!764,516!708,548!632,536!552,552!524,528!488,548!372,552!364,484!324,564!284,560!224,560!136,536!76,552!52,576!12,544!16,288!228,172!188,144!16,200!20,12";
		    DOF staticDOF = new DOF_Kinematic(bx,by, 0.0);
		    dynsys.AddDOF(staticDOF);

		    GenerateStaticGrapTestBodies(staticDOF, 0.0, wallstr);





		    String s2 = ""+(bx+30.0)+","+(by)+"!"+(bx-30.0)+","+(by);

		    // Columns run from x = 120 to 720 in steps of 100. Rows go from y = 450 up to 450 - 11
		    // * 17 = 263.
		    for(int i=0;i<12;i++)
		    {
			    Body b2 = MakeAndAddDynamicStickBody_Inflated(100.0, s2, 6.0, 120, 450-i*17, 1.0);
		    }

		    for(int i=0;i<12;i++)
		    {
			    Body b2 = MakeAndAddDynamicStickBody_Inflated(100.0, s2, 6.0, 220, 450-i*17, 1.0);
		    }

		    for(int i=0;i<12;i++)
		    {
			    Body b2 = MakeAndAddDynamicStickBody_Inflated(100.0, s2, 6.0, 320, 450-i*17, 1.0);
		    }

		    for(int i=0;i<12;i++)
		    {
			    Body b2 = MakeAndAddDynamicStickBody_Inflated(100.0, s2, 6.0, 420, 450-i*17, 1.0);
		    }

		    for(int i=0;i<12;i++)
		    {
			    Body b2 = MakeAndAddDynamicStickBody_Inflated(100.0, s2, 6.0, 520, 450-i*17, 1.0);
		    }

		    for(int i=0;i<12;i++)
		    {
			    Body b2 = MakeAndAddDynamicStickBody_Inflated(100.0, s2, 6.0, 620, 450-i*17, 1.0);
		    }

		    for(int i=0;i<12;i++)
		    {
			    Body b2 = MakeAndAddDynamicStickBody_Inflated(100.0, s2, 6.0, 720, 450-i*17, 1.0);
		    }
	    }

	    /// <summary>
	    /// Ten identical 100 by 50 boxes are all created at (550, 150), with masses rising from 0.2
	    /// to 3.8 in steps of 0.4. The wall includes a long slope.
	    /// </summary>
	    public void LoadTestSceneFRICTION(App_PhysicsTest app)
	    {
		    double bx=320.0;
		    double by=240.0;
		    String wallstr = "768,52!768,292!96,580!16,580!24,12";
		    DOF staticDOF = new DOF_Kinematic(bx,by, 0.0);
		    dynsys.AddDOF(staticDOF);

		    GenerateStaticGrapTestBodies(staticDOF, 0.0, wallstr);






		    String s2 = ""+(bx+50.0)+","+(by+25.0)+"!"+(bx+50.0)+","+(by-25.0)+"!"+(bx-50.0)+","+(by-25.0)+"!"+(bx-50.0)+","+(by+25.0);

		    // The boxes start fully overlapped, and all of them share this one new group id.
		    uint g = GeomHelper.GetNewCollisionGroupUID();

		    List<Body> orderList = new List<Body>();

		    for(int i=0;i<10;i++)
		    {
			    Body b2 = MakeAndAddDynamicStickBody_Inflated(100.0, s2, 0.0, 550, 150, 0.2 + 0.4*i);
                b2.GetCollisionShape().SetCollisionGroup(g);
		    }
	    }

	    /// <summary>
	    /// Eight bodies, each built from an empty parsed polygon plus four circles of radius 16,
	    /// 24, 8 and 4. There is no swept polygon, so these bodies never get one.
	    /// </summary>
	    public void LoadTestSceneCIRCLES(App_PhysicsTest app)
	    {
		    double bx=320.0;
		    double by=240.0;
		    String wallstr = "776,16!784,560!692,568!652,540!584,540!548,512!484,512!436,476!380,476!376,436!288,436!320,404!248,404!192,432!180,400!164,432!8,436!20,16";
		    DOF staticDOF = new DOF_Kinematic(bx,by, 0.0);
		    dynsys.AddDOF(staticDOF);

		    GenerateStaticGrapTestBodies(staticDOF, 0.0, wallstr);





		    for(int i=0;i<8;i++)
		    {
			    // The empty string yields a polygon with no vertices, and the AddCircle calls then
			    // provide all of its geometry.
			    CollisionPolygon poly = GenerateGrapTestPolygon("", 0.0);
			    poly.AddCircle(new vec2(10.0, 10.0), 16.0);
			    poly.AddCircle(new vec2(-10.0, 20.0), 24.0);
			    poly.AddCircle(new vec2(-20.0, -10.0), 8.0);
			    poly.AddCircle(new vec2(0.0, 0.0), 4.0);
			    colsys.AddShape(poly);

			    double bslen = 75.0;



			    // Body i is centred at (150 + 40i, 100 + 20i), with its particles 37.5 to either
			    // side along the 75-long stick.
			    Particle b0 = new Particle(150 + i*40 - 0.5*bslen, 100 + i*20 , 1.0);
			    dynsys.AddParticle(b0);
			    Particle b1 = new Particle(150 + i*40 + 0.5*bslen, 100 + i*20 , 1.0);
			    dynsys.AddParticle(b1);

			    StickConstraint stick = new StickConstraint(b0, b1, bslen);
			    dynsys.AddStick(stick);

			    DOF_Stick dof = new DOF_Stick(b0,b1,stick);
			    dynsys.AddDOF(dof);



			    SweptPolygon swept = null;

			    Body body = new Body(dof, poly, swept);
			    colsys.AddBody_Dynamic(body);
		    }

	    }

	    /// <summary>
	    /// A single column of 12 boxes, the same as the first column of the BOXES scene, with stick
	    /// length 65 and mass 1.
	    /// </summary>
	    public void LoadTestSceneHOBOS(App_PhysicsTest app)
	    {
		    double bx=320.0;
		    double by=240.0;
		    String wallstr = "620,20!620,460!20,460!20,20";
		    DOF staticDOF = new DOF_Kinematic(bx,by, 0.0);
		    dynsys.AddDOF(staticDOF);

		    GenerateStaticGrapTestBodies(staticDOF, 0.0, wallstr);

		    double hx=24.0;
		    double hy=6.0;

		    double Mass=65.0; // too big and the physics can't solve right due to the extreme velocities and "shock" colfeedback

		    int num = 12;
		    for(int i=0;i<num;i++)
		    {
			    Random r = new Random();
			    double offset = r.NextDouble();
			    double gx = 100.0;
			    double gy = 435.0 - (double)i*(hy*3.5);

			    double x0 = bx-hx;
			    double x1 = bx+hx;
			    double y0 = by-hy;
			    double y1 = by+hy;

			    String polystr = "" + x0 + "," + y0 + "!" + x0 + "," + y1 + "!" + x1 + "," + y1 + "!" + x1 + "," + y0;

			    Body b = MakeAndAddDynamicStickBody(Mass, polystr, gx,gy, 1.0, false);
		    }
	    }

	    /// <summary>
	    /// Walls only, plus character controller A at (200, 200). Passing this object gives the
	    /// controller access to both systems.
	    /// </summary>
	    public void LoadTestSceneCC(App_PhysicsTest app)
	    {
		    double bx=320.0;
		    double by=240.0;
		    String wallstr = "620,20!620,460!20,460!20,20";
		    DOF staticDOF = new DOF_Kinematic(bx,by, 0.0);
		    dynsys.AddDOF(staticDOF);

		    GenerateStaticGrapTestBodies(staticDOF, 0.0, wallstr);

		    TestCharacterControllerA cc = new TestCharacterControllerA(this, new vec2(200.0, 200.0), 4.0);
		    app.TEMP_AddCharacter(cc);
	    }
        
        /// <summary>
        /// Builds the same scene as LoadTestSceneFRICTION: the same wall, ten overlapping boxes
        /// with rising masses, and one shared group.
        /// </summary>
        public void LoadTestSceneNEWFRIC(App_PhysicsTest app)
	    {
		    double bx=320.0;
		    double by=240.0;
		    String wallstr = "768,52!768,292!96,580!16,580!24,12";
		    DOF staticDOF = new DOF_Kinematic(bx,by, 0.0);
		    dynsys.AddDOF(staticDOF);

		    GenerateStaticGrapTestBodies(staticDOF, 0.0, wallstr);
		
            String s2 = ""+(bx+50.0)+","+(by+25.0)+"!"+(bx+50.0)+","+(by-25.0)+"!"+(bx-50.0)+","+(by-25.0)+"!"+(bx-50.0)+","+(by+25.0);
	
            uint g = GeomHelper.GetNewCollisionGroupUID();

		    List<Body> orderList = new List<Body>();
	
            for(int i=0;i<10;i++)
		    {
			    Body b2 = MakeAndAddDynamicStickBody_Inflated(100.0, s2, 0.0, 550, 150, 0.2 + 0.4*i);
                b2.GetCollisionShape().SetCollisionGroup(g);
		    }
	    }
        
        /// <summary>
        /// Builds a small box (stick 65) and a large 192 by 128 box (stick 150) in one group. It
        /// then ties them with a point-on-path constraint over a closed path.
        /// </summary>
        public void LoadTestScenePOP(App_PhysicsTest app)
	    {
		    double bx=320.0;
		    double by=240.0;
		    String wallstr = "620,20!620,460!20,460!20,20";
		    DOF staticDOF = new DOF_Kinematic(bx,by, 0.0);
		    dynsys.AddDOF(staticDOF);

		    GenerateStaticGrapTestBodies(staticDOF, 0.0, wallstr);






		    double hx=24.0;
		    double hy=12.0;

		    

		    double Mass=65.0;
		
		
		    double gx = 400.0;
		    double gy = 400.0;

		    double x0 = bx-hx;
		    double x1 = bx+hx;
		    double y0 = by-hy;
		    double y1 = by+hy;
		    // The small box is 48 by 24: corners (-24, -12) to (24, 12) after the shift.
		    String polystr1 = "" + x0 + "," + y0 + "!" + x0 + "," + y1 + "!" + x1 + "," + y1 + "!" + x1 + "," + y0;
		
		
		
		    Body b0 = MakeAndAddDynamicStickBody(Mass, polystr1, gx,gy, 1.0, false);




		    // The same shift and corner order applied to half-sizes 96 and 64 give corners (-96,
		    // -64) to (96, 64).
		    hx=96.0;
		    hy=64.0;
		
		    Mass=150.0;
		
		
		    gx = 200.0;
		    gy = 200.0;

		    x0 = bx-hx;
		    x1 = bx+hx;
		    y0 = by-hy;
		    y1 = by+hy;
		    String polystr2 = "" + x0 + "," + y0 + "!" + x0 + "," + y1 + "!" + x1 + "," + y1 + "!" + x1 + "," + y0;
		
		
		
		    Body b1 = MakeAndAddDynamicStickBody(Mass, polystr2, gx,gy, 1.0, false);
		
		


		    uint g = GeomHelper.GetNewCollisionGroupUID();
		
		    b0.GetCollisionShape().SetCollisionGroup(g);
		    b1.GetCollisionShape().SetCollisionGroup(g);


		    ConstraintGeometry pop = new ConstraintGeometry(true);







		    // The path starts at (50, 50) and its last segment returns to (50, 50), so it forms a
		    // closed loop.
		    pop.BeginPathDefinition(new vec2(50.0, 50.0));

		    // Both arc endpoints, (50, 50) and (60, 40), lie 10 from (50, 40). The second arc's
		    // endpoints, (60, -50) and (50, -60), likewise lie 10 from (50, -50).
		    pop.AddPathSegment_Arc(new vec2(60.0, 40.0), new vec2(50.0, 40.0));
		    pop.AddPathSegment_Lineseg(new vec2(60.0, -50.0));
		    pop.AddPathSegment_Arc(new vec2(50.0, -60.0), new vec2(50.0, -50.0));

		    pop.AddPathSegment_Lineseg(new vec2(-50.0, -50.0));
		    pop.AddPathSegment_Lineseg(new vec2(-50.0, 50.0));
		    pop.AddPathSegment_Lineseg(new vec2(50.0, 50.0));





		    // The path is defined between the Begin and End calls, and the constraint is built
		    // only after EndPathDefinition.
		    pop.EndPathDefinition();




		    vec2 target_b1 = new vec2(0.5,0);
		    // The constraint takes b0's DOF, b1's DOF, target (0.5, 0), the path and two 1.0
		    // values.
		    Constraint_PointOnPath cop = new Constraint_PointOnPath(b0.GetDOF(), b1.GetDOF(), target_b1, pop, 1.0, 1.0);




		    // Point-on-path constraints go through their own AddPOPConstraint call, not
		    // AddConstraint.
		    dynsys.AddPOPConstraint(cop);
	    }
	
	    /// <summary>
	    /// Builds one static belt polygon with no swept polygon and two dynamic bodies that each
	    /// carry their own ConveyorBelt. A triangle body is also added.
	    /// </summary>
	    public void LoadTestSceneBELT1(App_PhysicsTest app)
	    {
		    double bx=320.0;
		    double by=240.0;
		    String wallstr = "776,24!788,504!768,524!696,548!632,536!536,548!484,560!440,548!400,552!368,568!332,548!300,548!272,560!216,564!200,544!160,544!108,560!64,560!40,540!8,468!24,16";
		    DOF staticDOF = new DOF_Kinematic(bx,by, 0.0);
		    dynsys.AddDOF(staticDOF);

		    GenerateStaticGrapTestBodies(staticDOF, 0.0, wallstr);





		    String beltstr = "460,232!404,208!252,208!200,236!208,272!416,264";

		    CollisionPolygon beltpoly = GenerateGrapTestPolygon(beltstr, 0.0);
		
		    // The belt body reuses the walls' kinematic DOF, so it belongs to the same static
		    // frame.
		    Body beltbody = new Body(staticDOF, beltpoly, null);
		    colsys.AddShape(beltpoly);
		    colsys.AddBody_Static(beltbody);
		
		    // The integer pair and the three doubles differ across belts: 1, 2 with 1.0, 10.0, 1.0
		    // here; 2, 4 with 1.0, 1.0, 0.5 and 0, 2 with 1.0, 20.0, -1.0 below.
		    ConveyorBelt conveyor = new ConveyorBelt(beltbody, beltpoly, 1, 2, 1.0, 10.0, 1.0);
		    dynsys.AddConveyorBelt(conveyor);



		    String str1 = "320,228!279,248!361,247";
		
		    Body b1 = MakeAndAddDynamicStickBody(80.0, str1, 300.0,180.0, 1.0, false);

		    String str2 = "364,232!336,212!268,228!280,256!336,264";
		
		    Body b2p = MakeAndAddDynamicStickBody(100.0, str2, 200.0, 130.0, 1.0, false);
		
		    CollisionShape b2pspoly = b2p.GetCollisionShape();
		
		    // The belt uses the body's own registered shape, so it follows that dynamic body.
		    ConveyorBelt conveyor2 = new ConveyorBelt(b2p, b2pspoly, 2, 4, 1.0, 1.0, 0.5);
		    dynsys.AddConveyorBelt(conveyor2);
		
		
		
		    Body b2n = MakeAndAddDynamicStickBody(100.0, str2, 400.0, 130.0, 1.0, false);
		
		    CollisionShape b2nspoly = b2n.GetCollisionShape();
		
		    ConveyorBelt conveyor3 = new ConveyorBelt(b2n, b2nspoly, 0, 2, 1.0, 20.0, -1.0);
		    dynsys.AddConveyorBelt(conveyor3);
	    }
	
	    /// <summary>
	    /// The belt is a three-point open outline, 120,116 to 120,368 to 460,368, with 0.0 as its
	    /// last argument. One triangle is placed above it.
	    /// </summary>
	    public void LoadTestSceneBELTCREEP(App_PhysicsTest app)
	    {
		    double bx=320.0;
		    double by=240.0;
		    String wallstr = "620,20!620,460!20,460!20,20";
		    DOF staticDOF = new DOF_Kinematic(bx,by, 0.0);
		    dynsys.AddDOF(staticDOF);

		    GenerateStaticGrapTestBodies(staticDOF, 0.0, wallstr);


		
		    String beltstr = "120,116!120,368!460,368";

		    CollisionPolygon beltpoly = GenerateGrapTestPolygon(beltstr, 0.0);
		
		    Body beltbody = new Body(staticDOF, beltpoly, null);
		    colsys.AddShape(beltpoly);
		    colsys.AddBody_Static(beltbody);
		
		    ConveyorBelt conveyor = new ConveyorBelt(beltbody, beltpoly, 2, 0, 1.0, 1.0, 0.0);
		    dynsys.AddConveyorBelt(conveyor);



		    String str1 = "320,228!279,248!361,247";
		
		    Body b1 = MakeAndAddDynamicStickBody(80.0, str1, 300.0,180.0, 1.0, false);
	    }
	
	    /// <summary>
	    /// Uses a dynamic 100 by 20 plank as the only belt, built with integers 2, 3 and doubles
	    /// 1.0, 0.5, 1.0.
	    /// </summary>
	    public void LoadTestSceneMOREBELT(App_PhysicsTest app)
	    {
		    double bx=320.0;
		    double by=240.0;
		    String wallstr = "776,16!784,560!692,568!652,540!584,540!548,512!484,512!436,476!380,476!376,436!288,436!320,404!248,404!192,432!180,400!164,432!8,436!20,16";
		    DOF staticDOF = new DOF_Kinematic(bx,by, 0.0);
		    dynsys.AddDOF(staticDOF);

		    GenerateStaticGrapTestBodies(staticDOF, 0.0, wallstr);



		    String str1 = "370,230!270,230!270,250!370,250";
		
		
		    Body b1 = MakeAndAddDynamicStickBody(100.0, str1, 200.0, 330.0, 1.0, false);
		
		    CollisionShape spoly = b1.GetCollisionShape();
		
		    ConveyorBelt conveyor = new ConveyorBelt(b1, spoly, 2, 3, 1.0, 0.5, 1.0);
		    dynsys.AddConveyorBelt(conveyor);
	    }

	    /// <summary>
	    /// Ties a 100 by 50 box to a static belt with a point-on-belt constraint at solver position
	    /// (0.5, -0.9), with 200.0 as the last argument.
	    /// </summary>
	    public void LoadTestScenePOB(App_PhysicsTest app)
	    {
		    double bx=320.0;
		    double by=240.0;
		    String wallstr = "620,20!620,460!20,460!20,20";
		    DOF staticDOF = new DOF_Kinematic(bx,by, 0.0);
		    dynsys.AddDOF(staticDOF);

		    GenerateStaticGrapTestBodies(staticDOF, 0.0, wallstr);



		    String beltstr = "460,232!404,208!252,208!200,236!208,272!416,264";

		    CollisionPolygon beltpoly = GenerateGrapTestPolygon(beltstr, 0.0);
		
		    Body beltbody = new Body(staticDOF, beltpoly, null);
		    colsys.AddShape(beltpoly);
		    colsys.AddBody_Static(beltbody);
		
		    ConveyorBelt conveyor = new ConveyorBelt(beltbody, beltpoly, 1, 1, 1.0, 5.0, 1.0);
		    dynsys.AddConveyorBelt(conveyor);


		    String polystr = "" + (bx+50.0) + "," + (by+25.0) + "!" + (bx+50.0) + "," + (by-25.0) + "!" + (bx-50.0) + "," + (by-25.0) + "!" + (bx-50.0) + "," + (by+25.0);

		    Body boxB = MakeAndAddDynamicStickBody(80.0, polystr, 200.0,330.0, 1.0, false);

		    vec2 local_position = new vec2(0.5,-0.9);
		    // The belt side of the constraint uses beltbody's DOF, which is the walls' kinematic
		    // DOF.
		    Constraint_PointOnBelt pob0 = new Constraint_PointOnBelt(boxB.GetDOF(), beltbody.GetDOF(), local_position, conveyor, 200.0);
		    dynsys.AddConstraint(pob0);



		    // The box is created right by the belt and held to it, so both shapes get one shared
		    // group id.
		    uint buddyGroup = GeomHelper.GetNewCollisionGroupUID();

		    beltbody.GetCollisionShape().SetCollisionGroup(buddyGroup);
		    boxB.GetCollisionShape().SetCollisionGroup(buddyGroup);
	    }

	    /// <summary>
	    /// Uses a dynamic seven-point body as the belt and attaches a four-sided box to it. The
	    /// box's fourth corner at bx - 50 makes it a trapezoid: (20, 25), (20, -25), (-20, -25),
	    /// (-50, 25).
	    /// </summary>
	    public void LoadTestScenePOB2(App_PhysicsTest app)
	    {
		    double bx=320.0;
		    double by=240.0;
		    String wallstr = "620,20!620,460!20,460!20,20";
		    DOF staticDOF = new DOF_Kinematic(bx,by, 0.0);
		    dynsys.AddDOF(staticDOF);

		    GenerateStaticGrapTestBodies(staticDOF, 0.0, wallstr);






		    String beltstr = "384,208!292,176!232,208!220,292!284,332!384,304!404,256";

		    Body b1 = MakeAndAddDynamicStickBody(100.0, beltstr, 200.0,330.0, 1.0, false);
		    ConveyorBelt conveyor1 = new ConveyorBelt(b1, b1.GetCollisionShape(), 1, 1, 1.0, 1.0, -2.5);
		    dynsys.AddConveyorBelt(conveyor1);







		    String polystr = "" + (bx+20.0) + "," + (by+25.0) + "!" + (bx+20.0) + "," + (by-25.0) + "!" + (bx-20.0) + "," + (by-25.0) + "!" + (bx-50.0) + "," + (by+25.0);

		    // The box is created at (200, 330), the same point as the belt body, and the shared
		    // group below covers both.
		    Body boxB = MakeAndAddDynamicStickBody(80.0, polystr, 200.0,330.0, 1.0, false);

		    vec2 local_position = new vec2(0.5,-0.9);
		    Constraint_PointOnBelt pob0 = new Constraint_PointOnBelt(boxB.GetDOF(), b1.GetDOF(), local_position, conveyor1, 200.0);
		    dynsys.AddConstraint(pob0);



		    uint buddyGroup = GeomHelper.GetNewCollisionGroupUID();

		    b1.GetCollisionShape().SetCollisionGroup(buddyGroup);
		    boxB.GetCollisionShape().SetCollisionGroup(buddyGroup);
	    }
	
	    /// <summary>
	    /// A static belt that also has a swept polygon carries a small eight-point body. That body
	    /// is tied by rope to a plank with mass 10, and three rope-colliding bodies are added.
	    /// </summary>
	    public void LoadTestSceneROPEBELT(App_PhysicsTest app)
	    {
		    double bx=320.0;
		    double by=240.0;
		    String wallstr = "780,20!780,540!20,540!20,20";
		    DOF staticDOF = new DOF_Kinematic(bx,by, 0.0);
		    dynsys.AddDOF(staticDOF);

		    GenerateStaticGrapTestBodies(staticDOF, 0.0, wallstr);



		    String beltstr = "460,208!232,204!196,224!180,248!180,276!200,300!232,308!360,284!444,320!512,320!540,312!556,288!560,256!552,228!520,208!492,200";

		    CollisionPolygon beltpoly = GenerateGrapTestPolygon(beltstr, 0.0);
		
		    Body beltbody = new Body(staticDOF, beltpoly, beltpoly.GenerateSweptPolygon());
		    colsys.AddShape(beltpoly);
		    colsys.AddBody_Static(beltbody);
		
		    ConveyorBelt conveyor = new ConveyorBelt(beltbody, beltpoly, 1, 1, 1.0, 10.0, 1.0);
		    dynsys.AddConveyorBelt(conveyor);







		    String s1 = "336,224!324,212!308,212!296,220!296,236!304,248!324,248!336,236";

		    Body b1 = MakeAndAddDynamicStickBody(80.0, s1, 200.0, 330.0, 1.0, true);

		    vec2 local_position = new vec2(0.0,-0.4);
		    // The carried body is held to the belt at solver position (0.0, -0.4) with 200.0.
		    Constraint_PointOnBelt pob0 = new Constraint_PointOnBelt(b1.GetDOF(), beltbody.GetDOF(), local_position, conveyor, 200.0);
		    dynsys.AddConstraint(pob0);

		    String s2 = "351,234!289,234!288,246!351,246";

		    double s_len = 100.0;
		    Body b3 = MakeAndAddDynamicStickBody(s_len, s2, 400.0, 400.0, 10.0, true);

		    vec2 loc1_solver = new vec2(0.4, 0.0);
		    vec2 loc1_rigid = GenerateRigidLocalPosFromSolverspacePos(b1.GetDOF(), loc1_solver);

		    vec2 loc3_solver = new vec2(0.75, 0.0);
		    vec2 loc3_rigid = GenerateRigidLocalPosFromSolverspacePos(b3.GetDOF(), loc3_solver);

		    // The rope anchors are (0.4, 0) on the carried body and (0.75, 0) on the plank, both
		    // converted to rigid local positions first.
		    DynRope rope = new DynRope(b1.GetDOF(), loc1_rigid, b3.GetDOF(), loc3_rigid, 200.0);
		    AddRope(rope);







		    String s3 = "348,224!304,220!292,260!344,252";

		    Body b4 = MakeAndAddDynamicStickBody(100.0, s3, 200.0, 130.0, 1.0, true);
		    Body b5 = MakeAndAddDynamicStickBody(80.0, s3, 500.0, 130.0, 1.0, true);
		    Body b6 = MakeAndAddDynamicStickBody(80.0, s3, 500.0, 430.0, 1.0, true);
	    }
	
	    /// <summary>
	    /// Like ROPEBELT, but the belt rider is a separate pendant: an empty polygon with one
	    /// circle of radius 4. The belt is built with 3.0 as its last argument.
	    /// </summary>
	    public void LoadTestSceneROPEBELT2(App_PhysicsTest app)
	    {
		    double bx=320.0;
		    double by=240.0;
		    String wallstr = "780,20!780,540!20,540!20,20";
		    DOF staticDOF = new DOF_Kinematic(bx,by, 0.0);
		    dynsys.AddDOF(staticDOF);

		    GenerateStaticGrapTestBodies(staticDOF, 0.0, wallstr);





		    String beltstr = "460,208!232,204!196,224!180,248!180,276!200,300!232,308!360,284!444,320!512,320!540,312!556,288!560,256!552,228!520,208!492,200";

		    CollisionPolygon beltpoly = GenerateGrapTestPolygon(beltstr, 0.0);
		
		    Body beltbody = new Body(staticDOF, beltpoly, beltpoly.GenerateSweptPolygon());
		    colsys.AddShape(beltpoly);
		    colsys.AddBody_Static(beltbody);
		
		    ConveyorBelt conveyor = new ConveyorBelt(beltbody, beltpoly, 1, 1, 1.0, 10.0, 3.0);
		    dynsys.AddConveyorBelt(conveyor);




		    CollisionPolygon dynpoly = GenerateGrapTestPolygon("", 0.0);
		    dynpoly.AddCircle(new vec2(0.0, 0.0), 4.0);
		    colsys.AddShape(dynpoly);

		    double s_len = 75.0;
		    // The pendant's particles sit 37.5 to either side of (460, 208), the same numbers as
		    // the first vertex in the belt string.
		    Particle bx0 = new Particle(460.0 - 0.5*s_len, 208.0, 1.0);
		    dynsys.AddParticle(bx0);
		    Particle bx1 = new Particle(460.0 + 0.5*s_len, 208.0 , 1.0);
		    dynsys.AddParticle(bx1);

		    StickConstraint stick = new StickConstraint(bx0, bx1, s_len);
		    dynsys.AddStick(stick);

		    DOF_Stick dof = new DOF_Stick(bx0,bx1,stick);
		    dynsys.AddDOF(dof);



		    SweptPolygon swept = null;

		    Body conv_pendant = new Body(dof, dynpoly, swept);
		    colsys.AddBody_Dynamic(conv_pendant);


		    vec2 local_position = new vec2(0.5,0.0);
		    // The pendant is held at solver position (0.5, 0.0) with 700.0.
		    Constraint_PointOnBelt pob0 = new Constraint_PointOnBelt(conv_pendant.GetDOF(), beltbody.GetDOF(), local_position, conveyor, 700.0);
		    dynsys.AddConstraint(pob0);


		    // The pendant and the belt start in contact, and both shapes get one shared group id.
		    uint buddyGroup = GeomHelper.GetNewCollisionGroupUID();

		    conv_pendant.GetCollisionShape().SetCollisionGroup(buddyGroup);
		    beltbody.GetCollisionShape().SetCollisionGroup(buddyGroup);






		    String s2 = "351,234!289,234!288,246!351,246";

		    double s_len_2 = 100.0;
		    Body b3 = MakeAndAddDynamicStickBody(s_len_2, s2, 400.0, 100.0, 1.0, true);

		    // The rope anchor starts from a copy of the belt attachment point. The anchor
		    // therefore lies where the pendant meets the belt.
		    vec2 loc1_solver = local_position.Clone();
		    vec2 loc1_rigid = GenerateRigidLocalPosFromSolverspacePos(conv_pendant.GetDOF(), loc1_solver);

		    vec2 loc3_solver = new vec2(0.75, 0.0);
		    vec2 loc3_rigid = GenerateRigidLocalPosFromSolverspacePos(b3.GetDOF(), loc3_solver);

		    DynRope rope = new DynRope(conv_pendant.GetDOF(), loc1_rigid, b3.GetDOF(), loc3_rigid, 200.0);
		    AddRope(rope);







		    String s3 = "348,224!304,220!292,260!344,252";

		    Body b4 = MakeAndAddDynamicStickBody(100.0, s3, 200.0, 130.0, 1.0, true);
		    Body b5 = MakeAndAddDynamicStickBody(80.0, s3, 500.0, 130.0, 1.0, true);
		    Body b6 = MakeAndAddDynamicStickBody(80.0, s3, 500.0, 430.0, 1.0, true);
	    }
	
	    /// <summary>
	    /// Walls only, plus character controller B, which also receives the walls' kinematic DOF.
	    /// </summary>
	    public void LoadTestSceneB(App_PhysicsTest app)
	    {
		    double bx=320.0;
		    double by=240.0;
		    String wallstr = "620,20!620,460!20,460!20,20";
		    DOF staticDOF = new DOF_Kinematic(bx,by, 0.0);
		    dynsys.AddDOF(staticDOF);

		    GenerateStaticGrapTestBodies(staticDOF, 0.0, wallstr);

		    TestCharacterControllerB cc = new TestCharacterControllerB(this, new vec2(200.0, 200.0), 4.0, staticDOF);
		    app.TEMP_AddCharacter(cc);
	    }
	
	    /// <summary>
	    /// Same layout as LoadTestSceneB, using character controller C.
	    /// </summary>
	    public void LoadTestSceneC(App_PhysicsTest app)
	    {
		    double bx=320.0;
		    double by=240.0;
		    String wallstr = "620,20!620,460!20,460!20,20";
		    DOF staticDOF = new DOF_Kinematic(bx,by, 0.0);
		    dynsys.AddDOF(staticDOF);

		    GenerateStaticGrapTestBodies(staticDOF, 0.0, wallstr);

		    TestCharacterControllerC cc = new TestCharacterControllerC(this, new vec2(200.0, 200.0), 4.0, staticDOF);
		    app.TEMP_AddCharacter(cc);
	    }
	
	    /// <summary>
	    /// Walls only: one long irregular outline with no bodies and no controller.
	    /// </summary>
	    public void LoadTestSceneINFTEST(App_PhysicsTest app)
	    {
		    double bx=320.0;
		    double by=240.0;
		    String wallstr = "712,56!760,208!724,360!784,408!768,540!580,540!580,488!468,488!468,520!384,540!260,532!228,432!200,432!192,532!120,532!96,440!44,452!64,356!40,228!116,44!384,24!372,172!236,164!212,216!304,252!348,208!464,216!496,276!592,240!484,192!468,136!564,136!520,108!564,60!672,28";
		    DOF staticDOF = new DOF_Kinematic(bx,by, 0.0);
		    dynsys.AddDOF(staticDOF);

		    GenerateStaticGrapTestBodies(staticDOF, 0.0, wallstr);
	    }
	
	    /// <summary>
	    /// Character controller E at (200, 200) with 4.0 and the walls' DOF, inside an irregular
	    /// wall shared with LoadTestSceneF.
	    /// </summary>
	    public void LoadTestSceneCCE(App_PhysicsTest app)
	    {
		    double bx=320.0;
		    double by=240.0;
		    String wallstr = "736,76!720,160!620,212!628,248!724,244!748,364!696,440!716,504!652,556!532,544!556,460!468,452!436,492!396,492!392,472!340,472!316,508!256,508!220,532!164,540!76,532!28,408!28,288!148,296!276,272!352,200!332,152!280,168!184,224!100,232!44,204!24,76!56,16!668,12";
		    DOF staticDOF = new DOF_Kinematic(bx,by, 0.0);
		    dynsys.AddDOF(staticDOF);

		    GenerateStaticGrapTestBodies(staticDOF, 0.0, wallstr);

		    TestCharacterControllerE cc = new TestCharacterControllerE(this, new vec2(200.0, 200.0), 4.0, staticDOF);
		    app.TEMP_AddCharacter(cc);
	    }
	
	    /// <summary>
	    /// Same wall string as LoadTestSceneCCE, using character controller F.
	    /// </summary>
	    public void LoadTestSceneF(App_PhysicsTest app)
	    {
		    double bx=320.0;
		    double by=240.0;
		    String wallstr = "736,76!720,160!620,212!628,248!724,244!748,364!696,440!716,504!652,556!532,544!556,460!468,452!436,492!396,492!392,472!340,472!316,508!256,508!220,532!164,540!76,532!28,408!28,288!148,296!276,272!352,200!332,152!280,168!184,224!100,232!44,204!24,76!56,16!668,12";
		    DOF staticDOF = new DOF_Kinematic(bx,by, 0.0);
		    dynsys.AddDOF(staticDOF);

		    GenerateStaticGrapTestBodies(staticDOF, 0.0, wallstr);

		    TestCharacterControllerF cc = new TestCharacterControllerF(this, new vec2(200.0, 200.0), 4.0, staticDOF);
		    app.TEMP_AddCharacter(cc);
	    }
	
	    /// <summary>
	    /// Controller G takes only a position and the DOF. The wall string with many small steps
	    /// along the bottom is reused by H, I, J and the default scene.
	    /// </summary>
	    public void LoadTestSceneCCG(App_PhysicsTest app)
	    {
		    double bx=320.0;
		    double by=240.0;
		    String wallstr = "764,128!764,196!628,196!628,232!740,232!760,256!756,420!736,468!692,496!628,504!552,504!536,488!480,488!472,480!444,480!444,472!408,472!408,464!352,464!352,456!300,456!300,452!244,452!244,448!188,448!188,476!136,476!136,508!88,508!88,536!24,536!16,520!20,308!128,212!488,212!488,188!436,188!76,92!40,28!736,32";
		    DOF staticDOF = new DOF_Kinematic(bx,by, 0.0);
		    dynsys.AddDOF(staticDOF);

		    GenerateStaticGrapTestBodies(staticDOF, 0.0, wallstr);

		    TestCharacterControllerG cc = new TestCharacterControllerG(this, new vec2(200.0, 200.0), staticDOF);
		    app.TEMP_AddCharacter(cc);
	    }
	
	    /// <summary>
	    /// Same walls as CCG, using character controller H.
	    /// </summary>
	    public void LoadTestSceneCCH(App_PhysicsTest app)
	    {
		    double bx=320.0;
		    double by=240.0;
		    String wallstr = "764,128!764,196!628,196!628,232!740,232!760,256!756,420!736,468!692,496!628,504!552,504!536,488!480,488!472,480!444,480!444,472!408,472!408,464!352,464!352,456!300,456!300,452!244,452!244,448!188,448!188,476!136,476!136,508!88,508!88,536!24,536!16,520!20,308!128,212!488,212!488,188!436,188!76,92!40,28!736,32";
		    DOF staticDOF = new DOF_Kinematic(bx,by, 0.0);
		    dynsys.AddDOF(staticDOF);

		    GenerateStaticGrapTestBodies(staticDOF, 0.0, wallstr);

		    TestCharacterControllerH cc = new TestCharacterControllerH(this, new vec2(200.0, 200.0), staticDOF);
		    app.TEMP_AddCharacter(cc);
	    }
	
	    /// <summary>
	    /// Same walls as CCG, using character controller I.
	    /// </summary>
	    public void LoadTestSceneCCI(App_PhysicsTest app)
	    {
		    double bx=320.0;
		    double by=240.0;
		    String wallstr = "764,128!764,196!628,196!628,232!740,232!760,256!756,420!736,468!692,496!628,504!552,504!536,488!480,488!472,480!444,480!444,472!408,472!408,464!352,464!352,456!300,456!300,452!244,452!244,448!188,448!188,476!136,476!136,508!88,508!88,536!24,536!16,520!20,308!128,212!488,212!488,188!436,188!76,92!40,28!736,32";
		    DOF staticDOF = new DOF_Kinematic(bx,by, 0.0);
		    dynsys.AddDOF(staticDOF);

		    GenerateStaticGrapTestBodies(staticDOF, 0.0, wallstr);

		    TestCharacterControllerI cc = new TestCharacterControllerI(this, new vec2(200.0, 200.0), staticDOF);
		    app.TEMP_AddCharacter(cc);
	    }
	
	    /// <summary>
	    /// Same walls as CCG, using character controller J.
	    /// </summary>
	    public void LoadTestSceneCCJ(App_PhysicsTest app)
	    {
		    double bx=320.0;
		    double by=240.0;
		    String wallstr = "764,128!764,196!628,196!628,232!740,232!760,256!756,420!736,468!692,496!628,504!552,504!536,488!480,488!472,480!444,480!444,472!408,472!408,464!352,464!352,456!300,456!300,452!244,452!244,448!188,448!188,476!136,476!136,508!88,508!88,536!24,536!16,520!20,308!128,212!488,212!488,188!436,188!76,92!40,28!736,32";
		    DOF staticDOF = new DOF_Kinematic(bx,by, 0.0);
		    dynsys.AddDOF(staticDOF);

		    GenerateStaticGrapTestBodies(staticDOF, 0.0, wallstr);

		    TestCharacterControllerJ cc = new TestCharacterControllerJ(this, new vec2(200.0, 200.0), staticDOF);
		    app.TEMP_AddCharacter(cc);
	    }
	
	    /// <summary>
	    /// The scene loader without a suffix: the same stepped walls as CCG, using character
	    /// controller K.
	    /// </summary>
	    public void LoadTestScene(App_PhysicsTest app)
	    {
		    double bx=320.0;
		    double by=240.0;
		    String wallstr = "764,128!764,196!628,196!628,232!740,232!760,256!756,420!736,468!692,496!628,504!552,504!536,488!480,488!472,480!444,480!444,472!408,472!408,464!352,464!352,456!300,456!300,452!244,452!244,448!188,448!188,476!136,476!136,508!88,508!88,536!24,536!16,520!20,308!128,212!488,212!488,188!436,188!76,92!40,28!736,32";
		    DOF staticDOF = new DOF_Kinematic(bx,by, 0.0);
		    dynsys.AddDOF(staticDOF);

		    GenerateStaticGrapTestBodies(staticDOF, 0.0, wallstr);

		    TestCharacterControllerK cc = new TestCharacterControllerK(this, new vec2(200.0, 200.0), staticDOF);
		    app.TEMP_AddCharacter(cc);
	    }
        
    }
}
