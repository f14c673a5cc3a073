using System.Collections.Generic;

namespace TestApp.simulation.regioning.regionstruct
{
    /// <summary>
    /// The marks a traversal has reached so far. Marks with a radix above the algorithm stop are
    /// the deep ones, where bodies are only carried as ghosts.
    /// </summary>
    public class RegistrationRecord
    {
        List<RegistrationMark> marks;
        uint algorithmStop;
        uint focusChild;

        public RegistrationRecord(uint _algorithmStop)
        {
            marks = new List<RegistrationMark>();
            algorithmStop = _algorithmStop;
            focusChild = 0;
        }

        public uint GetAlgorithmStop()
        {
            return algorithmStop;
        }
        public int GetNumMarks()
        {
            return marks.Count;
        }
        public RegistrationMark Get(int idx)
        {
            return marks[idx];
        }

        /// <summary>
        /// Adds the body as a ghost of the mark with this radix, making the mark if the record
        /// has none yet.
        /// </summary>
        public void AddGhost(CollisionBody body, uint radix)
        {
            RegistrationMark mark = null;
            for (int i = 0; i < marks.Count; ++i)
            {
                if (marks[i].GetRadix() == radix)
                {
                    mark = marks[i];
                    break;
                }
            }
            if (mark == null)
            {
                mark = new RegistrationMark(radix, null, null);
                marks.Add(mark);
            }
            mark.GetGhostList().Add(body);
        }

        /// <summary>
        /// Makes the child with this radix the one the traversal visits next.
        /// </summary>
        public void ForceSetFocusChild(uint radix)
        {
            focusChild = radix;
        }
    }
}
