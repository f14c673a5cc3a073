/*
 * Gathers MeshTriRecord entries under a group ID. GetList hands out the stored list itself, so
 * callers that modify it change the group.
 */
using System.Collections.Generic;

using TestApp.simulation;
using TestApp.editor.DCEL;

namespace TestApp.editor.SecretComputation
{
    public class MeshGroup
    {
        public int groupID;
        List<MeshTriRecord> triInGroupList;

        public MeshGroup(int _groupID)
        {
            groupID = _groupID;
            triInGroupList = new List<MeshTriRecord>();
        }

        public void Add(MeshTriRecord mtr)
        {
            triInGroupList.Add(mtr);
        }

        public List<MeshTriRecord> GetList()
        {
            return triInGroupList;
        }

        public int TEMP__FindGroupID()
        {
            // Reads the tag of the first record's incident face and returns -1 for an empty group;
            // later records are not consulted.
            if (triInGroupList.Count > 0)
            {
                return triInGroupList[0].directedEdge.incidentFace.tag;
            }
            else
            {
                return -1;
            }
        }
    }
}
