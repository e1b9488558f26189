using System.Collections.Generic;

namespace ProcessTools
{
    public partial class ImageProcess
    {
        /// <summary>
        /// Follows the ridge from node in direction dir, appending its ridgels to the ridge and
        /// flagging every node reached fRidgeDone. Returns the node where the ridge ends, or -1
        /// when it closes on itself back at node, so there is nothing left to walk backward.
        /// </summary>
        public unsafe int ForwardRidgeList(Ridge ridge, int node, int dir)
        {
            pFlag[node] |= fRidgeDone;
            Ridgel ridgel = new Ridgel(node, dir);
            while (true)
            {
                ridge.ridgels.Add(ridgel);
                int end = ridgel.node + dir4Inc[ridgel.dir];
                if (end == node)
                    return -1;
                pFlag[end] |= fRidgeDone;
                ridgel = ridgel.next;
                if (ridgel.val == 0)
                    return end;
            }
        }

        /// <summary>
        /// Follows the ridge from node in direction dir and puts the walked ridgels, reversed, in
        /// front of the ridge's list, so the list runs from the returned begin node to its end.
        /// </summary>
        public unsafe int BackwardRidgeList(Ridge ridge, int node, int dir)
        {
            List<Ridgel> back = new List<Ridgel>();
            int begin = node;
            for (Ridgel ridgel = new Ridgel(node, dir); ridgel.val != 0; ridgel = ridgel.next)
            {
                back.Insert(0, ridgel.inverse);
                begin = ridgel.node + dir4Inc[ridgel.dir];
                pFlag[begin] |= fRidgeDone;
                if (begin == node)
                    break;
            }
            ridge.ridgels.InsertRange(0, back);
            return begin;
        }

        /// <summary>
        /// The contour side that begins at vertex node, from the vertex rings of the current
        /// layer's blobs; null when no ring holds the node.
        /// </summary>
        public Side SideForward(int node)
        {
            return FindSide(node, 1);
        }

        /// <summary>
        /// The contour side that ends at vertex node.
        /// </summary>
        public Side SideBackward(int node)
        {
            return FindSide(node, -1);
        }

        private Side FindSide(int node, int step)
        {
            foreach (Blob blob in curLayer.blobList)
                foreach (List<int> ring in blob.vtxContourList)
                {
                    int k = ring.IndexOf(node);
                    if (k < 0 || ring.Count < 2)
                        continue;
                    int other = ring[(k + step + ring.Count) % ring.Count];
                    return step > 0 ? new Side(node, other) : new Side(other, node);
                }
            return null;
        }
    }
}
