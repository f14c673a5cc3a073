using TestApp.math;


namespace TestApp.editor.DCEL{
	//--------------------------------------------------------------------------------------------//

	// groups can replace layers, or be collections of non-overlapping layers

	public class DCEL_Group : DCEL_Object_Base {
		public DCEL_Vertex referenceVert;
		public bool isStatic;
		public DCEL_Group(){
			referenceVert = null;
			isStatic = true;
		}
		override public void Clear(){
			referenceVert = null;
			isStatic = true;
			base.Clear();
		}
	}

	// = face
	public class DCEL_Contour : DCEL_Object_Base {
		public DCEL_Halfedge referenceEdge;
		/// <summary>
		/// The -1 values for startingIndex and numPoints mark a contour that has not been placed
		/// into a flat list.
		/// </summary>
		public ContourType contourType;
		public int startingIndex;
		public int numPoints;
		// when exporting to the flat arrangement, this is the contour traversal number of this contour
		// during editing, this should change a lot!  reset it to -1 each time after you create it! (it's used in consolidation)
		// for example, a contour with 4 verts on the non-export boundary is split with 50 verts
		// (adds 2 to the contour list)
		// if the contours are re-generated, there will be fewer contours in the list (and different startingIndex's)
		// so there's not much sense in trying to maintain them as a new parameter
		public int exportedContourIndex;
		public DCEL_Contour(){
			referenceEdge = null;
			contourType = ContourType.regular;
			startingIndex = -1;
			numPoints = -1;
			exportedContourIndex = -1;
		}
		public override void Clear(){
			referenceEdge = null;
			contourType = ContourType.regular;
			startingIndex = -1;
			numPoints = -1;
			exportedContourIndex = -1;
			base.Clear();
		}
	}

} // end namespace
