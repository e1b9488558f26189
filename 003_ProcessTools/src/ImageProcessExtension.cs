/*
 * Builds a blob's outline from loops of pixel nodes, then a skeleton from bisectors that are
 * linked where neighbouring bisectors cross. SetContour gathers the nodes of one edge loop and
 * passes them to BuildLevelContour. That method turns them into points, smooths them against the
 * image gradient, and stores parallel point and side lists, plus the bounding box for outlines.
 * BuildVertexSkeleton links the open bisectors with SetCrossNeighbor, then drains a
 * SortedBisectorList lowest endLevel first, linking a new bisector made from each removed chain
 * head. Each bisector's listed flag must match its membership in that sorted list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Reflection;

namespace ProcessTools
{
    public partial class ImageProcess
    {
        public partial class Bisector
        {
            /// <summary>
            /// Links this bisector into the cross0/cross1 chains of its two neighbours at the
            /// nearest crossing, and keeps the blob's sorted list in step. It tries four cases in
            /// order: closing a ring when preRoot.last already reaches nextRoot.last through
            /// cross0, a joint crossing with both neighbours, a crossing on the preRoot side only,
            /// and a crossing on the nextRoot side only. It returns true once links are made. It
            /// returns false, with links untouched, when no candidate crosses within both lengths.
            /// </summary>
            public bool SetCrossNeighbor()
            {
                // The float.MaxValue start only satisfies definite assignment. Every path that
                // reads a level first gets it from LengthsToBisecsCross, because both scans below
                // start at a root that was already dereferenced.
                float lowestCrossLevel0 = float.MaxValue,
                    lowestCrossLevel1, highestCrossLevel0, highestCrossLevel1;

                highestCrossLevel0 = highestCrossLevel1 = lowestCrossLevel1 = lowestCrossLevel0;

                // The last bisectors of the two neighbouring root chains are checked first; both
                // roots must be non-null, as they are dereferenced here.
                Bisector preBisec = preRoot.last;
                Bisector nextBisec = nextRoot.last;

                // If preBisec is still open and its cross0 chain already leads to nextBisec,
                // putting this bisector between them completes a ring, so no crossing search is
                // needed.
                if (!preBisec.closed)
                {
                    for (Bisector bisec = preBisec.cross0; bisec != null; bisec = bisec.cross0)
                    {
                        if (bisec == nextBisec)
                        {
                            // For the pair (a, b), the first out value is tested elsewhere against
                            // a's length and the second against b's. So the level0 values belong
                            // to preBisec and this, and the level1 values to this and nextBisec.
                            LengthsToBisecsCross(preBisec, this, out highestCrossLevel0, out lowestCrossLevel0);

                            LengthsToBisecsCross(this, nextBisec, out highestCrossLevel1, out lowestCrossLevel1);

                            cross0 = preBisec;
                            preBisec.cross1 = this;

                            cross1 = nextBisec;
                            nextBisec.cross0 = this;

                            // nextBisec.cross0 was set to this just above, so walking cross0 from
                            // preBisec passes through nextBisec and stops at this. Every bisector
                            // passed is closed, and any that is listed is removed from the sorted
                            // list.
                            for (Bisector bisec1 = preBisec; bisec1 != this; bisec1 = bisec1.cross0 )
                            {
                                if (bisec1.listed)
                                {
                                    this.blob.sortedList.RemoveBisector(bisec1);
                                }
                                bisec1.closed = true;
                            }

                            closed = true;

                            // This bisector ends midway between its two crossing levels, which are
                            // measured along it; for example, 4.0 and 4.2 give 4.1.
                            length = (lowestCrossLevel0 + highestCrossLevel1) / 2;
                            return true;

                        }
                    }

                }

                // Scans the preRoot chain through nextBisec for the first bisector whose crossing
                // with this one is positive on both sides, within each length plus 0.01, and under
                // 2000. If none qualifies, preBisec ends as null.
                preBisec = preRoot;
                for (; preBisec != null; preBisec = preBisec.nextBisec)
                {
                    LengthsToBisecsCross(preBisec, this, out highestCrossLevel0, out lowestCrossLevel0);
                    if (highestCrossLevel0 > 0 && highestCrossLevel0 < preBisec.length + 0.01f && highestCrossLevel0 < 2000f && lowestCrossLevel0 > 0 && lowestCrossLevel0 < length + 0.01f && lowestCrossLevel0 < 2000f)
                    {
                        break;
                    }
                }
                // Same scan on the nextRoot chain. Here the level on this bisector's side
                // (highestCrossLevel1) may be zero, while SetCrossNeighbor1 requires it to be
                // positive.
                nextBisec = nextRoot;
                for (; nextBisec != null; nextBisec = nextBisec.nextBisec)
                {
                    LengthsToBisecsCross(this, nextBisec, out highestCrossLevel1, out lowestCrossLevel1);
                    if (lowestCrossLevel1 > 0 && lowestCrossLevel1 < 2000f && lowestCrossLevel1 < nextBisec.length + 0.01f  && highestCrossLevel1 >= 0 && highestCrossLevel1 < 2000f && highestCrossLevel1 < length + 0.01f)
                    {
                        break;
                    }
                }

                if (preBisec != null && nextBisec != null)
                {
                    // Both crossings lie on this bisector: lowestCrossLevel0 where it meets
                    // preBisec, and highestCrossLevel1 where it meets nextBisec. The farther one
                    // is dropped so the nearer wins; for example, 3.0 and 3.5 give df 0.5 and only
                    // preBisec is kept. Within ±0.01, both are kept as one three-way joint.
                    float df = highestCrossLevel1 - lowestCrossLevel0;
                    if (df > 0.01f)
                    {
                        nextBisec = null;
                    }
                    else if (df < -0.01f)
                    {
                        preBisec = null;
                    }
                    else
                    {
                        // Joint case. preBisec first goes through RemoveNext, and DiscardCrosses
                        // is called on it when it has a cross0 link and its current length reaches
                        // more than 0.02 past the crossing. It is then linked to this and cut to
                        // the crossing level.
                        preBisec.RemoveNext();
                        if (preBisec.cross0 != null && preBisec.length > highestCrossLevel0 + 0.02f)
                        {
                            preBisec.DiscardCrosses();
                        }
                        preBisec.cross1 = this;
                        cross0 = preBisec;
                        preBisec.length = highestCrossLevel0;

                        nextBisec.RemoveNext();
                        if (nextBisec.cross1 != null && nextBisec.length > lowestCrossLevel1 + 0.02f)
                        {
                            nextBisec.DiscardCrosses();
                        }
                        // nextBisec now gains a cross0 link, and AddBisector only accepts chain
                        // heads with cross0 null, so a listed nextBisec leaves the sorted list
                        // first.
                        if (nextBisec.listed)
                        {
                            this.blob.sortedList.RemoveBisector(nextBisec);
                        }
                        nextBisec.cross0 = this;
                        cross1 = nextBisec;
                        nextBisec.length = lowestCrossLevel1;

                        // This bisector ends midway between its two crossings, which differ by at
                        // most 0.01 here.
                        length = (lowestCrossLevel0 + highestCrossLevel1) / 2;


                        // Finds the two ends of the merged chain: following cross0 leads to the
                        // head, following cross1 leads to the tail.
                        Bisector headBisec = cross0;
                        for (; headBisec.cross0 != null; headBisec = headBisec.cross0);
                        Bisector tailBisec = cross1;
                        for (; tailBisec.cross1 != null; tailBisec = tailBisec.cross1);

                        // When head.side0 equals tail.side1, head and tail are joined into a ring.
                        // The closing walk follows cross0 from this and stops at the first closed
                        // bisector, at the latest this one after going round; it closes each
                        // bisector it passes and removes listed ones from the sorted list.
                        // Otherwise the open chain is queued by its head, unless the head is
                        // already listed.
                        if (headBisec.side0 == tailBisec.side1)
                        {
                            headBisec.cross0 = tailBisec;
                            tailBisec.cross1 = headBisec;
                            for (Bisector bisec = this; !bisec.closed; bisec = bisec.cross0)
                            {
                                if (bisec.listed)
                                {
                                    this.blob.sortedList.RemoveBisector(bisec);
                                }
                                bisec.closed = true;
                            }
                        }
                        else if (!headBisec.listed)
                        {
                            this.blob.sortedList.AddBisector(headBisec);
                        }

                        return true;
                    }
                }

                // Only the preRoot side crossed, or it won the comparison. Nothing is done when
                // this is already linked to preBisec, and control falls through to the nextRoot
                // check.
                if (preBisec != null)
                {
                    if (cross0 != preBisec)
                    {
                        // Here the crossing falls within 0.02 of preBisec's current length, that
                        // is, at its end. This case requires preBisec to already have a cross0
                        // link; otherwise testEx is thrown.
                        if (Math.Abs(preBisec.length - highestCrossLevel0) < 0.02f)
                        { // cross1
                            if (preBisec.cross0 == null)
                            {
                                throw testEx;
                            }

                            // This bisector's own crosses are discarded, and preBisec goes through
                            // RemoveNext before the new links are set.
                            DiscardCrosses();

                            preBisec.RemoveNext();
                            
                            preBisec.cross1 = this;
                            // The two nearly equal end levels are averaged; for example, 6.00 and
                            // 6.01 give 6.005. This bisector ends at its own crossing level.
                            preBisec.length = (preBisec.length + highestCrossLevel0) / 2f;

                            cross0 = preBisec;
                            length = lowestCrossLevel0;


                            // Head and tail are found from this and handled as in the joint case:
                            // a ring is closed and unlisted, and an open chain is queued by its
                            // head.
                            Bisector headBisec = this;
                            for (; headBisec.cross0 != null; headBisec = headBisec.cross0);
                            Bisector tailBisec = this;
                            for (; tailBisec.cross1 != null; tailBisec = tailBisec.cross1);

                            if (headBisec.side0 == tailBisec.side1)
                            {
                                headBisec.cross0 = tailBisec;
                                tailBisec.cross1 = headBisec;
                                for (Bisector bisec = this; !bisec.closed; bisec = bisec.cross0)
                                {
                                    if (bisec.listed)
                                    {
                                        this.blob.sortedList.RemoveBisector(bisec);
                                    }
                                    bisec.closed = true;
                                }
                            }
                            else if (!headBisec.listed)
                            {
                                this.blob.sortedList.AddBisector(headBisec);
                            }

                            return true;
                        }
                        else
                        {   //cross1-only
                            // Since the crossing is not within 0.02 of the end but is under length
                            // plus 0.01, it lies at least 0.02 inside preBisec. Both bisectors
                            // drop their crosses, preBisec is shortened to the crossing, and this
                            // bisector ends at it.
                            preBisec.DiscardCrosses();
                            DiscardCrosses();
                            preBisec.cross1 = this;
                            preBisec.length = highestCrossLevel0;
                            cross0 = preBisec;
                            length = lowestCrossLevel0;

                            Bisector headBisec = this;
                            for (; headBisec.cross0 != null; headBisec = headBisec.cross0);
                            
                            // The head reached from this must not already be listed; testEx is
                            // raised here before AddBisector would reject it.
                            if (headBisec.listed)
                            {
                                throw testEx;
                            }

                            this.blob.sortedList.AddBisector(headBisec);

                            return true;
                        }
                    }

                }

                // Only the nextRoot side is left to try; if nextBisec is null too, nothing is
                // linked and the method returns false.
                if (nextBisec != null)
                {
                    // The crossing is within 0.02 of nextBisec's current end. nextBisec gains a
                    // cross0 link, so it leaves the sorted list if listed, because only chain
                    // heads may be listed.
                    if (Math.Abs(nextBisec.length - lowestCrossLevel1) < 0.02f)
                    {   //cross0
                        
                        nextBisec.RemoveNext();
                        if (nextBisec.listed)
                        {
                            this.blob.sortedList.RemoveBisector(nextBisec);
                        }

                        DiscardCrosses();
                        
                        nextBisec.cross0 = this;
                        // Averages the two nearly equal levels of nextBisec; for example, 2.50 and
                        // 2.49 give 2.495. This bisector ends at its crossing with nextBisec.
                        nextBisec.length = (nextBisec.length + lowestCrossLevel1) / 2f;
                        cross1 = nextBisec;
                        length = highestCrossLevel1;

                        
                        Bisector headBisec = this;
                        for (; headBisec.cross0 != null; headBisec = headBisec.cross0);
                        Bisector tailBisec = this;
                        for (; tailBisec.cross1 != null; tailBisec = tailBisec.cross1);

                        if (headBisec.side0 == tailBisec.side1)
                        {
                            headBisec.cross0 = tailBisec;
                            tailBisec.cross1 = headBisec;
                            for (Bisector bisec = this; !bisec.closed; bisec = bisec.cross0)
                            {
                                if (bisec.listed)
                                {
                                    this.blob.sortedList.RemoveBisector(bisec);
                                }
                                bisec.closed = true;
                            }
                        }
                        else if (!headBisec.listed)
                        {
                            this.blob.sortedList.AddBisector(headBisec);
                        }


                        return true;

                    }
                    else
                    {   //cross0-only
                        // The crossing lies inside nextBisec. Both drop their crosses, nextBisec
                        // is cut to the crossing, and the chain head reached from this is queued.
                        nextBisec.DiscardCrosses();
                        DiscardCrosses();
                        nextBisec.cross0 = this;
                        nextBisec.length = lowestCrossLevel1;
                        cross1 = nextBisec;
                        length = highestCrossLevel1;

                        Bisector headBisec = this;
                        for (; headBisec.cross0 != null; headBisec = headBisec.cross0);
                        if (headBisec.listed)
                        {
                            throw testEx;
                        }
                        this.blob.sortedList.AddBisector(headBisec);

                        return true;
                    }

                }

                // Reached when no candidate crossed on either side, or when the only one found is
                // already this bisector's cross0.
                return false;
            }
            /// <summary>
            /// Follows the same steps and thresholds as SetCrossNeighbor, but never reads or
            /// changes the listed flag or the blob's sorted list. Its nextRoot scan requires a
            /// positive level on this bisector. An open chain is never queued, and the single-sided
            /// cases without an end match return right after linking, with no head or tail search.
            /// </summary>
            public bool SetCrossNeighbor1()
            {
                float lowestCrossLevel0 = float.MaxValue,
                    lowestCrossLevel1, highestCrossLevel0, highestCrossLevel1;

                highestCrossLevel0 = highestCrossLevel1 = lowestCrossLevel1 = lowestCrossLevel0;

                Bisector preBisec = preRoot.last;
                Bisector nextBisec = nextRoot.last;

                // Ring closure here only marks bisectors closed; no list membership changes.
                if (!preBisec.closed)
                {
                    for (Bisector bisec = preBisec.cross0; bisec != null; bisec = bisec.cross0)
                    {
                        if (bisec == nextBisec)
                        {
                            LengthsToBisecsCross(preBisec, this, out highestCrossLevel0, out lowestCrossLevel0);

                            LengthsToBisecsCross(this, nextBisec, out highestCrossLevel1, out lowestCrossLevel1);

                            cross0 = preBisec;
                            preBisec.cross1 = this;

                            cross1 = nextBisec;
                            nextBisec.cross0 = this;

                            for (Bisector bisec1 = preBisec; bisec1 != this; bisec1 = bisec1.cross0)
                            {
                                bisec1.closed = true;
                            }

                            closed = true;

                            length = (lowestCrossLevel0 + highestCrossLevel1) / 2;
                            return true;

                        }
                    }

                }

                preBisec = preRoot;
                for (; preBisec != null; preBisec = preBisec.nextBisec)
                {
                    LengthsToBisecsCross(preBisec, this, out highestCrossLevel0, out lowestCrossLevel0);
                    if (highestCrossLevel0 > 0 && highestCrossLevel0 < preBisec.length + 0.01f && highestCrossLevel0 < 2000f && lowestCrossLevel0 > 0 && lowestCrossLevel0 < length + 0.01f && lowestCrossLevel0 < 2000f)
                    {
                        break;
                    }
                }
                nextBisec = nextRoot;
                for (; nextBisec != null; nextBisec = nextBisec.nextBisec)
                {
                    LengthsToBisecsCross(this, nextBisec, out highestCrossLevel1, out lowestCrossLevel1);
                    if (lowestCrossLevel1 > 0 && lowestCrossLevel1 < 2000f && lowestCrossLevel1 < nextBisec.length + 0.01f && highestCrossLevel1 > 0 && highestCrossLevel1 < 2000f && highestCrossLevel1 < length + 0.01f)
                    {
                        break;
                    }
                }

                // Joint case as in SetCrossNeighbor: the farther crossing along this bisector is
                // dropped. Within ±0.01, both neighbours are cut to the crossing and linked to
                // this.
                if (preBisec != null && nextBisec != null)
                {
                    float df = highestCrossLevel1 - lowestCrossLevel0;
                    if (df > 0.01f)
                    {
                        nextBisec = null;
                    }
                    else if (df < -0.01f)
                    {
                        preBisec = null;
                    }
                    else
                    {
                        preBisec.RemoveNext();
                        if (preBisec.cross0 != null && preBisec.length > highestCrossLevel0 + 0.02f)
                        {
                            preBisec.DiscardCrosses();
                        }
                        preBisec.cross1 = this;
                        cross0 = preBisec;
                        preBisec.length = highestCrossLevel0;

                        nextBisec.RemoveNext();
                        if (nextBisec.cross1 != null && nextBisec.length > lowestCrossLevel1 + 0.02f)
                        {
                            nextBisec.DiscardCrosses();
                        }
                        nextBisec.cross0 = this;
                        cross1 = nextBisec;
                        nextBisec.length = lowestCrossLevel1;

                        length = (lowestCrossLevel0 + highestCrossLevel1) / 2;


                        Bisector headBisec = cross0;
                        for (; headBisec.cross0 != null; headBisec = headBisec.cross0) ;
                        Bisector tailBisec = cross1;
                        for (; tailBisec.cross1 != null; tailBisec = tailBisec.cross1) ;

                        // A ring is closed when head.side0 equals tail.side1; an open chain is
                        // left as it is.
                        if (headBisec.side0 == tailBisec.side1)
                        {
                            headBisec.cross0 = tailBisec;
                            tailBisec.cross1 = headBisec;
                            for (Bisector bisec = this; !bisec.closed; bisec = bisec.cross0)
                            {
                                bisec.closed = true;
                            }
                        }

                        return true;
                    }
                }

                if (preBisec != null)
                {
                    if (cross0 != preBisec)
                    {
                        // preBisec already ends at this crossing, within 0.02, and must have a
                        // cross0 link; otherwise testEx is thrown.
                        if (Math.Abs(preBisec.length - highestCrossLevel0) < 0.02f)
                        { // cross1
                            if (preBisec.cross0 == null)
                            {
                                throw testEx;
                            }

                            DiscardCrosses();

                            preBisec.RemoveNext();

                            preBisec.cross1 = this;
                            preBisec.length = (preBisec.length + highestCrossLevel0) / 2f;

                            cross0 = preBisec;
                            length = lowestCrossLevel0;


                            Bisector headBisec = this;
                            for (; headBisec.cross0 != null; headBisec = headBisec.cross0) ;
                            Bisector tailBisec = this;
                            for (; tailBisec.cross1 != null; tailBisec = tailBisec.cross1) ;

                            if (headBisec.side0 == tailBisec.side1)
                            {
                                headBisec.cross0 = tailBisec;
                                tailBisec.cross1 = headBisec;
                                for (Bisector bisec = this; !bisec.closed; bisec = bisec.cross0)
                                {
                                    bisec.closed = true;
                                }
                            }

                            return true;
                        }
                        else
                        {   //cross1-only
                            // The crossing lies inside preBisec. Both drop their crosses, the
                            // lengths are set to the crossing levels, and no chain end search
                            // follows.
                            preBisec.DiscardCrosses();
                            DiscardCrosses();
                            preBisec.cross1 = this;
                            preBisec.length = highestCrossLevel0;
                            cross0 = preBisec;
                            length = lowestCrossLevel0;
                            return true;
                        }
                    }
                }

                if (nextBisec != null)
                {
                    // The crossing is at nextBisec's end: its length is averaged with the crossing
                    // level, and the new chain ends are checked for a ring.
                    if (Math.Abs(nextBisec.length - lowestCrossLevel1) < 0.02f)
                    {   //cross0

                        nextBisec.RemoveNext();

                        DiscardCrosses();

                        nextBisec.cross0 = this;
                        nextBisec.length = (nextBisec.length + lowestCrossLevel1) / 2f;
                        cross1 = nextBisec;
                        length = highestCrossLevel1;


                        Bisector headBisec = this;
                        for (; headBisec.cross0 != null; headBisec = headBisec.cross0) ;
                        Bisector tailBisec = this;
                        for (; tailBisec.cross1 != null; tailBisec = tailBisec.cross1) ;

                        if (headBisec.side0 == tailBisec.side1)
                        {
                            headBisec.cross0 = tailBisec;
                            tailBisec.cross1 = headBisec;
                            for (Bisector bisec = this; !bisec.closed; bisec = bisec.cross0)
                            {
                                bisec.closed = true;
                            }
                        }

                        return true;

                    }
                    else
                    {   //cross0-only
                        nextBisec.DiscardCrosses();
                        DiscardCrosses();
                        nextBisec.cross0 = this;
                        nextBisec.length = lowestCrossLevel1;
                        cross1 = nextBisec;
                        length = highestCrossLevel1;
                        return true;
                    }

                }

                return false;
            }

            /// <summary>
            /// Static, so one list is shared by every Bisector instance; it is created empty when
            /// the type is initialised.
            /// </summary>
            public static List<Bisector> list = new();
   
        }
        /// <summary>
        /// Queue of chain-head bisectors ordered by endLevel, lowest first. Bisectors that share an
        /// endLevel form a singly linked chain through listBisec, and only the first is stored as
        /// the SortedList value. This matters because SortedList.Add throws on a duplicate key.
        /// </summary>
        public class SortedBisectorList
        {
            private SortedList<float, Bisector> sortedBisectorList;

            /// <summary>
            /// Returns the bisector with the smallest endLevel, since SortedList keeps keys
            /// ascending, or null when the list is empty. For a shared level it is the earliest one
            /// added.
            /// </summary>
            public Bisector lowerBisector
            {
                get
                {
                    if (sortedBisectorList.Count == 0)
                    {
                        return null;
                    }
                    return sortedBisectorList.Values[0];
                }
            }

            /// <summary>
            /// Removes that bisector through RemoveBisector, so a same-level successor moves into
            /// its slot. On an empty list, Values[0] throws ArgumentOutOfRangeException.
            /// </summary>
            public void RemoveLower()
            {
                this.RemoveBisector(sortedBisectorList.Values[0]);
            }
            public SortedBisectorList()
            {
                sortedBisectorList = new SortedList<float, Bisector>();
            }

            /// <summary>
            /// Only an unlisted chain head may be added: cross0 null, cross1 set, and no bisector
            /// further along its cross1 chain listed. Otherwise testEx is thrown, so each chain is
            /// queued at most once.
            /// </summary>
            public void AddBisector(Bisector bisector)
            {
                if (bisector.listed || bisector.cross0 != null || bisector.cross1 == null)
                {
                    throw testEx;
                }
                for (Bisector bisec = bisector.cross1; bisec != null; bisec = bisec.cross1)
                {
                    if (bisec.listed)
                    {
                        throw testEx;
                    }
                }

                bisector.listed = true;

                Bisector bisec1;
                // If the endLevel key is already taken, the bisector is appended at the end of
                // that key's listBisec chain, which keeps same-level entries in insertion order. A
                // free key takes the bisector directly.
                if (sortedBisectorList.TryGetValue(bisector.endLevel, out bisec1))
                {
                    for (; bisec1.listBisec != null; bisec1 = bisec1.listBisec) ;
                    bisec1.listBisec = bisector;
                }
                else
                {
                    sortedBisectorList.Add(bisector.endLevel, bisector);
                }
            }
            /// <summary>
            /// Removal looks the bisector up by its current endLevel, so endLevel must not change
            /// while it is listed. A missing key, or a bisector not found on that key's chain,
            /// throws testEx.
            /// </summary>
            public void RemoveBisector(Bisector bisector)
            {
                if (!bisector.listed)
                {
                    throw testEx;
                }
                bisector.listed = false;

                Bisector bisec;
                if (!sortedBisectorList.TryGetValue(bisector.endLevel, out bisec))
                {
                    throw testEx;
                }
                else if (bisec == bisector)
                {
                    // The key's first entry is being removed. Its listBisec successor takes over
                    // the key, or the key is removed when there is none. The removed bisector's
                    // listBisec is cleared so that a later AddBisector does not carry a stale
                    // chain along.
                    if (bisector.listBisec != null)
                    {
                        sortedBisectorList[bisector.endLevel] = bisector.listBisec;
                        bisector.listBisec = null;
                    }
                    else
                    {
                        sortedBisectorList.Remove(bisec.endLevel);
                    }

                    return;
                }

                // Otherwise the bisector is unlinked from the middle or end of that key's chain by
                // pointing its predecessor at its successor.
                while (bisec.listBisec != null)
                {
                    if (bisec.listBisec == bisector)
                    {
                        bisec.listBisec = bisector.listBisec;
                        bisector.listBisec = null;
                        return;
                    }
                    bisec = bisec.listBisec;
                }

                throw testEx;
            }
        }
        [System.Diagnostics.DebuggerDisplay("Blob {id}")]
        public partial class Blob
        {
            /// <summary>
            /// Set from the count of list before this blob is added to it, so it equals the blob's
            /// position there as long as entries are only appended.
            /// </summary>
            public int id;

            public List<BlobCircle> blobCircleList;

            /// <summary>
            /// pointContourList and sideContourList grow together in BuildLevelContour, one entry
            /// per stored contour, so equal indices match. nodeContourList gets an entry from
            /// SetContour for every traced loop, including loops that BuildLevelContour then drops,
            /// so its indices can run ahead.
            /// </summary>
            public List<List<PointF>> pointContourList;
            public List<List<int>> nodeContourList;
            public List<List<BlobSide>> sideContourList;

            public List<Bisector> bisectorList;


            public SortedList<float, SkeletonNode> nodeList;
            public List<SkeletonNode> circleNodeList;
            public List<List<int>> vtxContourList;
            public List<Ridge> ridgeList;

            public List<RidgeCircle> primaryCircles;

            public List<RidgeCircle> ridgeCircleList;

            /// <summary>
            /// Bounding box of the last non-hole contour built, taken from its smoothed points;
            /// hole contours leave it unchanged.
            /// </summary>
            public float blobLeft, blobRight, blobTop, blobBottom;
            public PointF blobSize => new PointF(blobRight - blobLeft, blobBottom - blobTop);

            /// <summary>
            /// True only when at least three side contours have been stored.
            /// </summary>
            public bool hasSkeleton => sideContourList != null && sideContourList.Count > 2;

            public ColorFilter filter => layer.filter;

            public Layer layer;

            public List<Region> regList;

            /// <summary>
            /// Queue used while the skeleton is built. Each BuildVertexSkeleton call recreates it,
            /// and it is null until the first call.
            /// </summary>
            public SortedBisectorList sortedList;
            /// <summary>
            /// Registers the blob in list and starts each contour and result list empty.
            /// bisectorList, nodeList, circleNodeList and sortedList are left null here.
            /// </summary>
            public Blob(Layer layer)
            {
                this.id = list.Count;
                list.Add(this);

                this.layer = layer;

                nodeContourList = new List<List<int>>();
                pointContourList = new List<List<PointF>>();
                this.sideContourList = new List<List<BlobSide>>();
                this.vtxContourList = new List<List<int>>();
                ridgeList = new List<Ridge>();
                primaryCircles = new List<RidgeCircle>();
                this.ridgeCircleList = new List<RidgeCircle>();
                this.blobCircleList = new List<BlobCircle>();

                this.regList = new List<Region>();
            }


            /// <summary>
            /// Each read builds a new GraphicsPath, which the caller owns and should dispose. Every
            /// stored contour becomes one polygon through the start point of each side. With the
            /// Alternate fill mode, a contour nested inside another is left unfilled.
            /// </summary>
            public GraphicsPath graphicsPath
            {
                get
                {
                    var grPath = new GraphicsPath(FillMode.Alternate);
                    var planePointList = new List<PointF>();
                    foreach (var sideList in this.sideContourList)
                    {
                        if (sideList.Count >= 3)
                        {
                            planePointList.Clear();
                            foreach (BlobSide blobSide in sideList)
                            {
                                planePointList.Add(blobSide.p0);
                            }
                            grPath.AddPolygon(planePointList.ToArray());
                        }
                    }
                    return grPath;
                }
            }

            /// <summary>
            /// Squared distance between two points, computed without a square root.
            /// </summary>
            float DistSqr(PointF point0, PointF point1)
            {
                float dx = point1.X - point0.X;
                float dy = point1.Y - point0.Y;
                return dx * dx + dy * dy;
            }

            /// <summary>
            /// Turns one closed loop of pixel nodes into a smoothed polygon and appends it to this
            /// blob, both as points and as linked BlobSide objects. Each point is its node's
            /// position shifted half a unit according to the 4-direction step from the previous
            /// node. Then smooth rounds of passes pull points along the local gradient and merge
            /// points that come too close. Consecutive duplicates are dropped, and a loop left with
            /// fewer than 4 points is discarded.
            /// </summary>
            unsafe public void BuildLevelContour(List<int> nodeList, int smooth, bool isHole)
            {
                int node0, node1;
                PointF p0, p1;

                List<PointF> pointList = new();
                List<int> nodesList = new();

                // The loop is closed, so the first node's predecessor is the last node.
                // nodesList[i] keeps the predecessor of point i, and that node's fFixed flag is
                // read for point i during smoothing.
                node0 = nodeList[nodeList.Count - 1];
                for (int i = 0; i < nodeList.Count; i++)
                {
                    node1 = nodeList[i];

                    p1 = ip.NodeToPointF(node1);
                    // Applies a half-unit shift chosen by the direction code DispToDir4 gives
                    // between the two nodes; any code other than 0 to 3 leaves the node position
                    // unchanged.
                    switch (ip.DispToDir4(node1, node0))
                    {
                        case 0:
                            p1.X += 0.5f;
                            break;
                        case 1:
                            p1.Y += 0.5f;
                            break;
                        case 2:
                            p1.X -= 0.5f;
                            break;
                        case 3:
                            p1.Y -= 0.5f;
                            break;
                    }
                    pointList.Add(p1);
                    nodesList.Add(node0);
                    node0 = node1;
                }

                for (int sp = 0; sp < pointList.Count; sp++)
                {
                    List<PointF> newPointList = new List<PointF>();
                    newPointList.Add(pointList[sp]);
                }

                // Each round is a forward pass and a backward pass over the closed loop. Within a
                // pass, p0 is the previous point as already updated, so changes carry along the
                // loop.
                for (int k = 0; k < smooth; k++)
                {
                    p0 = pointList[pointList.Count - 1];
                    bool fixed0 = (ip.pFlag[nodesList[pointList.Count - 1]] & fFixed) != 0;

                    for (int i = 0; i < pointList.Count; i++)
                    {
                        p1 = pointList[i];
                        // Points already merged with their predecessor are skipped without
                        // updating p0 or fixed0.
                        if (p1 == p0)
                        {
                            continue;
                        }

                        bool fixed1 = (ip.pFlag[nodesList[i]] & fFixed) != 0;

                        // A segment moves only when neither end's node carries fFixed; otherwise
                        // both points stay and the pass moves on.
                        if (!fixed0 && !fixed1)
                        {
                            PointF nMid = new PointF((p0.X + p1.X) / 2, (p0.Y + p1.Y) / 2);

                            // The gradient direction is read at the node under the segment
                            // midpoint and turned into sine and cosine from the lookup tables,
                            // scaled down by 256. The segment's own direction comes from Atan2S on
                            // its vector, scaled by 256 to integers.
                            int nodeMid = ip.PointFToNode(nMid);

                            int dirGrad = (ip.pGradXY[nodeMid] & mGradDir) >> sGradDir;
                            float sine = SinS[dirGrad] / 256f;
                            float cosine = CosS[dirGrad] / 256f;

                            float dx = p1.X - p0.X;
                            float dy = p1.Y - p0.Y;
                            int atan2deg = Atan2S((int)(dx * 256), (int)(dy * 256));

                            // Difference between the gradient direction and the segment direction,
                            // brought back into range with fFixed and fRidgeE as bounds before the
                            // test below.
                            int ang = dirGrad - atan2deg;
                            if (ang > fFixed)
                            {
                                ang -= fRidgeE;
                            }
                            if (ang < -128)
                            {
                                ang += fRidgeE;
                            }

                            // When the difference is under 10 in magnitude or over 118, the
                            // segment collapses. This point and its predecessor (the last point
                            // when i is 0) both become the midpoint, and the midpoint becomes p0.
                            if (ang is < 10 and > -10 or > 118 or < -118)
                            {
                                pointList[i] = nMid;
                                if (i == 0)
                                {
                                    pointList[pointList.Count - 1] = nMid;
                                }
                                else
                                {
                                    pointList[i - 1] = nMid;
                                }
                                p0 = nMid;
                                continue;
                            }

                            // cr is the component of p0 - p1 along the gradient (cosine, sine),
                            // and p1 moves a quarter of it in that direction. For example, p0 - p1
                            // = (2, 1) with cosine 1 and sine 0 gives cr 2 and moves p1 0.5 in X.
                            float cr = (p0.X - p1.X) * cosine + (p0.Y - p1.Y) * sine;
                            float rdx = (cr * cosine) / 4.0f;
                            float rdy = (cr * sine) / 4.0f;

                            p1.X += rdx;
                            p1.Y += rdy;

                            // If the moved point ends within squared distance 0.2 of p0, both
                            // points collapse to their midpoint instead of keeping a near-zero
                            // segment.
                            if (p0.DistSqr(p1) < 0.2f)
                            {
                                p1 = new PointF((p0.X + p1.X) / 2, (p0.Y + p1.Y) / 2);
                                int pi = (i == 0) ? pointList.Count - 1 : i - 1;
                                pointList[pi] = p1;
                                pointList[i] = p1;
                            }
                            else
                            {
                                pointList[i] = p1;
                            }
                        }
                        p0 = p1;
                        fixed0 = fixed1;
                    }

                    // The backward pass starts with p0 at the first point and walks down from the
                    // last point, so each point's predecessor is the index above it, wrapping to 0
                    // for the last point.
                    p0 = pointList[0];
                    fixed0 = (ip.pFlag[nodesList[0]] & fFixed) != 0;

                    for (int i = pointList.Count - 1; i >= 0; i--)
                    {
                        p1 = pointList[i];
                        if (p1 == p0)
                        {
                            continue;
                        }

                        bool fixed1 = (ip.pFlag[nodesList[i]] & fFixed) != 0;

                        if (!fixed0 && !fixed1)
                        {
                            PointF nMid = new PointF((p0.X + p1.X) / 2, (p0.Y + p1.Y) / 2);

                            int nodeMid = ip.PointFToNode(nMid);

                            int dirGrad = (ip.pGradXY[nodeMid] & mGradDir) >> sGradDir;
                            float sine = SinS[dirGrad] / 256f;
                            float cosine = CosS[dirGrad] / 256f;

                            float dx = p1.X - p0.X;
                            float dy = p1.Y - p0.Y;
                            int atan2deg = Atan2S((int)(dx * 256), (int)(dy * 256));

                            int ang = dirGrad - atan2deg;
                            if (ang > fFixed)
                            {
                                ang -= fRidgeE;
                            }
                            if (ang < -128)
                            {
                                ang += fRidgeE;
                            }
                            if (ang is < 10 and > -10 or > 118 or < -118)
                            {
                                pointList[i] = nMid;
                                if (i == pointList.Count - 1)
                                {
                                    pointList[0] = nMid;
                                }
                                else
                                {
                                    pointList[i + 1] = nMid;
                                }
                                p0 = nMid;
                                continue;
                            }

                            float cr = (p0.X - p1.X) * cosine + (p0.Y - p1.Y) * sine;
                            float rdx = (cr * cosine) / 4.0f;
                            float rdy = (cr * sine) / 4.0f;

                            p1.X += rdx;
                            p1.Y += rdy;

                            if (p0.DistSqr(p1) < 0.2f)
                            {
                                p1 = new PointF((p0.X + p1.X) / 2, (p0.Y + p1.Y) / 2);
                                int pi = (i == pointList.Count - 1) ? 0 : i + 1;
                                pointList[pi] = p1;
                                pointList[i] = p1;
                            }
                            else
                            {
                                pointList[i] = p1;
                            }
                        }
                        p0 = p1;
                        fixed0 = fixed1;
                    }
                }

                // Removes runs of equal neighbours. kpi steps back after each removal so the new
                // neighbour is compared too; for example, A, A, A, B becomes A, B.
                for (int kpi = 1; kpi < pointList.Count; kpi++)
                {
                    if (pointList[kpi] == pointList[kpi - 1])
                    {
                        pointList.RemoveAt(kpi--);
                    }
                }

                // A loop with fewer than 4 points after smoothing is dropped: nothing is added to
                // pointContourList or sideContourList, and the bounding box is untouched.
                if (pointList.Count < 4)
                {
                    return;
                }

                // Only outline loops reset and recompute the bounding box, so each non-hole call
                // replaces it entirely.
                if (!isHole)
                {
                    this.blobLeft = this.blobTop = float.MaxValue;
                    this.blobRight = this.blobBottom = float.MinValue;
                    foreach (PointF p in pointList)
                    {
                        if (p.X < this.blobLeft)
                        {
                            this.blobLeft = p.X;
                        }
                        if (p.X > this.blobRight)
                        {
                            this.blobRight = p.X;
                        }
                        if (p.Y < this.blobTop)
                        {
                            this.blobTop = p.Y;
                        }
                        if (p.Y > this.blobBottom)
                        {
                            this.blobBottom = p.Y;
                        }
                    }
                }

                // Side k runs from point k-1 to point k, and the first side starts at the last
                // point, so side k always ends at point k.
                List<BlobSide> sideList = new List<BlobSide>();
                PointF p0a = pointList[pointList.Count - 1];
                foreach (PointF p in pointList)
                {
                    BlobSide side = new BlobSide(this, p0a, p);
                    sideList.Add(side);
                    p0a = p;
                }

                // Links the sides into a ring. Starting with the last side as predecessor, each
                // side's preSide and its predecessor's nextSide are set.
                BlobSide side0 = sideList[sideList.Count - 1];
                foreach (BlobSide side in sideList)
                {
                    side.preSide = side0;
                    side0.nextSide = side;
                    side0 = side;
                }

                if (sideList.Count > 2)
                {
                    pointContourList.Add(pointList);
                    sideContourList.Add(sideList);
                }

            }

            /// <summary>
            /// Thins a closed point chain, records the kept indices in idxList, and returns the
            /// kept points in order. A point is skipped when it lies under 0.1 from the last kept
            /// point. It is also skipped when the turn at it is slight (normalised dot product
            /// above 0.9) and the skipped stretch deviates less than 0.1 from the line between the
            /// last kept point and the next point.
            /// </summary>
            public List<PointF> ReducePointList(List<PointF> pointList)
            {
                float sMin = 0.1f;

                idxList = new List<int>();

                PointF p0 = pointList[pointList.Count - 1];
                PointF p1, p2;
                // nagging counts the points skipped since the last kept one. When it exceeds one,
                // the point about halfway back in that stretch is tested for deviation.
                int nagging = 0;
                for (int i = 0; i < pointList.Count; i++)
                {
                    p1 = pointList[i];
                    int i2 = i + 1;
                    // At the last point, the following point wraps to the first kept index, and
                    // the points before that index are added to the skipped count. idxList[0] must
                    // exist by then; otherwise this line throws.
                    if (i2 == pointList.Count)   // closed chain
                    {
                        i2 = idxList[0];
                        nagging += idxList[0];
                    }
                    p2 = pointList[i2];
                    PointF dp01 = new PointF(p1.X - p0.X, p1.Y - p0.Y);
                    float dl01 = dp01.Module();
                    if (dl01 < 0.1f)
                    {
                        nagging++;
                        continue;
                    }
                    PointF dp12 = new PointF(p2.X - p1.X, p2.Y - p1.Y);
                    float dl12 = dp12.Module();
                    PointF dp02 = new PointF(p2.X - p0.X, p2.Y - p0.Y);
                    float dl02 = dp02.Module();
                    float s = 0f;
                    if (nagging > 1)
                    {
                        // j steps back half the skipped count from i2 and wraps below zero by
                        // adding the point count.
                        int j = i2 - (nagging >> 1);
                        if (j < 0)
                        {
                            j += pointList.Count;
                        }
                        PointF qp = pointList[j];
                        PointF dqp0 = new PointF(qp.X - p0.X, qp.Y - p0.Y);
                        // Cross product of p0→p2 with p0→qp, divided by the Module of p0→p2, gives
                        // the signed distance of qp from that line. If that Module is zero, the
                        // division yields infinity or NaN, which fails the test below, so the
                        // point is kept.
                        s = (-dp02.Y * dqp0.X + dp02.X * dqp0.Y) / dl02;
                    }
                    // Worked case, taking Module as vector length: p0 (0,0), p1 (1,0), p2 (2,0.05)
                    // with nothing skipped. Then s is 0 and the normalised dot product is about
                    // 0.999, so p1 is skipped.
                    if (Math.Abs(s) < sMin && (dp01.X * dp12.X + dp01.Y * dp12.Y) / (dl01 * dl12) > 0.9)
                    {
                        nagging++;
                        continue;
                    }
                    idxList.Add(i);
                    p0 = p1;
                    nagging = 0;
                }

                List<PointF> ReducedPointList = new List<PointF>();
                foreach (int i in idxList)
                {
                    ReducedPointList.Add(pointList[i]);
                }

                return ReducedPointList;
            }
            /// <summary>
            /// Walks a loop of layer edges from edge0 through nextLayerEdge until it reaches an
            /// edge with edge0's disp0 and dir0, concatenating their node lists into one contour.
            /// Each right-hand region not yet owned by a blob is claimed by this one. The chain
            /// must lead back to such an edge, or the loop never ends. The nodes are stored before
            /// BuildLevelContour builds, and possibly drops, the polygon.
            /// </summary>
            public void SetContour(Edge edge0, int smooth, bool isHole)
            {
                List<int> nodes = new List<int>();

                Edge edge = edge0;

                do
                {
                    if (edge.rightReg.blob == null)
                    {
                        regList.Add(edge.rightReg);
                        edge.rightReg.blob = this;
                    }

                    nodes.AddRange(edge.nodeList);
                    edge = edge.nextLayerEdge;
                }
                while (edge.disp0 != edge0.disp0 || edge.dir0 != edge0.dir0);

                nodeContourList.Add(nodes);

                BuildLevelContour(nodes, smooth, isHole);
            }
            /// <summary>
            /// Linear search across every stored node contour, so its cost grows with the total
            /// node count.
            /// </summary>
            public bool IsContourNode(int node)
            {
                foreach (var nodeLevelContour in nodeContourList)
                {
                    foreach (int nd in nodeLevelContour)
                    {
                        if (node == nd)
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
            /// <summary>
            /// Applies a strict bounding-box test first, so points on the box edge are outside.
            /// Then it counts crossings even-odd against sideContourList[0] only: each side that
            /// straddles the point's X and whose Y at that X is greater than the point's flips the
            /// result. The division runs only for straddling sides, whose X ends differ, so it
            /// never divides by zero.
            /// </summary>
            public bool IsInBlob(PointF cPoint)
            {
                bool isInside = false;
                if (cPoint.X > blobLeft && cPoint.X < blobRight && cPoint.Y > blobTop && cPoint.Y < blobBottom)
                {
                    foreach (var blobSide in this.sideContourList[0])
                    {//this is the outline's sidelist
                        if (((blobSide.p1.X > cPoint.X) != (blobSide.p0.X > cPoint.X) &&
                            (blobSide.p0.Y + (cPoint.X - blobSide.p0.X) * (blobSide.p1.Y - blobSide.p0.Y) /
                            (blobSide.p1.X - blobSide.p0.X) > cPoint.Y)
                            ))
                        {
                            isInside = !isInside;
                        }
                    }
                }

                return isInside;
            }

            /// <summary>
            /// Keeps the circles whose center lies in countRoi and whose diameter is strictly
            /// between minDiam and maxDiam, so a circle at either limit is excluded. A null circle
            /// list gives an empty result.
            /// </summary>
            public List<BlobCircle> GetColonyCount(ImageROI countRoi, float maxDiam, float minDiam)
            {
                List<BlobCircle> countList = new List<BlobCircle>();
                List<BlobCircle> ballList = blobCircleList;
                if (ballList != null)
                {
                    for (int i = 0; i < ballList.Count; i++)
                    {
                        BlobCircle ball = ballList[i];
                        if (countRoi.Contains(ball.center))
                        {
                            if (ballList[i].diameter > minDiam && ballList[i].diameter < maxDiam)
                            {
                                countList.Add(ball);
                            }
                        }
                    }
                }
                return countList;
            }
            /// <summary>
            /// Creates the initial bisectors at each vertex of a closed side list, pairing each
            /// side with the one before it, starting with the last side. The cross product of the
            /// previous and current directions decides the case: above -maxSine one bisector is
            /// made, otherwise BisectorRange supplies several. With maxSine 0.25, (1,0) then (0,1)
            /// gives 1 and one bisector, while (0,1) then (1,0) gives -1 and a range.
            /// </summary>
            List<Bisector> RootBisectorList(List<BlobSide> sideList, float maxSine)
            {
                List<Bisector> bisecList = new List<Bisector>();

                BlobSide preBlobSide = sideList[sideList.Count - 1];
                BlobSide blobSide;
                for (int i = 0; i < sideList.Count; i++)
                {
                    blobSide = sideList[i];

                    if (-blobSide.dir.X * preBlobSide.dir.Y + blobSide.dir.Y * preBlobSide.dir.X > -maxSine)
                    {
                        Bisector newBisec = new Bisector(preBlobSide, blobSide);
                        newBisec.curList = bisecList;
                        bisecList.Add(newBisec);
                    }
                    else
                    {
                        List<Bisector> newBisecList = Bisector.BisectorRange(preBlobSide, blobSide, maxSine);

                        foreach (Bisector bisec in newBisecList)
                        {
                            bisec.curList = bisecList;

                        }

                        bisecList.AddRange(newBisecList);
                    }

                    preBlobSide = blobSide;
                }

                return bisecList;
            }

            /// <summary>
            /// Runs SetCrossNeighbor on each bisector in bisectorList order, skipping any already
            /// closed, including those closed by a ring that an earlier call completed. Does
            /// nothing while bisectorList is null.
            /// </summary>
            void InitCrossLevels()
            {
                if (bisectorList == null)
                {
                    return;
                }

                Bisector bisec;
                for (int i = 0; i < bisectorList.Count; i++)
                {
                    bisec = bisectorList[i];
                    bool split = bisec.isSplit;
                }

                for (int i = 0; i < bisectorList.Count; i++)
                {
                    bisec = bisectorList[i];
                    if (!bisec.closed)
                    {
                        bisec.SetCrossNeighbor();

                    }
                }

            }

            /// <summary>
            /// Builds the skeleton in three timed phases: the primary bisector list, the initial
            /// cross links, then draining the sorted queue. Each pass takes the lowest-endLevel
            /// head off the queue, creates a new Bisector from it, and links that. SetCrossNeighbor
            /// can queue further heads, and the loop runs until the queue is empty. sortedList is
            /// recreated first because those calls add to and remove from it.
            /// </summary>
            public void BuildVertexSkeleton()
            {
                this.blobCircleList = new List<BlobCircle>(); ;

                this.nodeList = new SortedList<float, SkeletonNode>();

                this.sortedList = new SortedBisectorList();

                Bisector bisec;


                // Durations are wall-clock DateTime.Now differences, stored in time0, time1 and
                // time2.
                var time = DateTime.Now;
                this.bisectorList = PrimaryBisectorList(1.0f/4);
                time0 = DateTime.Now - time;

                time = DateTime.Now;
                InitCrossLevels();

                time1 = DateTime.Now - time; 
                time = DateTime.Now;



                while ((bisec = sortedList.lowerBisector) != null)
                {
                    sortedList.RemoveLower();
                    Bisector testBisec = new Bisector(bisec);
                    testBisec.SetCrossNeighbor();
                }
                time2 = DateTime.Now - time;

            }

            /// <summary>
            /// Wall-clock durations of the latest BuildVertexSkeleton run's phases: primary
            /// bisectors, initial links, and queue draining.
            /// </summary>
            TimeSpan time0, time1, time2;

            public Bisector firstEndBisector;

            private int wOvlap = 0;

        }

    }
}
