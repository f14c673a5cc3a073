/*
 * A DCEL vertex holding its position, one linked halfedge and per-vertex endcap, group and index
 * data. The constructor and Clear set the same defaults, with -1 marking unset indices.
 */
using TestApp.math;

namespace TestApp.editor.DCEL
{
	public class DCEL_Vertex : DCEL_Object_Base
	{
		public DCEL_Halfedge halfedge;
		
		// Vertex data
		public vec2 pos;
		
		public int endcapID;
		public double endcapOrn;
		public bool isSecretBridge;
		
		public int groupID;
		public int groupID_old;
		public int tempFlag;
		
		public int pointIndex;
		
		public DCEL_Vertex()
		{
			pos = new vec2(0.0, 0.0);
			halfedge = null;
			endcapID = 0;
			endcapOrn = 0.0;
			isSecretBridge = false;
			groupID = -1;
			groupID_old = -1;
			pointIndex = -1;
			
			tempFlag = -1;
		}
		
		/// <summary>
		/// Resets in place, keeping the same pos object, then runs the base Clear so the vertex can
		/// be reused.
		/// </summary>
		public override void Clear()
		{
			// Vertex data
			
			pos.x = 0.0;
			pos.y = 0.0;
			
			halfedge = null;
			endcapID = 0;
			endcapOrn = 0.0;
			isSecretBridge = false;
			groupID = -1;
			groupID_old = -1;
			pointIndex = -1;
			
			tempFlag = -1;
			
			base.Clear();
		}
	}
}
