namespace TestApp.editor.SecretComputation
{
    /// <summary>
    /// A mesh triangle, reached through one of its directed edges; the face on that edge's side
    /// carries the tag of the group the triangle belongs to.
    /// </summary>
    public class MeshTriRecord
    {
        public MeshEdge directedEdge;

        public class MeshEdge
        {
            public MeshFace incidentFace;
        }

        public class MeshFace
        {
            public int tag;
        }
    }
}
