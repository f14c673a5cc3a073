/*
 * Runs a Windows Forms window as a continuous paint loop over a Metaphysics test scene. The
 * constructor builds the renderer, input and simulation, then loads a scene by reflection. Each
 * OnPaint clears the renderer, ticks input and reports frame time. Only while Caps Lock is on or
 * the mouse is held does it apply mouse and key commands, step the simulation, and tick the
 * registered drivers and characters. The simulation and characters are drawn on every frame, and
 * Invalidate then requests the next paint.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Diagnostics;

//namespace wrapping
using TestApp.simpleFramework;
using TestApp.simulation;
using TestApp.simulation.dynamics.body;
using TestApp.simulation.dynamics.dof;
using TestApp.math;
using TestApp.simulation.collision.collisionshape;
using TestApp.simulation.dynamics;
using TestApp.simulation.regioning.search;
using TestApp.simulation.collision;
using TestApp.simulation.collision.queryresults;
using TestApp.temp;
using TestApp.simulation.dynamics.constraint;

namespace TestApp
{
    public class App_PhysicsTest : Form //WindowsForm is what we are deriving from
    {
        /// <summary>
        /// Timestamp of the previous paint, in Stopwatch ticks. Because it starts at 0, the first
        /// frame shows the whole current timestamp converted to milliseconds.
        /// </summary>
        long prevT;
        /// <summary>
        /// Stopwatch ticks per second. It turns tick differences into seconds and is also passed to
        /// each simulation step.
        /// </summary>
        long tps;
        SimpleInput input;
        SimpleRenderer rend;
        Metaphysics sim;
        List<TestBipedDriver_BlindTrajectory> dList;

        /// <summary>
        /// Particle index chosen when Z is first held. It is reused while grabTrigger stays set, so
        /// a drag keeps the same particle even if another one becomes closer.
        /// </summary>
        int hackyindex;
        bool grabTrigger;

        public App_PhysicsTest(string scene)
        {
            //WindowsForm configuration
            Text = "m00t!";
            Size = new Size(800, 600);
            StartPosition = FormStartPosition.CenterScreen;
            FormBorderStyle = FormBorderStyle.Fixed3D;
            DoubleBuffered = true;
            BackColor = Color.FromArgb(238, 238, 238);

            //construct drawer
            rend = new SimpleRenderer();
            input = new SimpleInput(this);

            prevT = 0;
            tps = Stopwatch.Frequency;
            hackyindex = -1;
            grabTrigger = false;

            dList = new List<TestBipedDriver_BlindTrajectory>();

            characterList = new List<TestCharacterController>();
            sim = new Metaphysics();
            // Calls the public method named LoadTestScene followed by the scene string, passing
            // this form. Both lists already exist, so a loader that calls AddDriver or
            // TEMP_AddCharacter can use them. If no such method exists, GetMethod returns null and
            // the Invoke call throws.
            sim.GetType().GetMethod("LoadTestScene" + scene).Invoke(sim, new object[] { this });

            Stopwatch watch = Stopwatch.StartNew();
        }

        public void AddDriver(TestBipedDriver_BlindTrajectory d)
        {
            dList.Add(d);
        }

        List<TestCharacterController> characterList;
        public void TEMP_AddCharacter(TestCharacterController c)
        {
            characterList.Add(c);
        }

        /// <summary>
        /// Called only from the stepped branch of OnPaint, after sim.Tick. Every driver ticks
        /// before any character does.
        /// </summary>
        void TickGame()
        {
            for (int i = 0; i < dList.Count; ++i)
            {
                dList[i].Tick();
            }
            for (int i = 0; i < characterList.Count; ++i)
            {
                characterList[i].Tick(sim, input);
            }
        }
        void DrawGame()
        {
            for (int i = 0; i < characterList.Count; ++i)
            {
                characterList[i].Draw(rend);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            rend.Clear(e.Graphics);
            input.Tick();

            long curT = Stopwatch.GetTimestamp();
            double dT = curT - prevT;
            prevT = curT;
            // For example, at 10,000,000 ticks per second, a difference of 166,667 ticks gives
            // 0.0166667 s, printed as about 16.67.
            double seconds = dT / tps;
            double ms1 = seconds * 1000;
            rend.SetStyle(1, 0, 0, 0, 1.0);
            rend.DrawString(10, 495, "ms/f: " + ms1);

            // Everything in this block, the simulation step included, runs only while Caps Lock is
            // on or a mouse button is held; otherwise the scene is only redrawn.
            if (input.CapsLock() || input.IsMouseDown())
            {
                vec2 mPos = input.GetMousePos();
                if (input.IsKeyDown(SimpleInput.kb_Z))
                {
                    // The closest particle is looked up only on the first frame that Z is held.
                    // Releasing Z clears the latch, but only while this block runs.
                    if (!grabTrigger)
                    {
                        hackyindex = sim.TEMP_HandleInput_GetClosestParticleIndex(mPos.x, mPos.y);
                        grabTrigger = true;
                    }
                    vec2 mVel = input.GetMouseVel();
                    sim.TEMP_HandleInput_IndexedParticle(hackyindex, mPos.x, mPos.y, mVel.x, mVel.y);
                }
                else
                {
                    grabTrigger = false;
                }

                if (input.IsKeyDown(SimpleInput.kb_X))
                {
                    vec2 mVel = input.GetMouseVel();
                    sim.TEMP_HandleInput_ParticleVel(mVel.x, mVel.y);
                }

                if (input.IsMousePressed())
                {
                    if (input.IsKeyDown(SimpleInput.kb_A))
                    {
                        sim.TEMP_AddBox(mPos.x, mPos.y);
                    }
                }

                //drivers
                if (dList.Count > 0)
                {
                    // Keys 1 and 2 change only the first driver's speed, by 0.001 per frame,
                    // clamped to the range -0.15 to 0.15. For example, 0.15 plus 0.001 clamps back
                    // to 0.15.
                    TestBipedDriver_BlindTrajectory driver = dList[0];
                    double speeddelta = 0.001;
                    double speed = driver.GetSpeed();
                    if (input.IsKeyDown(SimpleInput.kb_1)) { speed -= speeddelta; }
                    if (input.IsKeyDown(SimpleInput.kb_2)) { speed += speeddelta; }
                    speed = Math.Max(-0.15, Math.Min(0.15, speed));
                    driver.SetSpeed(speed);
                }

                // The simulation step is timed on its own and printed below the frame time.
                long t0 = Stopwatch.GetTimestamp();
                sim.Tick(rend, tps);
                long t1 = Stopwatch.GetTimestamp();
                double dT1 = t1 - t0;
                double ms2 = dT1 / tps * 1000;
                rend.DrawString(10, 555, " sim: " + ms2);

                TickGame();
            }

            sim.Draw(rend, input);
            DrawGame();

            // Requesting a repaint at the end of every paint keeps the loop running without a
            // timer.
            Invalidate();
        }
    }
}
