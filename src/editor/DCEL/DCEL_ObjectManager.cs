/*
 * Pools DCEL objects so freed ones are reused: the first numLiving entries of objList are live and
 * the rest are cleared spares. Each allocation hands out a new UID that indexes indexList, which
 * maps the UID to the object's current slot. Deallocate swaps the freed object with the last live
 * one so the live block stays packed. ClearAll resets the map and live count, and
 * VerifyConsistancy prints warnings wherever slots and UIDs disagree.
 */
using System;
using System.Collections.Generic;

namespace TestApp.editor.DCEL {

    //object allocation
    public class DCEL_ObjectManager<T> where T : DCEL_Object_Base, new() {

        private List<T> objList;
        /// <summary>
        /// Indexed by UID, it holds the object's slot in objList, or -1 once the object was freed.
        /// UIDs are not handed out again until ClearAll, so this list only grows between resets.
        /// </summary>
        private List<int> indexList;
        private int numLiving;

        public DCEL_ObjectManager() {

            objList = new List<T>();
            indexList = new List<int>();
            numLiving = 0;
        }

        public T Allocate() {

            T obj = default(T);
            // When every pooled object is live a new one is created; otherwise the first spare
            // past the live block is cleared and reused.
            if (numLiving == objList.Count) {
                obj = new T();
                objList.Add( obj );
            }
            else {
                obj = objList[numLiving];
                obj.Clear();
            }

            // The UID is the next index into indexList. For example, the third allocation since
            // ClearAll gets UID 2, whatever slot it lands in.
            obj.UID = indexList.Count;
            indexList.Add( numLiving );

            numLiving += 1;

            return obj;
        }

        public void Deallocate( T obj ) {

            if (numLiving <= 0) {
                Console.WriteLine( "WARNING! DCEL_ObjectManager.Deallocate() was called, but there aren't any objects to deallocate!!: " + numLiving );
                return;
            }

            int aidx = indexList[obj.UID];
            if (aidx < 0 || aidx >= objList.Count) {
                Console.WriteLine( "WARNING! DCEL_ObjectList.Deallocate() was passed an invalid object: " + aidx );
                return;
            }

            //do the swap
            T mobj = objList[numLiving - 1];
            // Moving the last live object into the freed slot, and the freed object to the end,
            // keeps slots 0 to numLiving-1 all live. When obj is itself the last one, both writes
            // hit the same slot.
            objList[aidx] = mobj;
            objList[numLiving - 1] = obj;

            //update indices
            indexList[mobj.UID] = aidx;
            // This comes after the moved object's entry so that, when both are the same object,
            // the freed UID still ends as -1.
            indexList[obj.UID] = -1;

            numLiving -= 1;
            obj.Clear();
        }

        public void ClearAll() {
            // Spare objects stay in objList for reuse; only the UID map and the live count are
            // reset.
            indexList.Clear();
            numLiving = 0;

            for ( int i = 0; i < objList.Count; i++ ) {
                T obj = objList[i];
                obj.Clear();
            }
        }

        public List<T> GetObjectList() {
            List<T> live_obj_list = new List<T>();

            // Returns a new list, so callers may change it without disturbing the pool's slot
            // order.
            for ( int i = 0; i < numLiving; i++ ) {
                live_obj_list.Add( objList[i] );
            }

            return live_obj_list;
        }

        public void VerifyConsistancy() {

            Console.WriteLine( "...manager contents are " + numLiving + "/" + objList.Count );

            //check living objects
            for ( int i = 0; i < numLiving; i++ ) {
                T obj = objList[i];

                int cidx = obj.UID;

                if ( (cidx < 0) || (cidx >= indexList.Count) ) {
                    Console.WriteLine( "WARNING! DCEL_ObjectList.VerifyConsistancy() found an invalid UID in a living object: " + i + "," + cidx );
                    continue;
                }

                int lidx = indexList[cidx];

                if (i != lidx) { //should be true
                    Console.WriteLine( "WARNING! DCEL_ObjectList.VerifyConsistancy() found an invalid living index entry: " + i + "," + lidx + "," + cidx );
                    continue;
                }
            }

            //check dead objects
            for (int i = numLiving; i < objList.Count; i++) {
                T obj = objList[i];

                int cidx = obj.UID;

                // Spares should carry UID -1, as Clear leaves them in Deallocate and ClearAll.
                if (cidx != -1) {
                    Console.WriteLine( "WARNING! DCEL_ObjectList.VerifyConsistancy() found an undead object: " + i + "," + cidx );
                    continue;
                }
            }
        }
    }

    public abstract class DCEL_Object_Base {
        /// <summary>
        /// Index into the owning manager's indexList; it is -1 after construction or Clear.
        /// </summary>
        public int UID;

        public int serialID;
        
        public DCEL_Object_Base() {
            UID = -1;
            
            serialID = -1;
        }

        public virtual void Clear() {
            UID = -1;
            serialID = -1;
        }
    }
}
