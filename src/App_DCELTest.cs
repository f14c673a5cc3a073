/*
 * Hosts an editable DCEL model of line segments in a WinForms window and runs one edit-and-draw
 * step per paint: OnPaint reads input, applies edits, draws, then calls Invalidate so painting
 * repeats. Tab switches between two edit modes. Mode 0 creates, deletes, drags, translates and
 * rotates vertices, segments and their groups. Mode 1 edits halfedge thickness, contour fill and
 * endcap IDs through small handles drawn near the cursor. Before each edit a full model record is
 * pushed onto an undo stack. Each frame the model is also recorded and rebuilt into a fresh copy,
 * which is sanitized and exported for drawing, leaving the edited model unchanged.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using TestApp.simpleFramework;
using TestApp.math;
using TestApp.editor.DCEL;
using TestApp.editor.ExportedData;

namespace TestApp
{
    public class App_DCELTest : Form
    {
        /// <summary>
        /// Constructed with this form, then ticked once at the start of every paint before any key
        /// or mouse query.
        /// </summary>
        private SimpleInput input;
        private SimpleRenderer rend;
        private DCEL_Model model;
        /// <summary>
        /// Snapshot of the starting model, taken once in the constructor; Shift+Space restores it
        /// and leaves the undo stack as it is.
        /// </summary>
        private DCEL_ModelRecord modelRec;
        /// <summary>
        /// Undo snapshots. A record is pushed before each edit, and plain Space pops one. The stack
        /// has no size limit.
        /// </summary>
        private Stack<DCEL_ModelRecord> undoStack;

        /// <summary>
        /// Pick radius used for vertex, segment and handle picking; it is also drawn as the hover
        /// circle when nothing is selected.
        /// </summary>
        private double selectionRadius = 12.0;
        /// <summary>
        /// Mode 0 selection. The search sets at most one of selectedVert and selectedSeg, because a
        /// segment is only taken when no vertex was picked.
        /// </summary>
        private DCEL_Vertex selectedVert = null;
        private DCEL_Lineseg selectedSeg = null;
        /// <summary>
        /// Mode 1 selection. At most one of edge, joint or endcap is set, chosen as the nearest
        /// handle of any kind.
        /// </summary>
        private DCEL_Halfedge selectedEdge = null;
        private DCEL_Halfedge selectedJoint = null;
        private DCEL_Halfedge selectedEndcap = null;

        private ContourGenerationTestCSG contourGenTest;

        private bool drawResults;
        /// <summary>
        /// Cycled 0, 1, 2 with key 1: 0 draws no fills, 1 and 2 draw fills with flag false and
        /// true, and any non-zero value is also passed to the contour draw.
        /// </summary>
        private int drawFillStyle = 0;
        private bool drawGroups = false;
        private int omitFills = 0;
        /// <summary>
        /// Cycled 0, 1, 2 with key 4. Only value 2 turns on the model's halfedge joint flags.
        /// </summary>
        private int drawHalfedgeStyle = 0;
        /// <summary>
        /// Cycled 0, 1, 2 with key 5 and passed directly to Draw_Debug_Secrets.
        /// </summary>
        private int drawSecretsStyle = 0;
        /// <summary>
        /// Cycled 0 to 3 with key 6: 0 draws contours and model, 1 contours only, 2 model only, 3
        /// neither.
        /// </summary>
        private int drawModelStyle = 0;
        /// <summary>
        /// 0 edits vertices and segments, 1 edits halfedges. Toggled with Tab.
        /// </summary>
        private int editMode = 0;

        public App_DCELTest()
        {
            this.Text = ":: DCEL Test ::";
            this.Size = new Size(800, 600);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.FormBorderStyle = FormBorderStyle.Fixed3D;
            // The window repaints every frame through Invalidate, so double buffering keeps the
            // redraws from flickering.
            this.DoubleBuffered = true;
            this.BackColor = Color.FromArgb(0xEE, 0xEE, 0xEE);

            this.rend = new SimpleRenderer();
            this.input = new SimpleInput(this);

            this.undoStack = new Stack<DCEL_ModelRecord>();

            // generate DCEL model
            this.model = new DCEL_Model();

            // Starting geometry: a loose segment from (600,400) to (650,450), then a second
            // segment from (650,400) appended to the first one's start vertex, so the two segments
            // share a vertex.
            DCEL_Lineseg testseg1 = this.model.CreateLineseg_Loose(600.0, 400.0, 650.0, 450.0);
            DCEL_Vertex testvert1 = this.model.GetLinesegStartVert(testseg1);
            DCEL_Lineseg testseg2 = this.model.CreateLineseg_Append(650.0, 400.0, testvert1);

            // Recorded after the starting geometry is built, so this is the state Shift+Space
            // returns to.
            this.modelRec = this.model.RecordFullModel();

            this.model.ValidateModel();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            this.rend.Clear(e.Graphics);
            // Must run before any input query below so that pressed and down checks reflect this
            // frame's input.
            this.input.Tick();
            
            // editor actions
            
            // check reset
            if (this.input.IsKeyPressed((int)Keys.Space))
            {
                // Shift+Space resets to the starting record and validates. Plain Space pops one
                // undo snapshot and does nothing when the stack is empty.
                if (this.input.IsKeyDown((int)Keys.ShiftKey))
                {
                    this.model.ResetModelFromRecord(this.modelRec);
                    this.model.ValidateModel();
                }
                else
                {
                    if (this.undoStack.Count > 0)
                    {
                        this.model.ResetModelFromRecord(this.undoStack.Pop());
                    }
                }
                // The reset reuses pooled objects, so the selections may point at other elements.
                this.selectedVert = null;
                this.selectedSeg = null;
                this.selectedEdge = null;
                this.selectedJoint = null;
                this.selectedEndcap = null;
            }

            // toggle edit mode
            if (this.input.IsKeyPressed((int)Keys.Tab))
            {
                // Flips between 0 and 1. Selections made in the other mode are not cleared here.
                this.editMode = (this.editMode + 1) % 2;
            }

            // edits on mouse
            if (this.editMode == 0)
            {
                // actions with the mouse
                if (this.input.IsMousePressed())
                {
                    // A snapshot is pushed on every mouse press in this mode, even when no Z or X
                    // edit follows, so some undo steps may restore an unchanged model.
                    this.undoStack.Push(this.model.RecordFullModel());
                    vec2 mousePos = this.input.GetMousePos();

                    // The press acts on the selection found by the hover search of an earlier
                    // frame. A selected vertex takes priority over a selected segment, and with
                    // neither only Z does anything.
                    if (this.selectedVert != null)
                    {
                        if (this.input.IsKeyDown((int)Keys.Z))
                        {
                            // create new lineseg attached to selected vert
                            DCEL_Lineseg newSeg = this.model.CreateLineseg_Append(
                                mousePos.x, mousePos.y, this.selectedVert
                            );
                            // Selecting the new segment's start vertex lets the drag branch on the
                            // following frames move it to the mouse while the button stays down.
                            this.selectedVert = this.model.GetLinesegStartVert(newSeg);
                        }
                        else if (this.input.IsKeyDown((int)Keys.X))
                        {
                            // destroy lineseg stemming from selected vert
                            //   if multiple, either delete all or just one? currently deleting all
                            List<DCEL_Lineseg> segs = this.model.GetVertexLinesegs(this.selectedVert);
                            for (int i = 0; i < segs.Count; i++)
                            {
                                this.model.DeleteLineseg(segs[i]);
                            }
                            // Both selections are cleared because they may refer to deleted
                            // elements.
                            this.selectedVert = null;
                            this.selectedSeg = null;
                        }
                    }
                    else if (this.selectedSeg != null)
                    {
                        if (this.input.IsKeyDown((int)Keys.Z))
                        {
                            // turn selected lineseg into two lines
                            DCEL_Vertex newVert = this.model.CreateVertexOnLineseg(
                                mousePos.x, mousePos.y, this.selectedSeg
                            );
                            this.selectedSeg = null;
                            this.selectedVert = newVert;
                        }
                        else if (this.input.IsKeyDown((int)Keys.X))
                        {
                            // delete selected lineseg
                            this.model.DeleteLineseg(this.selectedSeg);
                            this.selectedVert = null;
                            this.selectedSeg = null;
                        }
                    }
                    else
                    {
                        if (this.input.IsKeyDown((int)Keys.Z))
                        {
                            // create new lineseg
                            DCEL_Lineseg newSeg = this.model.CreateLineseg_Loose(
                                mousePos.x, mousePos.y, mousePos.x, mousePos.y
                            );
                            this.selectedVert = this.model.GetLinesegStartVert(newSeg);
                        }
                    }
                }
                else if (this.input.IsMouseDown())
                {
                    // mouse drag
                    if (
                        (this.input.IsKeyDown((int)Keys.Q) || this.input.IsKeyDown((int)Keys.W)) &&
                        (this.selectedVert != null || this.selectedSeg != null)
                    )
                    {
                        // get verts selected by selection
                        List<DCEL_Vertex> verts = new List<DCEL_Vertex>();
                        if (this.selectedVert != null)
                        {
                            verts = this.model.GetGroupVerts(this.model.GetVertexGroup(this.selectedVert));
                        }
                        else if (this.selectedSeg != null)
                        {
                            // A segment's group is found through its start vertex.
                            verts = this.model.GetGroupVerts(this.model.GetVertexGroup(this.model.GetLinesegStartVert(this.selectedSeg)));
                        }

                        if (this.input.IsKeyDown((int)Keys.Q))
                        {
                            // translate selected verts
                            vec2 mouseVel = this.input.GetMouseVel();
                            this.model.MoveVerts_TranslateVertexPositions(verts, mouseVel);
                        }
                        else if (this.input.IsKeyDown((int)Keys.W))
                        {
                            // rotate selected verts
                            vec2 mouseDownpt = this.input.GetMousePos_Down();
                            vec2 mouseVel = this.input.GetMouseVel();
                            
                            this.model.MoveVerts_RotateVertexPositions(verts, mouseDownpt, mouseVel.y);
                        }
                    }
                    else if (this.selectedVert != null)
                    {
                        // move selected vert
                        List<DCEL_Vertex> verts = new List<DCEL_Vertex>();
                        // A single vertex is set to the absolute mouse position, so it snaps to
                        // the cursor.
                        verts.Add(this.selectedVert);

                        List<vec2> finalpos = new List<vec2>();
                        finalpos.Add(this.input.GetMousePos());

                        this.model.MoveVerts_SetVertexPositions_NonRigid(verts, finalpos);
                    }
                    else if (this.selectedSeg != null)
                    {
                        // move selected seg (i.e. its two verts)
                        DCEL_Vertex vert1 = this.model.GetLinesegStartVert(this.selectedSeg);
                        DCEL_Vertex vert2 = this.model.GetLinesegEndVert(this.selectedSeg);
                        
                        List<DCEL_Vertex> verts = new List<DCEL_Vertex>();
                        verts.Add(vert1);
                        verts.Add(vert2);

                        List<vec2> finalpos = new List<vec2>();
                        finalpos.Add(this.model.GetVertexPosition_Public(vert1).Plus(this.input.GetMouseVel()));
                        finalpos.Add(this.model.GetVertexPosition_Public(vert2).Plus(this.input.GetMouseVel()));

                        this.model.MoveVerts_SetVertexPositions_NonRigid(verts, finalpos);
                    }
                }
                else
                {
                    // not mouse dragging
                    this.selectedVert = null;
                    this.selectedSeg = null;

                    // update selected geometry with selection search
                    vec2 mousePos = this.input.GetMousePos();
                    double selRadiusSq = this.selectionRadius * this.selectionRadius;

                    // select closest vert
                    List<DCEL_Vertex> vertsNearby = this.model.TEMP_GetNearbyVerts(mousePos, this.selectionRadius);

                    // Starts at -1 as an unset marker; the check on closestVertII < 0 makes the
                    // first candidate always become the current best.
                    double minClosestDist = -1.0;
                    if (vertsNearby.Count > 0)
                    {
                        int closestVertII = -1;
                        for (int c = 0; c < vertsNearby.Count; c++)
                        {
                            vec2 v = this.model.GetVertexPosition_Public(vertsNearby[c]);
                            double dist = mousePos.To(v).Len();

                            if (closestVertII < 0 || dist < minClosestDist)
                            {
                                closestVertII = c;
                                minClosestDist = dist;
                            }
                        }
                        if (closestVertII >= 0)
                        {
                            if (minClosestDist < this.selectionRadius)
                            {
                                this.selectedVert = vertsNearby[closestVertII];
                            }
                        }
                    }
                    
                    // select closest seg
                    List<DCEL_Lineseg> segsNearby = this.model.TEMP_GetNearbySegs(mousePos, this.selectionRadius);
                    
                    if (segsNearby.Count > 0)
                    {
                        double minClosestDist2 = -1.0;
                        int closestSegII = -1;
                        for (int c = 0; c < segsNearby.Count; c++)
                        {
                            vec2 p1 = this.model.GetVertexPosition_Public(this.model.GetLinesegStartVert(segsNearby[c]));
                            vec2 p2 = this.model.GetVertexPosition_Public(this.model.GetLinesegEndVert(segsNearby[c]));

                            // Segment picking uses a projection test. The mouse must project
                            // between the endpoints, and then the perpendicular distance to the
                            // line is compared.
                            vec2 segdir = p1.To(p2);

                            vec2 p1mouse = p1.To(mousePos);
                            double dotproj = p1mouse.Dot(segdir);
                            // Skips the segment when the mouse's foot point falls outside it.
                            // Example: p1=(0,0), p2=(10,0), mouse=(12,3) gives dot 120 > LenSq
                            // 100, so it is skipped, leaving ends to vertex picking.
                            if (dotproj < 0.0 || dotproj > segdir.LenSq())
                            {
                                continue;
                            }

                            vec2 segdirperp = segdir.Perp();
                            segdirperp.Normalize();
                            // Absolute dot product with the unit normal gives the distance to the
                            // line. Example: p1=(0,0), p2=(10,0), mouse=(4,3) gives 3.
                            double dist = Math.Abs(p1mouse.Dot(segdirperp));

                            if (closestSegII < 0 || dist < minClosestDist2)
                            {
                                closestSegII = c;
                                minClosestDist2 = dist;
                            }
                        }
                        if (closestSegII >= 0)
                        {
                            // Vertices win over segments, so near an endpoint the vertex is
                            // selected even if a segment is closer.
                            if (this.selectedVert == null && minClosestDist2 < this.selectionRadius)
                            {
                                this.selectedSeg = segsNearby[closestSegII];
                            }
                        }
                    }
                }

                // other input

                // WIP
                if (this.input.IsKeyPressed((int)Keys.D))
                {
                    DCEL_Group gr = null;
                    if (this.selectedVert != null)
                    {
                        gr = this.model.GetVertexGroup(this.selectedVert);
                    }
                    else if (this.selectedSeg != null)
                    {
                        gr = this.model.GetVertexGroup(this.model.GetLinesegStartVert(this.selectedSeg));
                    }

                    if (gr != null)
                    {
                        this.undoStack.Push(this.model.RecordFullModel());
                        this.model.SetGroupIsStatic(gr, !this.model.GetGroupIsStatic(gr));
                    }
                }

                // Needs a selected vertex, but toggles the secret-bridge flag on whichever vertex
                // the model reports closest to the mouse, which may differ from the selection.
                if (this.input.IsKeyPressed((int)Keys.E))
                {
                    if (this.selectedVert != null)
                    {
                        this.undoStack.Push(this.model.RecordFullModel());

                        DCEL_Vertex closestVert = this.model.MoveVerts_DEBUG_GetClosestVert(this.input.GetMousePos());
                        bool isSecretBridge = this.model.GetVertexIsSecretBridge(closestVert);
                        this.model.SetVertexIsSecretBridge(closestVert, !isSecretBridge);
                    }
                }

                // debug draws

                if (
                    (this.input.IsKeyDown((int)Keys.Q) || this.input.IsKeyDown((int)Keys.W)) &&
                    (this.selectedVert != null || this.selectedSeg != null)
                )
                {
                    // get verts selected by selection
                    List<DCEL_Vertex> verts = new List<DCEL_Vertex>();
                    List<DCEL_Lineseg> segs = new List<DCEL_Lineseg>();
                    if (this.selectedVert != null)
                    {
                        verts = this.model.GetGroupVerts(this.model.GetVertexGroup(this.selectedVert));
                        segs = this.model.GetGroupSegs(this.model.GetVertexGroup(this.selectedVert));
                    }
                    else if (this.selectedSeg != null)
                    {
                        verts = this.model.GetGroupVerts(this.model.GetVertexGroup(this.model.GetLinesegStartVert(this.selectedSeg)));
                        segs = this.model.GetGroupSegs(this.model.GetVertexGroup(this.model.GetLinesegStartVert(this.selectedSeg)));
                    }

                    this.rend.SetStyle(3.0f, 255, 0, 255, 0.5f);
                    for (int i = 0; i < verts.Count; i++)
                    {
                        vec2 p1 = this.model.GetVertexPosition_Public(verts[i]);
                        // Small 6x6 box centred on the vertex.
                        this.rend.DrawAABB(p1.x - 3.0, p1.x + 3.0, p1.y - 3.0, p1.y + 3.0);
                    }
                    for (int i = 0; i < segs.Count; i++)
                    {
                        vec2 p1 = this.model.GetVertexPosition_Public(this.model.GetLinesegStartVert(segs[i]));
                        vec2 p2 = this.model.GetVertexPosition_Public(this.model.GetLinesegEndVert(segs[i]));
                        this.rend.DrawLine(p1.x, p1.y, p2.x, p2.y);
                    }
                }
                else
                {
                    if (this.selectedVert != null)
                    {
                        vec2 p1 = this.model.GetVertexPosition_Public(this.selectedVert);
                        this.rend.SetStyle(3.0f, 255, 0, 255, 0.5f);
                        this.rend.DrawAABB(p1.x - 3.0, p1.x + 3.0, p1.y - 3.0, p1.y + 3.0);
                    }
                    else if (this.selectedSeg != null)
                    {
                        vec2 p1 = this.model.GetVertexPosition_Public(this.model.GetLinesegStartVert(this.selectedSeg));
                        vec2 p2 = this.model.GetVertexPosition_Public(this.model.GetLinesegEndVert(this.selectedSeg));

                        this.rend.SetStyle(3.0f, 255, 0, 255, 0.5f);
                        this.rend.DrawLine(p1.x, p1.y,p2.x, p2.y);
                    }
                    else
                    {
                        vec2 p1 = this.input.GetMousePos();
                        this.rend.SetStyle(1.0f, 255, 0, 255, 0.5f);
                        this.rend.DrawCircle(p1.x, p1.y, this.selectionRadius);
                    }
                }

                // Cursor marker for the pending click action: a plus for Z (create or split) and a
                // cross for X (delete).
                if (this.input.IsKeyDown((int)Keys.Z))
                {
                    vec2 p1 = this.input.GetMousePos();
                    this.rend.SetStyle(2.0f, 34, 34, 255, 1.0);
                    this.rend.DrawPlus(p1.x, p1.y, 6.0);
                }
                else if (this.input.IsKeyDown((int)Keys.X))
                {
                    vec2 p1 = this.input.GetMousePos();
                    this.rend.SetStyle(3.0f, 136, 34, 34, 1.0);
                    this.rend.DrawCross(p1.x, p1.y, 8.0);
                }

                // sanitize model
                if (this.input.IsKeyPressed((int)Keys.Enter))
                {
                    this.undoStack.Push(this.model.RecordFullModel());
                    this.model.SanitizeModel(this.rend, false);
                }
            }
            else if (this.editMode == 1)
            {
                // edit halfedges
                double margin = 8.0;
                double marginJoints = margin + 2.0;
                
                // Only segments within 32 units of the mouse get handles, so handles appear only
                // around the cursor.
                List<DCEL_Lineseg> nearbySegs = this.model.TEMP_GetNearbySegs(this.input.GetMousePos(), 32.0);
                List<DCEL_Halfedge> edges = new List<DCEL_Halfedge>();
                for (int i = 0; i < nearbySegs.Count; i++)
                {
                    // Right edge then left edge per segment. Each edge appends exactly one entry
                    // to linesEdge_1 and linesEdge_2, so index i means the same edge in all three
                    // lists.
                    edges.Add(this.model.GetLinesegRightEdge(nearbySegs[i]));
                    edges.Add(this.model.GetLinesegLeftEdge(nearbySegs[i]));
                }

                List<DCEL_Halfedge> joints = new List<DCEL_Halfedge>();
                List<DCEL_Halfedge> endcaps = new List<DCEL_Halfedge>();
                List<vec2> linesEdge_1 = new List<vec2>();
                List<vec2> linesEdge_2 = new List<vec2>();
                List<vec2> linesJoints_1 = new List<vec2>();
                List<vec2> linesJoints_2 = new List<vec2>();
                List<vec2> linesEndcaps_1 = new List<vec2>();
                List<vec2> linesEndcaps_2 = new List<vec2>();
                for (int i = 0; i < edges.Count; i++)
                {
                    DCEL_Halfedge ed = edges[i];

                    vec2 p1 = this.model.GetVertexPosition_Public(this.model.GetHalfedgeStartVert(ed));
                    vec2 p2 = this.model.GetVertexPosition_Public(this.model.GetHalfedgeEndVert(ed));
                    // dir runs from start to end; perp is its perpendicular scaled to margin.
                    vec2 dir = p1.To(p2);

                    vec2 perp = dir.Perp();
                    perp.Normalize();
                    perp.Scale(margin);

                    // Halving dir gives the midpoint. Example: p1=(0,0), p2=(20,0) gives a
                    // midpoint of (10,0) and a handle tip 8 units off it along perp.
                    dir.Scale(0.5);
                    vec2 p1m = p1.Plus(dir);
                    vec2 p1perp = p1m.Plus(perp);
                    linesEdge_2.Add(p1m);
                    linesEdge_1.Add(p1perp);

                    HalfedgeJointType jointType = this.model.GetJointType(ed);
                    // Endcap and joint lists grow only for matching edges, so joints[j] pairs with
                    // linesJoints_*[j] and endcaps[k] with linesEndcaps_*[k], not with edge
                    // indices.
                    if (jointType == HalfedgeJointType.endcap)
                    {
                        // Normalizing removes the earlier halving. The endcap handle points 10
                        // units back from the start vertex, opposite the edge direction.
                        dir.Normalize();
                        dir.Scale(-marginJoints);

                        endcaps.Add(ed);
                        linesEndcaps_1.Add(p1);
                        linesEndcaps_2.Add(p1.Plus(dir));
                    }
                    else if (
                        jointType == HalfedgeJointType.concave_bevel ||
                        jointType == HalfedgeJointType.convex_bevel ||
                        jointType == HalfedgeJointType.thickness_bevel
                    )
                    {
                        vec2 p2_2 = this.model.GetVertexPosition_Public(this.model.GetHalfedgeStartVert(ed.prev));
                        vec2 p3_2 = this.model.GetVertexPosition_Public(this.model.GetHalfedgeEndVert(ed.prev));
                        // perp was scaled to margin and is normalized again, so it can be summed
                        // with the unit normal of the previous halfedge.
                        perp.Normalize();

                        vec2 dir2 = p2_2.To(p3_2).Perp();
                        dir2.Normalize();

                        // The sum of the two unit normals points along the joint's bisector.
                        vec2 jointBisect = perp.Plus(dir2);
                        // If the two normals cancel, for example when the previous edge runs
                        // exactly back along this one, there is no bisector and this joint gets no
                        // handle. The edge handle added above is kept.
                        if (jointBisect.Len() < 1e-7)
                        {
                            continue;
                        }
                        jointBisect.Normalize();
                        jointBisect.Scale(marginJoints);

                        joints.Add(ed);
                        linesJoints_1.Add(p1);
                        linesJoints_2.Add(p1.Plus(jointBisect));
                    }
                }

                // The press only records a snapshot. The selection kept from the hover search is
                // then edited by the drag on the following frames.
                if (this.input.IsMousePressed())
                {
                    this.undoStack.Push(this.model.RecordFullModel());
                }
                else
                {
                    if (this.input.IsMouseDown())
                    {
                        // The drag changes thickness by the mouse velocity projected onto the
                        // edge's unit normal. Example: normal (0,1) and velocity (3,4) give
                        // velattr 4, so the thickness grows by 4.
                        if (this.selectedEdge != null)
                        {
                            // rightward shift thickness
                            vec2 mouseVel = this.input.GetMouseVel();
                            vec2 p1 = this.model.GetVertexPosition_Public(this.model.GetHalfedgeStartVert(this.selectedEdge));
                            vec2 p2 = this.model.GetVertexPosition_Public(this.model.GetHalfedgeEndVert(this.selectedEdge));
                            vec2 normal_l = p1.To(p2).Perp();
                            normal_l.Normalize();
                            double velattr = mouseVel.Dot(normal_l);

                            double thick = this.model.GetHalfedgeThickness(this.selectedEdge);
                            this.model.SetHalfedgeThickness(this.selectedEdge, thick + velattr);
                            
                            // The twin's thickness is read before any change. With none of E, Q or
                            // W held, the twin stays unchanged.
                            double twin_thick = this.model.GetHalfedgeThickness(this.model.GetHalfedgeTwin(this.selectedEdge));
                            if (this.input.IsKeyDown((int)Keys.E))
                            {
                                // opposite neighbor thickness always equal to this edge
                                this.model.SetHalfedgeThickness(this.model.GetHalfedgeTwin(this.selectedEdge), thick + velattr);
                            }
                            else if (this.input.IsKeyDown((int)Keys.Q))
                            {
                                // same offset in opposite direction as this edge (against motion) (with respect to its normal)
                                this.model.SetHalfedgeThickness(this.model.GetHalfedgeTwin(this.selectedEdge), twin_thick + velattr);
                            }
                            else if (this.input.IsKeyDown((int)Keys.W))
                            {
                                // same offset in opposite direction as this edge (with motion) (with respect to its normal)
                                this.model.SetHalfedgeThickness(this.model.GetHalfedgeTwin(this.selectedEdge), twin_thick - velattr);
                            }
                        }
                    }
                    else
                    {
                        this.selectedEdge = null;
                        this.selectedJoint = null;
                        this.selectedEndcap = null;

                        int closestEdge = -1;
                        int closestJoint = -1;
                        int closestEndcap = -1;
                        // One running minimum is shared by all three loops. A joint or endcap
                        // replaces an earlier pick only when strictly closer, so ties favour
                        // edges, then joints, and each later win clears the other indices.
                        double minDistEdge = -1.0;
                        vec2 mousePos = this.input.GetMousePos();
                        for (int i = 0; i < linesEdge_1.Count; i++)
                        {
                            // Edge handles are measured at their offset tip. Joints and endcaps
                            // are measured at the tip in their *_2 list.
                            double dist = linesEdge_1[i].To(mousePos).Len();
                            if (dist < this.selectionRadius)
                            {
                                if (minDistEdge < 0.0 || dist < minDistEdge)
                                {
                                    closestEdge = i;
                                    minDistEdge = dist;
                                }
                            }
                        }
                        for (int i = 0; i < linesJoints_1.Count; i++)
                        {
                            double dist = linesJoints_2[i].To(mousePos).Len();
                            if (dist < this.selectionRadius)
                            {
                                if (minDistEdge < 0.0 || dist < minDistEdge)
                                {
                                    closestEdge = -1;
                                    closestJoint = i;
                                    minDistEdge = dist;
                                }
                            }
                        }
                        for (int i = 0; i < linesEndcaps_1.Count; i++)
                        {
                            double dist = linesEndcaps_2[i].To(mousePos).Len();
                            if (dist < this.selectionRadius)
                            {
                                if (minDistEdge < 0.0 || dist < minDistEdge)
                                {
                                    closestEdge = -1;
                                    closestJoint = -1;
                                    closestEndcap = i;
                                    minDistEdge = dist;
                                }
                            }
                        }

                        if (closestEdge >= 0)
                        {
                            this.selectedEdge = edges[closestEdge];
                        }
                        else if (closestJoint >= 0)
                        {
                            this.selectedJoint = joints[closestJoint];
                        }
                        else if (closestEndcap >= 0)
                        {
                            this.selectedEndcap = endcaps[closestEndcap];
                        }
                    }
                }

                // Switches the contour of the selected edge or joint between regular and filled.
                // Other contour types stay as they are, though a snapshot is still pushed.
                if (this.input.IsKeyPressed((int)Keys.D))
                {
                    DCEL_Contour cont = null;
                    
                    if (this.selectedEdge != null)
                    {
                        cont = this.model.GetHalfedgeContour(this.selectedEdge);
                    }
                    else if (this.selectedJoint != null)
                    {
                        cont = this.model.GetHalfedgeContour(this.selectedJoint);
                    }

                    if (cont != null)
                    {
                        this.undoStack.Push(this.model.RecordFullModel());

                        ContourType ctype = this.model.GetContourType(cont);
                        if (ctype == ContourType.regular)
                        {
                            this.model.SetContourType(cont, ContourType.filled);
                        }
                        else if (ctype == ContourType.filled)
                        {
                            this.model.SetContourType(cont, ContourType.regular);
                        }
                    }
                }

                // A and S step the endcap ID of the endcap's start vertex by -1 or +1. The new
                // value is passed to the model as is.
                if (this.selectedEndcap != null)
                {
                    DCEL_Vertex v = this.model.GetHalfedgeStartVert(this.selectedEndcap);
                    int endcapID = this.model.GetVertexEndcapID(v);

                    int dir = 0;
                    if (this.input.IsKeyPressed((int)Keys.A))
                    {
                        dir = -1;
                    }
                    else if (this.input.IsKeyPressed((int)Keys.S))
                    {
                        dir = 1;
                    }
                    if (dir != 0)
                    {
                        this.undoStack.Push(this.model.RecordFullModel());
                        this.model.SetVertexEndcapID(v, endcapID + dir);
                    }
                }

                // hover drawing

                this.rend.SetStyle(1.0f, 34, 136, 34, 1.0);
                // Edge handles are drawn in green as a box at the tip and a line back to the
                // midpoint. Endcap and joint handles below are drawn in red.
                for (int i = 0; i < linesEdge_1.Count; i++)
                {
                    vec2 p1 = linesEdge_1[i];
                    vec2 p2 = linesEdge_2[i];
                    this.rend.DrawAABB(p1.x - 2.0, p1.x + 2.0, p1.y - 2.0, p1.y + 2.0);
                    this.rend.DrawLine(p1.x, p1.y, p2.x, p2.y);
                }
                this.rend.SetStyle(1.0f, 136, 34, 34, 1.0);
                for (int i = 0; i < linesEndcaps_1.Count; i++)
                {
                    vec2 p1 = linesEndcaps_2[i];
                    vec2 p2 = linesEndcaps_1[i];
                    this.rend.DrawAABB(p1.x - 2.0, p1.x + 2.0, p1.y - 2.0, p1.y + 2.0);
                    this.rend.DrawLine(p1.x, p1.y, p2.x, p2.y);
                }
                this.rend.SetStyle(1.0f, 136, 34, 34, 1.0);
                for (int i = 0; i < linesJoints_1.Count; i++)
                {
                    vec2 p1 = linesJoints_2[i];
                    vec2 p2 = linesJoints_1[i];
                    this.rend.DrawCircle(p1.x, p1.y, 2.0);
                    this.rend.DrawLine(p1.x, p1.y, p2.x, p2.y);
                }

                // selection drawing
                if (this.selectedEdge != null)
                {
                    for (int i = 0; i < edges.Count; i++)
                    {
                        // The selection from an earlier frame is looked up in this frame's lists
                        // by UID to find its handle position. If the edge is no longer near the
                        // cursor, nothing is drawn.
                        if (edges[i].UID == this.selectedEdge.UID)
                        {
                            vec2 p1 = linesEdge_1[i];
                            this.rend.SetStyle(3.0f, 255, 0, 255, 0.5f);
                            this.rend.DrawAABB(p1.x - 3.0, p1.x + 3.0, p1.y - 3.0, p1.y + 3.0);
                            break;
                        }
                    }
                }
                else if (this.selectedJoint != null)
                {
                    for (int i = 0; i < joints.Count; i++)
                    {
                        if (joints[i].UID == this.selectedJoint.UID)
                        {
                            vec2 p1 = linesJoints_2[i];
                            this.rend.SetStyle(3.0f, 255, 0, 255, 0.5f);
                            this.rend.DrawAABB(p1.x - 3.0, p1.x + 3.0, p1.y - 3.0, p1.y + 3.0);
                            break;
                        }
                    }
                }
                else if (this.selectedEndcap != null)
                {
                    for (int i = 0; i < endcaps.Count; i++)
                    {
                        if (endcaps[i].UID == this.selectedEndcap.UID)
                        {
                            vec2 p1 = linesEndcaps_2[i];
                            this.rend.SetStyle(3.0f, 255, 0, 255, 0.5f);
                            this.rend.DrawAABB(p1.x - 3.0, p1.x + 3.0, p1.y - 3.0, p1.y + 3.0);
                            break;
                        }
                    }
                }
                else
                {
                    vec2 p1 = this.input.GetMousePos();
                    this.rend.SetStyle(1.0f, 255, 0, 255, 0.5f);
                    this.rend.DrawCircle(p1.x, p1.y, this.selectionRadius);
                }
                
            }

            // TEMP ...
            if (input.IsKeyPressed((int)Keys.D1))
            {
                // Wraps through 0, 1, 2.
                drawFillStyle++;
                drawFillStyle %= 3;
            }
            if (input.IsKeyPressed((int)Keys.D2))
            {
                // Toggled on the edited model and copied to the rebuilt model before drawing.
                model.DEBUG_DrawJointPointLines = !model.DEBUG_DrawJointPointLines;
            }
            if (input.IsKeyPressed((int)Keys.D3))
            {
                drawGroups = !drawGroups;
            }
            if (input.IsKeyPressed((int)Keys.D4))
            {
                drawHalfedgeStyle++;
                drawHalfedgeStyle %= 3;

                // Reset first so the flag is true only while the style is 2.
                model.DEBUG_DrawHalfedgeJointFlags = false;
                if (drawHalfedgeStyle == 2)
                {
                    model.DEBUG_DrawHalfedgeJointFlags = true;
                }
            }
            if (input.IsKeyPressed((int)Keys.D5))
            {
                drawSecretsStyle++;
                drawSecretsStyle %= 3;
            }
            if (input.IsKeyPressed((int)Keys.D6))
            {
                drawModelStyle++;
                drawModelStyle %= 4;
            }

            // Every frame the edited model is recorded and rebuilt into a new model. Sanitizing
            // and exporting then act on that copy and leave the edited model untouched.
            DCEL_ModelRecord modelRecord = model.RecordFullModel();
            DCEL_Model modelConstructed = new DCEL_Model();
            modelConstructed.AddModelFromRecord(modelRecord);

            // The debug flags are copied over because the rebuilt model starts with its own
            // values. Joint types are solved only on the rebuilt model, so it draws the labelled
            // halfedges.
            modelConstructed.DEBUG_DrawJointPointLines = model.DEBUG_DrawJointPointLines;
            modelConstructed.DEBUG_DrawHalfedgeJointFlags = model.DEBUG_DrawHalfedgeJointFlags;

            modelConstructed.SanitizeModel(this.rend, false);
            // The exported geometry of the sanitized copy provides all the contour, fill, group
            // and secret drawing below.
            ExportedGeometry geom = modelConstructed.GenerateExportedGeometry(this.rend);
            

            if (drawModelStyle == 0 || drawModelStyle == 1)
            {
                geom.Draw_Debug_Contours(this.rend, drawFillStyle != 0);
            }
            if (drawModelStyle == 0 || drawModelStyle == 2)
            {
                // The fourth argument draws the edited model's halfedges only when halfedge style
                // is non-zero and joint flags are off; with flags on, the rebuilt model draws them
                // instead.
                model.Draw(this.rend, this.editMode == 0, true, drawHalfedgeStyle > 0 && !modelConstructed.DEBUG_DrawHalfedgeJointFlags, true);
                if (modelConstructed.DEBUG_DrawHalfedgeJointFlags)
                {
                    modelConstructed.Draw(this.rend, false, false, true, false);
                }
            }

            if (drawFillStyle == 1)
            {
                geom.Draw_Debug_Fills(this.rend, false);
            }
            else if (drawFillStyle == 2)
            {
                geom.Draw_Debug_Fills(this.rend, true);
            }
            if (drawGroups)
            {
                geom.Draw_Debug_Groups(this.rend);
            }
            // Called every frame; the style value 0 to 2 is passed on unchanged.
            geom.Draw_Debug_Secrets(this.rend, drawSecretsStyle);


            // Requests another paint, which makes OnPaint run as a continuous loop and gives the
            // once-per-frame meaning to Tick, velocities and pressed checks.
            this.Invalidate();
        }
    }
}
