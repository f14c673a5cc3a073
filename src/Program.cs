/*
 * Runs a Windows Forms test bench for polygon geometry. The user draws an outline with the mouse,
 * then views its ear-clipping triangulation and convex hull, and finally a border view that fills
 * the space between the hull and a box that follows the mouse. OnPaint drives everything: it ticks
 * the input once, calls the tick method of the current mode, and invalidates the form so the next
 * frame is painted. The Start methods switch appMode and prepare the shared lists, and the
 * processor and border modes reverse vertList when needed so it winds the way the triangulator and
 * hull routine expect. Main picks which form to run from the first command-line argument.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;


using TestApp.simpleFramework;
using TestApp.math;
using TestApp.editor;
using TestApp.editor.DCEL;
using TestApp.editor.ExportedData;


namespace TestApp{
	// Vertices are added one at a time, and the screen displays a live preview of the shape, indicating if it's valid,
	// and also the orientation by a red tinge.
	// A valid testcase will be convex or concave, but not degenerate, and not self intersecting.
	// The winding direction doesn't matter for the editor, but it will be corrected to counter-clockwise for the processor if need be.


	//*** main form ***//
	public class App_GeomTest : Form {

		/// <summary>
		/// Polled once per frame in OnPaint; the tick methods read mouse position and key edges
		/// from it.
		/// </summary>
		private SimpleInput input;
		private SimpleRenderer rend;

		/// <summary>
		/// 0 = editor, 1 = processor, 2 = border; OnPaint dispatches on it and each Start method
		/// sets it.
		/// </summary>
		private int appMode;

		/// <summary>
		/// Outline points in drawing order; StartProcessor and StartBorder may reverse the list in
		/// place, so stored indices refer to the order after that reversal.
		/// </summary>
		private List<vec2> vertList;
		/// <summary>
		/// Triangle corners and hull entries are indices into vertList; they are kept between
		/// frames and redrawn every tick until StartProcessor clears them.
		/// </summary>
		private List<IndexedTriangle> triList;
		private List<int> hullList;
		private List<int> borderList;
		/// <summary>
		/// These are positions within borderList, not vertex indices: the hull's leftmost, bottom
		/// (largest y), rightmost and top (smallest y) entries, between which TickBorder walks.
		/// </summary>
		private int borderIndexLeft;
		private int borderIndexBottom;
		private int borderIndexRight;
		private int borderIndexTop;

		/// <summary>
		/// One triangulated pocket per hull edge that skips over outline points.
		/// </summary>
		private List<TriangulatedPolygon> borderPolygons;


		public App_GeomTest(){

			Text = "testing!";
			Size = new Size( 800, 600 );
			StartPosition = FormStartPosition.CenterScreen;
			FormBorderStyle = FormBorderStyle.Fixed3D;
			// Every paint ends with Invalidate, so the form redraws continuously; double buffering
			// keeps those repaints from flickering.
			DoubleBuffered = true;
			BackColor = Color.FromArgb( 238, 238, 238 );

			rend = new SimpleRenderer();
			// The input object subscribes to this form's mouse and key events.
			input = new SimpleInput( this );

			vertList = new List<vec2>();
			triList = new List<IndexedTriangle>();
			hullList = new List<int>();
			borderList = new List<int>();
			borderPolygons = new List<TriangulatedPolygon>();

			borderIndexLeft = 0;
			borderIndexBottom = 0;
			borderIndexRight = 0;
			borderIndexTop = 0;


			appMode = 0;
			StartEditor();
		}


		//-----------------------------------------------//
		// EDITOR

		private void StartEditor(){
			appMode = 0;
			// Only the outline is dropped; the processor and border lists are left as they are and
			// are drawn only in their own modes.
			vertList.Clear();
		}

		private void TickEditor(){

			vec2 pos = input.GetMousePos();

			// snap to raster
			double rasterSize = 4.0;
			// Floor snaps down to the 4-pixel grid, e.g. x = 13.7 gives 4 * floor(3.425) = 12, and
			// -1 gives -4.
			double posx = rasterSize * System.Math.Floor( pos.x / rasterSize );
			double posy = rasterSize * System.Math.Floor( pos.y / rasterSize );

			vec2 viewPos = new vec2( posx, posy );

			// add/remove verts
			if( input.IsMousePressed() ){
				// With Z held and fewer than 3 points, the click neither closes nor adds a point.
				if( input.IsKeyDown( (byte)Keys.Z ) ){
					// close
					if( vertList.Count > 2 ){
						StartProcessor();
						// Returning skips this frame's drawing, since the mode has changed and
						// vertList may now be reversed.
						return;
					}
				} else if( input.IsKeyDown( (byte)Keys.X ) ){
					// remove last
					if( vertList.Count > 0 ){
						vertList.RemoveAt( vertList.Count - 1 );
					}
				} else {
					vertList.Add( viewPos );
				}
			}

			// display
			rend.SetStyle( 1.0, 0, 0, 0, 1.0 );

			// Open polyline through the placed points; the closing edge appears only in the
			// preview below.
			for( int i=0; i<vertList.Count-1; i++ ){
				vec2 p0 = vertList[i];
				vec2 p1 = vertList[i+1];
				rend.DrawLine( p0.x, p0.y, p1.x, p1.y );
			}

			// Previews the closing edge while Z is held; it turns red when the signed area is zero
			// or positive, which is the winding StartProcessor reverses.
			if( input.IsKeyDown( (byte)Keys.Z ) && vertList.Count > 2 ){
				// draw closed segments
				rend.SetStyle( 1.0, 0, 0, 0, 0.2 );
				if( CalcPolygonSignedArea( vertList ) >= 0 ){
					rend.SetStyle( 2.0, 136, 34, 34, 1.0 );
				}
				vec2 p0 = vertList[0];
				vec2 p1 = vertList[vertList.Count-1];
				rend.DrawLine( p0.x, p0.y, p1.x, p1.y );
			} else {
				if( vertList.Count > 0 ){
					// new segments
					if( input.IsKeyDown( (byte)Keys.X ) ){
						// Shows the segment the outline would end with after removing the last
						// point, running from the cursor to the second-last point.
						if( vertList.Count > 1 ){
							rend.SetStyle( 1.0, 0, 0, 0, 0.2 );
							vec2 p0 = viewPos;
							vec2 p1 = vertList[vertList.Count-2];
							rend.DrawLine( p0.x, p0.y, p1.x, p1.y );
						}
					} else {
						// Rubber-band segment from the last point to the snapped cursor, where the
						// next click would add a point.
						rend.SetStyle( 1.0, 0, 0, 0, 0.2 );
						vec2 p0 = viewPos;
						vec2 p1 = vertList[vertList.Count-1];
						rend.DrawLine( p0.x, p0.y, p1.x, p1.y );
					}
				}
			}

			// show vertices that are concave
			if( vertList.Count > 3 ){
				// Each concave corner gets a 4 by 4 box centered on it, and only once there are at
				// least 4 points.
				rend.SetStyle( 1.0, 136, 34, 34, 1.0 );
				// IsVertConcave holds for the processor's winding; a clockwise outline is read backwards.
				bool clockwise = CalcPolygonSignedArea( vertList ) > 0;
				for( int i=0; i<vertList.Count; i++ ){
					// Adding Count before the modulo keeps i-1 from going negative, so at i = 0
					// the neighbours are the last point and point 1.
					vec2 a = vertList[ ( i-1 + vertList.Count ) % vertList.Count  ];
					vec2 b = vertList[ ( i ) % vertList.Count ];
					vec2 c = vertList[ ( i+1 ) % vertList.Count ];
					if( ( clockwise ? IsVertConcave( c, b, a ) : IsVertConcave( a, b, c ) ) == 1 ){
						rend.DrawAABB( b.x-2, b.x+2, b.y-2, b.y+2 );
					}
				}
			}
		}


		//-----------------------------------------------//
		// PROCESSOR

		private void StartProcessor(){

			appMode = 1;
			// Old results index the old vertex order, so they are cleared before vertList can be
			// reversed.
			triList.Clear();
			hullList.Clear();

			// make sure to make a CCW winding for the processor
			if( CalcPolygonSignedArea( vertList ) > 0 ){
				// Reversing in place gives a negative signed area, the winding IsVertConcave,
				// TestPointTriangle and the hull routine treat as counter-clockwise.
				vertList.Reverse();
			}
		}

		private void TickProcessor(){

			// Key presses are edge-triggered, so holding a key acts only once.
			if( input.IsKeyPressed( (byte)Keys.Back ) ){
				StartEditor();
				return;
			}

			if( input.IsKeyPressed( (byte)Keys.Enter ) ){
				StartBorder();
				return;
			}

			// Each result is computed once per press and kept in its list, so the drawing below
			// repeats it every frame without recomputing.
			if( input.IsKeyPressed( (byte)Keys.D1 ) ){
				// partition
				triList = Triangulate(vertList);
			} else if( input.IsKeyPressed( (byte)Keys.D2 ) ){
				// hull
				hullList = GenerateConvexHull(vertList);
			}

			// display
			rend.SetStyle( 3.0, 0, 0, 0, 0.2 );
			for( int i=0; i<vertList.Count; i++ ){
				vec2 p0 = vertList[i];
				// The modulo wraps the last point back to the first, so the outline is drawn
				// closed.
				vec2 p1 = vertList[ (i+1) % vertList.Count ];
				rend.DrawLine( p0.x, p0.y, p1.x, p1.y );
			}

			if( triList.Count > 0 ){
				rend.SetStyle( 0, 136, 34, 34, 1.0 );
				for( int i=0; i<triList.Count; i++ ){
					IndexedTriangle tri = triList[i];
					vec2 a = vertList[ tri.i0 ];
					vec2 b = vertList[ tri.i1 ];
					vec2 c = vertList[ tri.i2 ];
					DrawTri( a, b, c );
				}
			}
			if( hullList.Count > 0 ){
				rend.SetStyle( 4.0, 34, 136, 34, 0.4 );
				for( int i=0; i<hullList.Count; i++ ){
					vec2 p0 = vertList[ hullList[i] ];
					vec2 p1 = vertList[ hullList[ (i+1) % hullList.Count ] ];
					rend.DrawLine( p0.x, p0.y, p1.x, p1.y );
				}
			}
		}

		//-----------------------------------------------//
		// BORDER

		private void StartBorder(){
			appMode = 2;

			borderList.Clear();

			// make sure to make a CCW winding for the processor
			if( CalcPolygonSignedArea( vertList ) > 0 ){
				vertList.Reverse();
			}

			// The pocket loop below assumes that walking forward in vertList from one hull entry
			// reaches the next one.
			borderList = GenerateConvexHull(vertList);
			// When the hull's signed area is positive, the method prints a warning and returns
			// before any pockets are built.
			if( CalcPolygonSignedArea_Indexed( borderList, vertList ) > 0 ){
				Console.WriteLine("WARNING!! StartBorder() is having problems with hull winding..: " + CalcPolygonSignedArea_Indexed( borderList, vertList ));
				return;
			}

			borderPolygons.Clear();

			for( int i=0; i<borderList.Count; i++ ){
				int indexFirst = borderList[i];
				int indexSecond = borderList[ (i+1) % borderList.Count ];
				// Counts the forward steps along the outline between two hull vertices, with
				// wrapping: with 10 points, hull entries 8 then 1 give (1 - 8 + 10) % 10 = 3.
				int delta = (indexSecond - indexFirst + vertList.Count) % vertList.Count;
				if( delta < 0 ){
					Console.WriteLine("WARNING!! StartBorder() is having problems with a delta between hull indices..: " + indexFirst + "," + indexSecond + ".." + delta);
					return;
				}
				// Equal consecutive hull indices mean a repeated hull vertex, and setup stops
				// there.
				if( delta == 0 ){
					Console.WriteLine("WARNING!! StartBorder() found coincident hull indices..: " + indexFirst + "," + indexSecond + ".." + delta);
					return;
				}
				if( delta == 1 ){
					// no internal verts
					continue;
				}

				// The pocket is the outline stretch from indexFirst to indexSecond inclusive,
				// which is delta + 1 points closed by the hull edge itself; delta = 3 gives 4
				// points.
				List<vec2> outlineList = new List<vec2>();
				for( int j=0; j<=delta; j++ ){
					vec2 v = vertList[ (indexFirst+j)%vertList.Count ].Clone();
					outlineList.Add( v );
				}
				// Whichever way the stretch winds, Triangulate receives it with a non-positive
				// signed area.
				if( CalcPolygonSignedArea( outlineList ) > 0 ){
					outlineList.Reverse();
				}

				// These triangles index outlineList, not vertList.
				List<IndexedTriangle> tList = Triangulate( outlineList );

				TriangulatedPolygon tp = new TriangulatedPolygon( outlineList, tList );
				borderPolygons.Add( tp );
			}


			borderIndexLeft = 0;
			borderIndexBottom = 0;
			borderIndexRight = 0;
			borderIndexTop = 0;

			// All four extremes start at hull position 0; the strict comparisons below keep the
			// earliest position when several hull vertices share an extreme coordinate.
			double minX = vertList[ borderList[0] ].x;
			double maxX = vertList[ borderList[0] ].x;
			double minY = vertList[ borderList[0] ].y;
			double maxY = vertList[ borderList[0] ].y;

			for( int i=1; i<borderList.Count; i++ ){
				vec2 v = vertList[ borderList[i] ];
				if( v.x < minX ){ 
					minX = v.x; 
					borderIndexLeft = i;
				}
				if( v.x > maxX ){ 
					maxX = v.x;
					borderIndexRight = i;
				}
				// Screen y grows downward, so the smallest y is the top and the largest is the
				// bottom.
				if( v.y < minY ){ 
					minY = v.y;
					borderIndexTop = i;
				}
				if( v.y > maxY ){ 
					maxY = v.y;
					borderIndexBottom = i;
				}
			}
		}

		private void TickBorder(){

			if( input.IsKeyPressed( (byte)Keys.Back ) ){
				StartEditor();
				return;
			}

			// Half-extents of the box centered on the mouse, which spans 200 by 150 pixels.
			double boxSizeX = 100.0;
			double boxSizeY = 75.0;

			double cameraPX = input.GetMousePos().x;
			double cameraPY = input.GetMousePos().y;
			// Box edges pushed out by a 4-pixel margin: with the mouse at (400, 300), the left and
			// right limits are 296 and 504, and the top and bottom are 221 and 379.
			double dcameraPX = cameraPX - boxSizeX - 4;
			double acameraPX = cameraPX + boxSizeX + 4;
			double dcameraPY = cameraPY - boxSizeY - 4;
			double acameraPY = cameraPY + boxSizeY + 4;

			rend.SetStyle( 1.0, 0, 0, 0, 1.0 );

			// draw border
			{
				// left
				{
					// The four chains go once around the hull, swept down, right, up and left in
					// turn. Each side first draws a corner quad from its extreme vertex out to the
					// matching margin corner, and where the vertex already lies past the margin on
					// an axis, Min or Max keeps the vertex's own coordinate there.
					vec2 p0 = vertList[ borderList[borderIndexLeft] ];
					vec2 p1 = new vec2( p0.x, System.Math.Max( p0.y, acameraPY ) );
					vec2 p2 = new vec2( System.Math.Min( p0.x, dcameraPX ), System.Math.Max( p0.y, acameraPY ) );
					vec2 p3 = new vec2( System.Math.Min( p0.x, dcameraPX ), p0.y );
					DrawQuad( p0, p1, p2, p3 );
					// Walks hull positions forward from the leftmost entry to the bottom entry,
					// sweeping each hull edge straight down to the bottom margin.
					for( int i=borderIndexLeft; i!=borderIndexBottom; i=(i+1)%borderList.Count ){
						vec2 v0 = vertList[ borderList[i] ];
						vec2 v1 = vertList[ borderList[ (i+1)%borderList.Count ] ];
						vec2 p0a = new vec2( v1.x, System.Math.Max( v1.y, acameraPY ) );
						vec2 p1a = new vec2( v0.x, System.Math.Max( v0.y, acameraPY ) );
						DrawQuad( v0, v1, p0a, p1a );
					}
				}
				// bottom
				{
					vec2 p0 = vertList[ borderList[borderIndexBottom] ];
					vec2 p1 = new vec2( System.Math.Max( p0.x, acameraPX ), p0.y );
					vec2 p2 = new vec2( System.Math.Max( p0.x, acameraPX ), System.Math.Max( p0.y, acameraPY ) );
					vec2 p3 = new vec2( p0.x, System.Math.Max( p0.y, acameraPY ) );
					DrawQuad( p0, p1, p2, p3 );
					// The chain from bottom to rightmost is swept right to the right margin.
					for( int i=borderIndexBottom; i!=borderIndexRight; i=(i+1)%borderList.Count ){
						vec2 v0 = vertList[ borderList[i] ];
						vec2 v1 = vertList[ borderList[ (i+1)%borderList.Count ] ];
						vec2 p0a = new vec2( System.Math.Max( v1.x, acameraPX ), v1.y );
						vec2 p1a = new vec2( System.Math.Max( v0.x, acameraPX ), v0.y );
						DrawQuad( v0, v1, p0a, p1a );
					}
				}
				// right
				{
					vec2 p0 = vertList[ borderList[borderIndexRight] ];
					vec2 p1 = new vec2( p0.x, System.Math.Min( p0.y, dcameraPY ) );
					vec2 p2 = new vec2( System.Math.Max( p0.x, acameraPX ), System.Math.Min( p0.y, dcameraPY ) );
					vec2 p3 = new vec2( System.Math.Max( p0.x, acameraPX ), p0.y );
					DrawQuad( p0, p1, p2, p3 );
					// The chain from rightmost to top is swept up to the top margin.
					for( int i=borderIndexRight; i!=borderIndexTop; i=(i+1)%borderList.Count ){
						vec2 v0 = vertList[ borderList[i] ];
						vec2 v1 = vertList[ borderList[ (i+1)%borderList.Count ] ];
						vec2 p0a = new vec2( v1.x, System.Math.Min( v1.y, dcameraPY ) );
						vec2 p1a = new vec2( v0.x, System.Math.Min( v0.y, dcameraPY ) );
						DrawQuad( v0, v1, p0a, p1a );
					}
				}
				// top
				{
					vec2 p0 = vertList[ borderList[borderIndexTop] ];
					vec2 p1 = new vec2( System.Math.Min( p0.x, dcameraPX ), p0.y );
					vec2 p2 = new vec2( System.Math.Min( p0.x, dcameraPX ), System.Math.Min( p0.y, dcameraPY ) );
					vec2 p3 = new vec2( p0.x, System.Math.Min( p0.y, dcameraPY ) );
					DrawQuad( p0, p1, p2, p3 );
					// The chain from top back to leftmost closes the loop; if two extremes share a
					// position, the loop between them is empty and only the corner quad is drawn.
					for( int i=borderIndexTop; i!=borderIndexLeft; i=(i+1)%borderList.Count ){
						vec2 v0 = vertList[ borderList[i] ];
						vec2 v1 = vertList[ borderList[ (i+1)%borderList.Count ] ];
						vec2 p0a = new vec2( System.Math.Min( v1.x, dcameraPX ), v1.y );
						vec2 p1a = new vec2( System.Math.Min( v0.x, dcameraPX ), v0.y );
						DrawQuad( v0, v1, p0a, p1a );
					}
				}
			}

			// draw internal parts
			if( borderPolygons.Count > 0 ){
				rend.SetStyle( 0.0, 136, 34, 34, 1.0 );
				for( int i=0; i<borderPolygons.Count; i++ ){
					TriangulatedPolygon p = borderPolygons[i];
					for( int j=0; j<p.tList.Count; j++ ){
						IndexedTriangle t = p.tList[j];
						// Pocket triangles index the pocket's own vList, not vertList.
						vec2 v0 = p.vList[t.i0];
						vec2 v1 = p.vList[t.i1];
						vec2 v2 = p.vList[t.i2];
						DrawTri( v0, v1, v2 );
					}
				}
			}

			// draw camera/sprite box
			rend.SetStyle( 1.0, 255, 255, 255, 1.0 );
			// Arguments run min x, max x, min y, max y; the margins used above reach 4 pixels past
			// this box.
			rend.DrawAABB( cameraPX - boxSizeX, cameraPX + boxSizeX, cameraPY - boxSizeY, cameraPY + boxSizeY );

			// draw edit outline
			rend.SetStyle( 3.0, 0, 0, 0, 0.2 );
			// The closed edit outline is drawn on top of everything else.
			for( int i=0; i<vertList.Count; i++ ){
				vec2 a = vertList[ i ];
				vec2 b = vertList[ (i+1) % vertList.Count ];
				rend.DrawLine( a.x, a.y, b.x, b.y );
			}

		}

		// helper
		private void DrawTri( vec2 p0, vec2 p1, vec2 p2 ){
			// Draws only the three edges, with no fill.
			rend.DrawLine( p0.x, p0.y, p1.x, p1.y );
			rend.DrawLine( p1.x, p1.y, p2.x, p2.y );
			rend.DrawLine( p2.x, p2.y, p0.x, p0.y );
		}
		private void DrawQuad( vec2 p0, vec2 p1, vec2 p2, vec2 p3 ){
			// The quad is split along the p0-p2 diagonal, so that diagonal is drawn too, and the
			// corners must be given in order around the quad.
			DrawTri( p0, p1, p2 );
			DrawTri( p0, p2, p3 );
		}


		//-----------------------------------------------//
		// UTIL

		private double TriangleSignedArea( vec2 a, vec2 b, vec2 c ){
			// Half the cross product of b - a and c - a: a = (0,0), b = (4,0), c = (0,4) gives 0.5
			// * (16 - 0) = 8, and this turn is clockwise on a y-down screen.
			return 0.5 * ( (b.x - a.x)*(c.y - a.y) - (c.x - a.x)*(b.y - a.y) );
		}

		// (signedArea is + for CCW winding order, but Y is swapped, making it negative)
		private double CalcPolygonSignedArea( List<vec2> vList ){
			// Adds signed triangle areas in a fan from point 0, which matches the shoelace area
			// because parts of the fan outside the polygon cancel by sign; fewer than 3 points
			// give 0 and an empty list throws on vList[0].
			double signedArea = 0.0;
			vec2 p0 = vList[0];

			for( int i=1; i<vList.Count-1; i++ ){
				// fan-fold
				vec2 p1 = vList[i];
				vec2 p2 = vList[ i+1 ];
				signedArea += TriangleSignedArea( p0, p1, p2 );
			}

			return signedArea;
		}

		private double CalcPolygonSignedArea_Indexed( List<int> iList, List<vec2> vList ){
			double signedArea = 0.0;
			// Same fan sum, but it reads points through an index list such as a hull.
			vec2 p0 = vList[ iList[ 0 ] ];

			for( int i=1; i<iList.Count-1; i++ ){
				// fan-fold
				vec2 p1 = vList[ iList[ i ] ];
				vec2 p2 = vList[ iList[ i+1 ] ];
				signedArea += TriangleSignedArea( p0, p1, p2 );
			}

			return signedArea;
		}

		private int IsVertConcave( vec2 a, vec2 b, vec2 c ){
			// s is the cross product of (b - a) and (c - b): a = (0,0), b = (4,0), c = (4,4) gives
			// 4 * 4 = 16 > 0, which counts as concave. Straight corners (s = 0) count as convex,
			// so collinear points are never marked or tested as ear blockers.
			double s = (c.x - b.x) * (a.y - b.y)  +  (c.y - b.y) * (b.x - a.x);
			// take into account that Y is inverted, so != 0
			if( 0 < s ) {
				return 1;
			}
			return 0;
		}

		private int TestPointTriangle( vec2 p, vec2 a, vec2 b, vec2 c ){
			// for CCW
			double ab = (p.x - a.x) * (a.y - b.y) +  (p.y - a.y) * (b.x - a.x);
			if( 0 < ab ){ return 0; }
			double bc = (p.x - b.x) * (b.y - c.y) +  (p.y - b.y) * (c.x - b.x);
			if( 0 < bc ){ return 0; }
			double ca = (p.x - c.x) * (c.y - a.y) +  (p.y - c.y) * (a.x - c.x);
			if( 0 < ca ){ return 0; }
			// take into account that Y is inverted, so != 0
			return 1;
		}


		//-----------------------------------------------//
		// TRIANGULATOR (ear clipping)

		private List<IndexedTriangle> Triangulate( List<vec2> vList ){
			// based on the ear-clipping algorithm

			var tList = new List<IndexedTriangle>();

			// create doubly-linked list of indices
			int originalNumVerts = vList.Count;
			// listPrev and listNext form a circular doubly linked list of vertex indices. Clipping
			// an ear unlinks one vertex in constant time without shifting the rest, so triangle
			// indices stay valid for vList.
			List<int> listPrev = new List<int>( originalNumVerts );
			List<int> listNext = new List<int>( originalNumVerts );
			for( int i=0; i<originalNumVerts; i++ ){
				listPrev.Add( i-1 );
				listNext.Add( i+1 );
			}
			// Wraps both ends so vertex 0 and the last vertex are neighbours.
			listPrev[ 0 ] = originalNumVerts - 1;
			listNext[ originalNumVerts - 1 ] = 0;
			
			// flag convex (0) or concave (1) verts
			List<int> flagConcave = new List<int>( originalNumVerts );
			int numConcave = 0;
			for( int i=0; i<originalNumVerts; i++ ){
				int concave = IsVertConcave( vList[ listPrev[i] ], vList[ i ], vList[ listNext[i] ] );
				flagConcave.Add( concave );
				numConcave += concave;
			}

			// perform ear-clipping
			int curIndex = 0;
			int numVertsRemaining = originalNumVerts;

			// Stops once three vertices remain or none is concave; what remains is convex and is
			// fanned below.
			while( numVertsRemaining > 3 && numConcave > 0 ){

				// Const time.
				bool foundEar = true;
				// Only a convex corner can be an ear, and it is rejected if any concave vertex
				// lies in or on the triangle prev, cur, next.
				if( flagConcave[ curIndex ] == 0 ){
					// Linear time.
					int nn = listNext[ listNext[ curIndex ] ];
					// nn starts two steps ahead and stops at prev, so the triangle's own corners
					// are never tested.
					while( nn != listPrev[ curIndex ] ){
						if( flagConcave[ nn ] != 0 ){
							if( TestPointTriangle( vList[nn], vList[ listPrev[curIndex] ], vList[ curIndex ], vList[ listNext[curIndex] ] ) != 0 ){
								foundEar = false;
								break;
							}
						}

						nn = listNext[ nn ];
					}
				} else {
					foundEar = false;
				}

				if( foundEar == true ){

					// new triangle
					IndexedTriangle tri = new IndexedTriangle( curIndex, listPrev[ curIndex ], listNext[ curIndex ] );
					tList.Add( tri );

					// clip ear
					listNext[ listPrev[ curIndex ] ] = listNext[ curIndex ];
					listPrev[ listNext[ curIndex ] ] = listPrev[ curIndex ];
					numVertsRemaining--;

					// update verts adjacent to the new triangle
					if( flagConcave[ listNext[ curIndex ] ] == 1 ){
						int c = IsVertConcave( vList[ listPrev[ listNext[ curIndex ] ] ], vList[ listNext[ curIndex] ], vList[ listNext[ listNext[ curIndex ] ] ] );
						flagConcave[ listNext[ curIndex ] ] = c;
						numConcave += c-1;
					}
					if( flagConcave[ listPrev[ curIndex ] ] == 1 ){
						int c = IsVertConcave( vList[ listPrev[ listPrev[ curIndex ] ] ], vList[ listPrev[ curIndex] ], vList[ listNext[ listPrev[ curIndex ] ] ] );
						flagConcave[ listPrev[ curIndex ] ] = c;
						numConcave += c-1;
					}

					// move to next ear
					curIndex = listPrev[ curIndex ];
				} else {
					curIndex = listNext[ curIndex ];
				}
			}

			// there are no more ears
			int indexFirst = curIndex;
			int indexSecond = listNext[ indexFirst ];
			int indexThird = listNext[ indexSecond ];
			while( numVertsRemaining > 2 ){
				// generate arbitrary fan-folded triangles
				IndexedTriangle tri = new IndexedTriangle( indexFirst, indexSecond, indexThird );
				tList.Add( tri );
				indexSecond = indexThird;
				indexThird = listNext[ indexThird ];

				numVertsRemaining--;
			}

			return tList;
		}

		/// <summary>
		/// Pairs a pocket's own points with triangles whose indices refer to that list.
		/// </summary>
		private struct TriangulatedPolygon {
			public List<vec2> vList;
			public List<IndexedTriangle> tList;
			public TriangulatedPolygon( List<vec2> v, List<IndexedTriangle> t ){
				vList = v;
				tList = t;
			}
		}
		/// <summary>
		/// Inside this form, this nested type is the one named IndexedTriangle, ahead of the type
		/// with that name in the imported ExportedData namespace.
		/// </summary>
		private struct IndexedTriangle {
			public int i0;
			public int i1;
			public int i2;
			public IndexedTriangle( int in0, int in1, int in2 ){
				i0 = in0;
				i1 = in1;
				i2 = in2;
			}
		}

		//-----------------------------------------------//
		// CONVEX HULL (deque-based)

		private List<int> GenerateConvexHull( List<vec2> vList ){

			int originalNumVerts = vList.Count;

			// verts on the hull
			List<int> hullVertIndices = new List<int>();

			// temporary memory for sorting the verts into a deque
			List<int> heap = new List<int>( originalNumVerts * 2 + 1 );
			// 2n + 1 slots are enough, because each vertex from 3 on moves the bottom down by at
			// most one and the top up by at most one; with n = 10 the bottom stays at 1 or above
			// and the top at 18 or below.
			for( int i=0; i<(2*originalNumVerts+1); i++ ){
				heap.Add( -1 );
			}

			// use the stack as a write-once stack (actually a dequeue from the center)
			int stackBottom = originalNumVerts - 2;
			// The deque holds the hull as a closed chain with the same vertex at both ends, here
			// vertex 2 at positions bottom and bottom + 3.
			int stackTop = stackBottom + 3;
			heap[ stackBottom ] = 2;
			heap[ stackTop ] = 2;

			// make sure that (0,1,2) forms a counterclockwise triple
			if( IsVertConcave( vList[0], vList[1], vList[2] ) == 0 ){
				// it's  counterclockwise (if not coincident), so preserve that
				heap[ stackBottom + 1 ] = 0;
				heap[ stackBottom + 2 ] = 1;
			} else {
				// it's clockwise, so reverse it
				heap[ stackBottom + 1 ] = 1;
				heap[ stackBottom + 2 ] = 0;
			}

			for( int i=3; i<originalNumVerts; ++i ){
				// Vertex i is added only if it lies on the concave side of the bottom edge or the
				// top edge; otherwise it is skipped.
				if( IsVertConcave( vList[ heap[stackBottom] ], vList[ heap[stackBottom+1] ], vList[i] ) == 1 
					|| IsVertConcave( vList[ heap[stackTop-1] ], vList[ heap[stackTop] ], vList[i] ) == 1 ){

					// search from the bottom of the stack
					while( IsVertConcave( vList[ heap[stackBottom] ], vList[ heap[stackBottom+1] ], vList[i] ) == 1 ){
						// Pops from the bottom while i makes a concave turn with the bottom edge,
						// then pushes i below what remains.
						++stackBottom;
					}
					heap[ --stackBottom ] = i;

					// search from the top of the stack
					while( IsVertConcave( vList[ heap[stackTop-1] ], vList[ heap[stackTop] ], vList[i] ) == 1 ){
						// The same pop and push at the top, so i again sits at both ends.
						--stackTop;
					}
					heap[ ++stackTop ] = i;
				}
			}

			// copy the hull indices out of the deque
			for( int i=0; i<stackTop-stackBottom; i++ ){
				hullVertIndices.Add( heap[ stackBottom + i ] );
			}

			// done
			return hullVertIndices;
		}


		//-----------------------------------------------//

		protected override void OnPaint( PaintEventArgs e ){

			rend.Clear( e.Graphics );

			// Ticking input once per frame makes pressed and released flags last exactly one frame
			// for the mode logic.
			input.Tick();

			if( appMode == 0 ){
				TickEditor();
			} else if( appMode == 1 ){
				TickProcessor();
			} else if( appMode == 2 ){
				TickBorder();
			}

			// Requests another paint at once, which turns OnPaint into the frame loop.
			this.Invalidate();
		}



	} // end class App_GeomTest


	static class Program
	{
		/// <summary>
		/// Windows Forms needs a single-threaded apartment on the UI thread.
		/// The first argument picks the window: geom, thickness, physics [SCENE], else the DCEL editor.
		/// </summary>
		[STAThread]
		static void Main( string[] args )
		{
			System.Windows.Forms.Application.EnableVisualStyles();
			System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(false);
			// Missing arguments become empty strings instead of being indexed.
			string mode = args.Length > 0 ? args[0] : "";
			Form form = mode == "geom" ? new App_GeomTest()
				: mode == "thickness" ? new App_ThicknessSolverTest()
				: mode == "physics" ? new App_PhysicsTest( args.Length > 1 ? args[1] : "" )
				: (Form)new App_DCELTest();
			// Run blocks until the chosen form closes.
			Application.Run(form);
		}
	}

} // end namespace
