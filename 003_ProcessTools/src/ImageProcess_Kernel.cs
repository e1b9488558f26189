/*
 * Resolves a contour point to a Side, a pair of indices into pFlag, by reading packed words from
 * the cell-level arrays pAux, pAuxN, pAuxW and pAuxNW. GetSide first classifies the point with
 * GetGridPos and converts it to a cell index. It then decodes a direction and offsets from the
 * word of the cell, or of the neighbouring cells whose borders meet the point. It accepts the
 * first word whose direction lies within three steps of a reference derived from radDir. Any other
 * outcome throws testEx. The remaining methods are independent helpers: OverlapCoef measures how
 * much two RidgeCircle radii overlap, and DispDifToVector, DispToDir4 and DispToDir8 turn a pair
 * of linear indices into a vector or a direction code.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.ConstrainedExecution;
using System.Security.Policy;

namespace ProcessTools
{
    public partial class ImageProcess
    {
        /// <summary>
        /// Takes a contour point in pixel coordinates and radDir, and returns the two pFlag indices
        /// of the contour segment that the packed data places at that point. Every index it returns
        /// has passed a fContVtx check, either explicitly or by a walk that stops on such an entry.
        /// Whenever no array word is present, the decoded direction is too far from radDir, or a
        /// computed endpoint lacks fContVtx, it throws testEx rather than returning a default, so
        /// callers must treat that exception as "no side here". It reads shared state (pAux*,
        /// pFlag, the inc* steps, the masks) and changes none of it.
        /// </summary>
        public unsafe Side GetSide(Point contourPoint, int radDir)
        {
            // Определяем на какой ноде находится входная контурная точка или в какой ячейке
            GridPos gridPos = GetGridPos(contourPoint);

            // Each cell spans 32 pixels in both axes, so the point is reduced with a shift by 5
            // and flattened with row stride width; e.g. point (70, 40) gives column 2, row 1 and
            // ncp = width + 2. The same ncp indexes pAux, pAuxN, pAuxW, pAuxNW and, after adding
            // the inc* steps, pFlag.
            int ncp = (contourPoint.Y >> 5) * width + (contourPoint.X >> 5);

            int val, buf;
            int ind0, ind1, pos;
            int dir;

            // Расчётная добавка к исходной сетке приращения для отбора контурных точек для определения типа излома
            int shift = (radDir - 4) & (sGradDir - 1);

            // shift is radDir - 4 masked by sGradDir - 1, which wraps it into 0..sGradDir-1 when
            // sGradDir is a power of two; e.g. with sGradDir 16 and radDir 2, (-2) & 15 = 14. Each
            // branch below takes a direction d and accepts it only if d - shift, wrapped once by
            // sGradDir, lies strictly between -4 and 4.
            switch (gridPos)
            {
                // A point strictly inside a cell is served only by that cell's own pAux word;
                // there is no fallback to neighbours.
                case GridPos.None:
                    val = pAux[ncp];

                    // An empty word, or one with bit 0x10000000 set, cannot be decoded as a
                    // direction with offsets, so this case gives up at once.
                    if ((val == 0) || ((val & 0x10000000) != 0)) throw testEx;

                    // The direction sits in the bits selected by mOct, shifted down by 24, and
                    // chooses which formula below builds the two endpoints.
                    dir = (val & mOct) >> 24;

                    buf = dir - shift;

                    // A single wrap brings the difference into -8..8 when it started within one
                    // period. Example with sGradDir 16: dir 1 and shift 14 give -13, then 3 after
                    // wrapping, which passes the window; dir 8 with shift 14 gives -6, which
                    // fails.
                    if (buf > 8) buf -= sGradDir;
                    if (buf < -8) buf += sGradDir;
                    if (buf < 4 && buf > -4)
                    {
                        // pos (bits under mK, shifted by sK) and buf (bits under mN) are the
                        // offsets that the case formulas multiply by a unit step. In most cases
                        // pos positions the first endpoint and buf - pos positions the second.
                        pos = (int)((val & mK) >> sK);
                        buf = val & mN;

                        // Directions 0, 4, 8 and 12 have no case here and reach default, as does
                        // any other value. Every case builds both endpoints and checks each for
                        // fContVtx before returning.
                        switch (dir)
                        {
                            case 1:
                                // Example: pos 2 and buf 5 give ind0 two incW steps from ncp and
                                // ind1 one incS step plus three incE steps from ncp.
                                ind0 = ncp + pos * incW;
                                if ((pFlag[ind0] & fContVtx) == 0) throw testEx;
                                ind1 = ncp + incS + ((int)buf - pos) * incE;
                                if ((pFlag[ind1] & fContVtx) == 0) throw testEx;
                                break;
                            case 2:
                                ind0 = ncp;
                                if ((pFlag[ind0] & fContVtx) == 0) throw testEx;
                                ind1 = ncp + incSE;
                                if ((pFlag[ind1] & fContVtx) == 0) throw testEx;
                                break;
                            case 3:
                                ind0 = ncp + pos * incN;
                                if ((pFlag[ind0] & fContVtx) == 0) throw testEx;
                                ind1 = ncp + incE + ((int)buf - pos) * incS;
                                if ((pFlag[ind1] & fContVtx) == 0) throw testEx;
                                break;
                            case 5:
                                ind0 = ncp + incE + pos * incN;
                                if ((pFlag[ind0] & fContVtx) == 0) throw testEx;
                                ind1 = ncp + ((int)buf - pos) * incS;
                                if ((pFlag[ind1] & fContVtx) == 0) throw testEx;
                                break;
                            case 6:
                                ind0 = ncp + incE;
                                if ((pFlag[ind0] & fContVtx) == 0) throw testEx;
                                ind1 = ncp + incS;
                                if ((pFlag[ind1] & fContVtx) == 0) throw testEx;
                                break;
                            case 7:
                                ind0 = ncp + (pos + 1) * incE;
                                if ((pFlag[ind0] & fContVtx) == 0) throw testEx;
                                ind1 = ncp + incSE + ((int)buf - pos) * incW;
                                if ((pFlag[ind1] & fContVtx) == 0) throw testEx;
                                break;
                            case 9:
                                ind0 = ncp + incSE + pos * incE;
                                if ((pFlag[ind0] & fContVtx) == 0) throw testEx;
                                ind1 = ncp + ((int)buf - pos - 1) * incW;
                                if ((pFlag[ind1] & fContVtx) == 0) throw testEx;
                                break;
                            case 10:
                                ind0 = ncp + incSE;
                                if ((pFlag[ind0] & fContVtx) == 0) throw testEx;
                                ind1 = ncp;
                                if ((pFlag[ind1] & fContVtx) == 0) throw testEx;
                                break;
                            case 11:
                                ind0 = ncp + incSE + pos * incS;
                                if ((pFlag[ind0] & fContVtx) == 0) throw testEx;
                                ind1 = ncp + ((int)buf - pos - 1) * incN;
                                if ((pFlag[ind1] & fContVtx) == 0) throw testEx;
                                break;
                            case 13:
                                ind0 = ncp + (pos + 1) * incS;
                                if ((pFlag[ind0] & fContVtx) == 0) throw testEx;
                                ind1 = ncp + incE + ((int)buf - pos - 1) * incN;
                                if ((pFlag[ind1] & fContVtx) == 0) throw testEx;
                                break;
                            case 14:
                                ind0 = ncp + incS;
                                if ((pFlag[ind0] & fContVtx) == 0) throw testEx;
                                ind1 = ncp + incE;
                                if ((pFlag[ind1] & fContVtx) == 0) throw testEx;
                                break;
                            case 15:
                                ind0 = ncp + incS + pos * incW;
                                if ((pFlag[ind0] & fContVtx) == 0) throw testEx;
                                ind1 = ncp + ((int)buf - pos) * incE;
                                if ((pFlag[ind1] & fContVtx) == 0) throw testEx;
                                break;
                            default:
                                throw testEx;
                        }
                        // Reached only from a case that built and verified both endpoints; ind0
                        // and ind1 keep the order the case chose.
                        return new Side(ind0, ind1);
                    };

                    // The direction fell outside the acceptance window.
                    throw testEx;

                // A point on a horizontal grid line first tries its own cell's pAux word, then the
                // pAuxN word at the same ncp. The first accepted word returns.
                case GridPos.GridX:
                    val = pAux[ncp];

                    if (val != 0)
                    {
                        // With bit 0x10000000 set, the word is treated as flags rather than as a
                        // direction with offsets. In this code, bit 0x01000000 pairs with
                        // reference direction 0, 0x02000000 with 4, 0x04000000 with 8 and
                        // 0x08000000 with sK.
                        if ((val & 0x10000000) != 0)
                        {
                            // The reference direction 0 is put through the same wrap and window
                            // test as a decoded direction.
                            if ((val & 0x01000000) != 0)
                            {
                                // В исходной ячейке на расстоянии 3 шага от подходящего угла подходящая контурная точка
                                buf = 0 - shift;

                                if (buf > 8) buf -= sGradDir;
                                if (buf < -8) buf += sGradDir;

                                if (buf < 4 && buf > -4)
                                {
                                    // The two walks move in opposite directions from adjacent
                                    // starts until each meets a fContVtx entry; ind0 runs west
                                    // from ncp and ind1 east from ncp + incE. The loops have no
                                    // bound, so they rely on a flagged entry lying in each
                                    // direction.
                                    ind0 = ncp;
                                    while ((pFlag[ind0] & fContVtx) == 0) ind0 += incW;

                                    ind1 = ncp + incE;
                                    while ((pFlag[ind1] & fContVtx) == 0) ind1 += incE;

                                    return new Side(ind0, ind1);
                                }
                            }
                        }
                        else
                        {
                            // The non-flag word is decoded exactly as in the None case.
                            dir = (val & mOct) >> 24;

                            buf = dir - shift;

                            if (buf > 8) buf -= sGradDir;
                            if (buf < -8) buf += sGradDir;
                            if (buf < 4 && buf > -4)
                            {
                                pos = (int)((val & mK) >> sK);
                                buf = val & mN;

                                // This switch has no default: a direction without a case here, or
                                // a flag word whose flags did not match, falls through to the
                                // pAuxN check below instead of throwing.
                                switch (dir)
                                {
                                    case 3:
                                        ind0 = ncp + pos * incN;
                                        if ((pFlag[ind0] & fContVtx) == 0) throw testEx;
                                        ind1 = ncp + incE + ((int)buf - pos) * incS;
                                        if ((pFlag[ind1] & fContVtx) == 0) throw testEx;
                                        return new Side(ind0, ind1);
                                    case 5:
                                        ind0 = ncp + incE + pos * incN;
                                        if ((pFlag[ind0] & fContVtx) == 0) throw testEx;
                                        ind1 = ncp + ((int)buf - pos) * incS;
                                        if ((pFlag[ind1] & fContVtx) == 0) throw testEx;
                                        return new Side(ind0, ind1);
                                    case 11:
                                        ind0 = ncp + incE + (pos + 1) * incS;
                                        if ((pFlag[ind0] & fContVtx) == 0) throw testEx;
                                        ind1 = ncp + ((int)buf - pos - 1) * incN;
                                        if ((pFlag[ind1] & fContVtx) == 0) throw testEx;
                                        return new Side(ind0, ind1);
                                    case 13:
                                        ind0 = ncp + (pos + 1) * incS;
                                        if ((pFlag[ind0] & fContVtx) == 0) throw testEx;
                                        ind1 = ncp + incSE + ((int)buf - pos) * incN;
                                        if ((pFlag[ind1] & fContVtx) == 0) throw testEx;
                                        return new Side(ind0, ind1);

                                    case 1:
                                        ind0 = ncp + pos * incW;
                                        if ((pFlag[ind0] & fContVtx) == 0) throw testEx;
                                        ind1 = ncp + incS + ((int)buf - pos) * incE;
                                        if ((pFlag[ind1] & fContVtx) == 0) throw testEx;
                                        return new Side(ind0, ind1);
                                    case 7:
                                        ind0 = ncp + (pos + 1) * incE;
                                        if ((pFlag[ind0] & fContVtx) == 0) throw testEx;
                                        ind1 = ncp + incSE + ((int)buf - pos) * incW;
                                        if ((pFlag[ind1] & fContVtx) == 0) throw testEx;
                                        return new Side(ind0, ind1);
                                    case 9:
                                        ind0 = ncp + incSE + pos * incE;
                                        if ((pFlag[ind0] & fContVtx) == 0) throw testEx;
                                        ind1 = ncp + ((int)buf - pos - 1) * incW;
                                        if ((pFlag[ind1] & fContVtx) == 0) throw testEx;
                                        return new Side(ind0, ind1);
                                    case 15:
                                        ind0 = ncp + incS + pos * incW;
                                        if ((pFlag[ind0] & fContVtx) == 0) throw testEx;
                                        ind1 = ncp + ((int)buf - pos) * incE;
                                        if ((pFlag[ind1] & fContVtx) == 0) throw testEx;
                                        return new Side(ind0, ind1);
                                }
                            }
                        }
                    }

                    // Second chance for the GridX point. Unlike the pAux read, an empty word here
                    // ends the search with testEx.
                    val = pAuxN[ncp];

                    if (val == 0) throw testEx;

                    if ((val & 0x10000000) != 0)
                    {
                        // Reference direction 8 is the opposite of the 0 used for pAux. The walks
                        // below therefore produce the same kind of pair with ind0 and ind1 swapped
                        // in direction.
                        if ((val & 0x04000000) != 0)
                        {
                            // В ячейке выше этой полной горизонтальной границы есть подходящая контурная точка
                            buf = 8 - shift;

                            if (buf > 8) buf -= sGradDir;
                            if (buf < -8) buf += sGradDir;

                            if (buf < 4 && buf > -4)
                            {
                                // ind0 walks east from ncp + incE and ind1 walks west from ncp,
                                // the reverse of the pAux flag case.
                                ind0 = ncp + incE;
                                while ((pFlag[ind0] & fContVtx) == 0) ind0 += incE;

                                ind1 = ncp;
                                while ((pFlag[ind1] & fContVtx) == 0) ind1 += incW;

                                return new Side(ind0, ind1);
                            }
                        }
                    }
                    else
                    {
                        // Direction and offsets come from the pAuxN word, under the same window
                        // test as before.
                        dir = (val & mOct) >> 24;

                        buf = dir - shift;

                        if (buf > 8) buf -= sGradDir;
                        if (buf < -8) buf += sGradDir;
                        if (buf < 4 && buf > -4)
                        {
                            pos = (int)((val & mK) >> sK);
                            buf = val & mN;

                            // From here the formulas are measured from the cell one incN step
                            // away, so that the per-direction offsets match those of the None
                            // case. This changes only the local ncp.
                            ncp += incN;

                            // Only directions 1, 7, 9 and 15 are accepted from pAuxN; any other
                            // direction that passed the window throws.
                            switch (dir)
                            {
                                case 1:
                                    ind0 = ncp + pos * incW;
                                    if ((pFlag[ind0] & fContVtx) == 0) throw testEx;
                                    ind1 = ncp + incS + ((int)buf - pos) * incE;
                                    if ((pFlag[ind1] & fContVtx) == 0) throw testEx;
                                    return new Side(ind0, ind1);

                                case 7:
                                    ind0 = ncp + (pos + 1) * incE;
                                    if ((pFlag[ind0] & fContVtx) == 0) throw testEx;
                                    ind1 = ncp + incSE + ((int)buf - pos) * incW;
                                    if ((pFlag[ind1] & fContVtx) == 0) throw testEx;
                                    return new Side(ind0, ind1);
                                case 9:
                                    ind0 = ncp + incSE + pos * incE;
                                    if ((pFlag[ind0] & fContVtx) == 0) throw testEx;
                                    ind1 = ncp + ((int)buf - pos - 1) * incW;
                                    if ((pFlag[ind1] & fContVtx) == 0) throw testEx;
                                    return new Side(ind0, ind1);
                                case 15:
                                    ind0 = ncp + incS + pos * incW;
                                    if ((pFlag[ind0] & fContVtx) == 0) throw testEx;
                                    ind1 = ncp + ((int)buf - pos) * incE;
                                    if ((pFlag[ind1] & fContVtx) == 0) throw testEx;
                                    return new Side(ind0, ind1);
                                default:
                                    throw testEx;
                            }
                        }
                    }

                    // Neither pAux nor pAuxN produced an accepted side.
                    throw testEx;

                // Mirror of GridX for a vertical grid line: pAux first, then pAuxW with a rebase
                // by incW. The flag bits 0x08000000 and 0x02000000 take the roles of 0x01000000
                // and 0x04000000.
                case GridPos.GridY:
                    val = pAux[ncp];

                    if (val != 0)
                    {
                        if ((val & 0x10000000) != 0)
                        {
                            // Here the reference direction used for the window test is the value
                            // sK, and the walks run along the column.
                            if ((val & 0x08000000) != 0)
                            {
                                // В исходной ячейке на расстоянии 3 шага от подходящего угла подходящая контурная точка
                                buf = sK - shift;

                                if (buf > 8) buf -= sGradDir;
                                if (buf < -8) buf += sGradDir;

                                if (buf < 4 && buf > -4)
                                {
                                    // ind0 walks south from ncp + incS and ind1 walks north from
                                    // ncp.
                                    ind0 = ncp + incS;
                                    while ((pFlag[ind0] & fContVtx) == 0) ind0 += incS;

                                    ind1 = ncp;
                                    while ((pFlag[ind1] & fContVtx) == 0) ind1 += incN;

                                    return new Side(ind0, ind1);
                                }
                            }
                        }
                        else
                        {
                            dir = (val & mOct) >> 24;

                            buf = dir - shift;

                            if (buf > 8) buf -= sGradDir;
                            if (buf < -8) buf += sGradDir;
                            if (buf < 4 && buf > -4)
                            {
                                pos = (int)((val & mK) >> sK);
                                buf = val & mN;

                                // As in GridX, there is no default, so an unmatched direction
                                // continues to the pAuxW lookup.
                                switch (dir)
                                {
                                    case 1:
                                        ind0 = ncp + pos * incW;
                                        if ((pFlag[ind0] & fContVtx) == 0) throw testEx;
                                        ind1 = ncp + incS + ((int)buf - pos) * incE;
                                        if ((pFlag[ind1] & fContVtx) == 0) throw testEx;
                                        return new Side(ind0, ind1);
                                    case 7:
                                        ind0 = ncp + (pos + 1) * incE;
                                        if ((pFlag[ind0] & fContVtx) == 0) throw testEx;
                                        ind1 = ncp + incS + ((int)buf - pos - 1) * incW;
                                        if ((pFlag[ind1] & fContVtx) == 0) throw testEx;
                                        return new Side(ind0, ind1);
                                    case 9:
                                        ind0 = ncp + incSE + pos * incE;
                                        if ((pFlag[ind0] & fContVtx) == 0) throw testEx;
                                        ind1 = ncp + ((int)buf - pos - 1) * incW;
                                        if ((pFlag[ind1] & fContVtx) == 0) throw testEx;
                                        return new Side(ind0, ind1);
                                    case 15:
                                        ind0 = ncp + incS + pos * incW;
                                        if ((pFlag[ind0] & fContVtx) == 0) throw testEx;
                                        ind1 = ncp + ((int)buf - pos) * incE;
                                        if ((pFlag[ind1] & fContVtx) == 0) throw testEx;
                                        return new Side(ind0, ind1);

                                    case 3:
                                        ind0 = ncp + pos * incN;
                                        if ((pFlag[ind0] & fContVtx) == 0) throw testEx;
                                        ind1 = ncp + incE + ((int)buf - pos) * incS;
                                        if ((pFlag[ind1] & fContVtx) == 0) throw testEx;
                                        return new Side(ind0, ind1);
                                    case 5:
                                        ind0 = ncp + incE + pos * incN;
                                        if ((pFlag[ind0] & fContVtx) == 0) throw testEx;
                                        ind1 = ncp + ((int)buf - pos) * incS;
                                        if ((pFlag[ind1] & fContVtx) == 0) throw testEx;
                                        return new Side(ind0, ind1);
                                    case 11:
                                        ind0 = ncp + incE + (pos + 1) * incS;
                                        if ((pFlag[ind0] & fContVtx) == 0) throw testEx;
                                        ind1 = ncp + ((int)buf - pos - 1) * incN;
                                        if ((pFlag[ind1] & fContVtx) == 0) throw testEx;
                                        return new Side(ind0, ind1);
                                    case 13:
                                        ind0 = ncp + (pos + 1) * incS;
                                        if ((pFlag[ind0] & fContVtx) == 0) throw testEx;
                                        ind1 = ncp + incSE + ((int)buf - pos) * incN;
                                        if ((pFlag[ind1] & fContVtx) == 0) throw testEx;
                                        return new Side(ind0, ind1);
                                }
                            }
                        }
                    }

                    // Fallback to the west word; an empty word throws.
                    val = pAuxW[ncp];

                    if (val == 0) throw testEx;

                    if ((val & 0x10000000) != 0)
                    {
                        // Reference direction 4 pairs with flag 0x02000000, and its walks run
                        // opposite to those of the sK case.
                        if ((val & 0x02000000) != 0)
                        {
                            // В ячейке левее этой полной вертикальной границы есть подходящая контурная точка
                            buf = 4 - shift;

                            if (buf > 8) buf -= sGradDir;
                            if (buf < -8) buf += sGradDir;

                            if (buf < 4 && buf > -4)
                            {
                                // ind0 walks north from ncp and ind1 walks south from ncp + incS.
                                ind0 = ncp;
                                while ((pFlag[ind0] & fContVtx) == 0) ind0 += incN;

                                ind1 = ncp + incS;
                                while ((pFlag[ind1] & fContVtx) == 0) ind1 += incS;

                                return new Side(ind0, ind1);
                            }
                        }
                    }
                    else
                    {
                        dir = (val & mOct) >> 24;

                        buf = dir - shift;

                        if (buf > 8) buf -= sGradDir;
                        if (buf < -8) buf += sGradDir;
                        if (buf < 4 && buf > -4)
                        {
                            pos = (int)((val & mK) >> sK);
                            buf = val & mN;

                            // Rebases the formulas onto the cell one incW step away, by the same
                            // reasoning as the incN rebase in GridX.
                            ncp += incW;

                            // Only directions 3, 5, 11 and 13 are accepted from pAuxW.
                            switch (dir)
                            {
                                case 3:
                                    ind0 = ncp + pos * incN;
                                    if ((pFlag[ind0] & fContVtx) == 0) throw testEx;
                                    ind1 = ncp + incE + ((int)buf - pos) * incS;
                                    if ((pFlag[ind1] & fContVtx) == 0) throw testEx;
                                    return new Side(ind0, ind1);
                                case 5:
                                    ind0 = ncp + incE + pos * incN;
                                    if ((pFlag[ind0] & fContVtx) == 0) throw testEx;
                                    ind1 = ncp + ((int)buf - pos) * incS;
                                    if ((pFlag[ind1] & fContVtx) == 0) throw testEx;
                                    return new Side(ind0, ind1);
                                case 11:
                                    ind0 = ncp + incE + (pos + 1) * incS;
                                    if ((pFlag[ind0] & fContVtx) == 0) throw testEx;
                                    ind1 = ncp + ((int)buf - pos - 1) * incN;
                                    if ((pFlag[ind1] & fContVtx) == 0) throw testEx;
                                    return new Side(ind0, ind1);
                                case 13:
                                    ind0 = ncp + (pos + 1) * incS;
                                    if ((pFlag[ind0] & fContVtx) == 0) throw testEx;
                                    ind1 = ncp + incSE + ((int)buf - pos) * incN;
                                    if ((pFlag[ind1] & fContVtx) == 0) throw testEx;
                                    return new Side(ind0, ind1);
                                default:
                                    throw testEx;
                            }
                        }
                    }

                    // Neither pAux nor pAuxW produced an accepted side.
                    throw testEx;

                // A point on a grid node can be served by four cells, tried in the fixed order
                // pAux, pAuxNW, pAuxW, pAuxN; the first accepted word wins. An empty word only
                // skips to the next array, and exhausting all four throws.
                case GridPos.Node:
                    val = pAux[ncp];

                    if (val != 0)
                    {
                        if ((val & 0x10000000) != 0)
                        {
                            // The two flag tests are independent: if this flag is set but its
                            // reference fails the window, the 0x08000000 test below is still tried
                            // before moving on.
                            if ((val & 0x01000000) != 0)
                            {
                                // В исходной ячейке на расстоянии 3 шага от подходящего угла подходящая контурная точка
                                buf = 0 - shift;

                                if (buf > 8) buf -= sGradDir;
                                if (buf < -8) buf += sGradDir;

                                if (buf < 4 && buf > -4)
                                {
                                    ind0 = ncp;
                                    while ((pFlag[ind0] & fContVtx) == 0) ind0 += incW;

                                    ind1 = ncp + incE;
                                    while ((pFlag[ind1] & fContVtx) == 0) ind1 += incE;

                                    return new Side(ind0, ind1);
                                }
                            }

                            // Second flag of the pAux word, using the sK reference with south and
                            // north walks.
                            if ((val & 0x08000000) != 0)
                            {
                                // В исходной ячейке на расстоянии 3 шага от подходящего угла подходящая контурная точка
                                buf = sK - shift;

                                if (buf > 8) buf -= sGradDir;
                                if (buf < -8) buf += sGradDir;

                                if (buf < 4 && buf > -4)
                                {
                                    ind0 = ncp + incS;
                                    while ((pFlag[ind0] & fContVtx) == 0) ind0 += incS;

                                    ind1 = ncp;
                                    while ((pFlag[ind1] & fContVtx) == 0) ind1 += incN;

                                    return new Side(ind0, ind1);
                                }
                            }
                        }
                        else
                        {
                            dir = (val & mOct) >> 24;

                            buf = dir - shift;

                            if (buf > 8) buf -= sGradDir;
                            if (buf < -8) buf += sGradDir;
                            if (buf < 4 && buf > -4)
                            {
                                // At a node, pos is not read: the node itself is one endpoint and
                                // buf alone places the other.
                                buf = val & mN;

                                switch (dir)
                                {
                                    // Example: buf 3 makes ind0 the node and ind1 three incE steps
                                    // plus one incS step away.
                                    case 1:
                                        ind0 = ncp;
                                        if ((pFlag[ind0] & fContVtx) == 0) throw testEx;
                                        ind1 = ncp + (int)buf * incE + incS;
                                        if ((pFlag[ind1] & fContVtx) == 0) throw testEx;
                                        return new Side(ind0, ind1);
                                    case 2:
                                        ind0 = ncp;
                                        if ((pFlag[ind0] & fContVtx) == 0) throw testEx;
                                        ind1 = ncp + incSE;
                                        if ((pFlag[ind1] & fContVtx) == 0) throw testEx;
                                        return new Side(ind0, ind1);
                                    case 3:
                                        ind0 = ncp;
                                        if ((pFlag[ind0] & fContVtx) == 0) throw testEx;
                                        ind1 = ncp + (int)buf * incS + incE;
                                        if ((pFlag[ind1] & fContVtx) == 0) throw testEx;
                                        return new Side(ind0, ind1);
                                    // Directions 9, 10 and 11 use the same geometry as 1, 2 and 3
                                    // but swap which index is ind0, so the pair order follows the
                                    // direction.
                                    case 9:
                                        ind1 = ncp;
                                        if ((pFlag[ind1] & fContVtx) == 0) throw testEx;
                                        ind0 = ncp + (int)buf * incE + incS;
                                        if ((pFlag[ind0] & fContVtx) == 0) throw testEx;
                                        return new Side(ind0, ind1);
                                    case 10:
                                        ind1 = ncp;
                                        if ((pFlag[ind1] & fContVtx) == 0) throw testEx;
                                        ind0 = ncp + incSE;
                                        if ((pFlag[ind0] & fContVtx) == 0) throw testEx;
                                        return new Side(ind0, ind1);
                                    case 11:
                                        ind1 = ncp;
                                        if ((pFlag[ind1] & fContVtx) == 0) throw testEx;
                                        ind0 = ncp + (int)buf * incS + incE;
                                        if ((pFlag[ind0] & fContVtx) == 0) throw testEx;
                                        return new Side(ind0, ind1);
                                }
                            }
                        }
                    }

                    // Next candidate is the north-west word. Its formulas step with incW, incN and
                    // incNW from the node, because that cell lies on the other side of the node.
                    val = pAuxNW[ncp];

                    if (val != 0)
                    {
                        if ((val & 0x10000000) != 0)
                        {
                            // Flag 0x04000000 pairs with reference 8, so ind0 runs east from the
                            // node and ind1 runs west from ncp + incW.
                            if ((val & 0x04000000) != 0)
                            {
                                // В исходной ячейке на расстоянии 3 шага от подходящего угла подходящая контурная точка
                                buf = 8 - shift;

                                if (buf > 8) buf -= sGradDir;
                                if (buf < -8) buf += sGradDir;

                                if (buf < 4 && buf > -4)
                                {
                                    ind0 = ncp;
                                    while ((pFlag[ind0] & fContVtx) == 0) ind0 += incE;

                                    ind1 = ncp + incW;
                                    while ((pFlag[ind1] & fContVtx) == 0) ind1 += incW;

                                    return new Side(ind0, ind1);
                                }
                            }

                            // Flag 0x02000000 pairs with reference 4, so ind0 runs north from ncp
                            // + incN and ind1 runs south from the node.
                            if ((val & 0x02000000) != 0)
                            {
                                // В исходной ячейке на расстоянии 3 шага от подходящего угла подходящая контурная точка
                                buf = 4 - shift;

                                if (buf > 8) buf -= sGradDir;
                                if (buf < -8) buf += sGradDir;

                                if (buf < 4 && buf > -4)
                                {
                                    ind0 = ncp + incN;
                                    while ((pFlag[ind0] & fContVtx) == 0) ind0 += incN;

                                    ind1 = ncp;
                                    while ((pFlag[ind1] & fContVtx) == 0) ind1 += incS;

                                    return new Side(ind0, ind1);
                                }
                            }
                        }
                        else
                        {
                            dir = (val & mOct) >> 24;

                            buf = dir - shift;

                            if (buf > 8) buf -= sGradDir;
                            if (buf < -8) buf += sGradDir;
                            if (buf < 4 && buf > -4)
                            {
                                buf = val & mN;

                                switch (dir)
                                {
                                    // Directions 9, 10 and 11 make the node ind0 here; 1, 2 and 3
                                    // make it ind1. This is the reverse of the pAux switch, since
                                    // this cell lies diagonally opposite.
                                    case 9:
                                        ind0 = ncp;
                                        if ((pFlag[ind0] & fContVtx) == 0) throw testEx;
                                        ind1 = ncp + (int)buf * incW + incN;
                                        if ((pFlag[ind1] & fContVtx) == 0) throw testEx;
                                        return new Side(ind0, ind1);

                                    case 10:
                                        ind0 = ncp;
                                        if ((pFlag[ind0] & fContVtx) == 0) throw testEx;
                                        ind1 = ncp + incNW;
                                        if ((pFlag[ind1] & fContVtx) == 0) throw testEx;
                                        return new Side(ind0, ind1);
                                    case 11:
                                        ind0 = ncp;
                                        if ((pFlag[ind0] & fContVtx) == 0) throw testEx;
                                        ind1 = ncp + (int)buf * incN + incW;
                                        if ((pFlag[ind1] & fContVtx) == 0) throw testEx;
                                        return new Side(ind0, ind1);

                                    case 1:
                                        ind1 = ncp;
                                        if ((pFlag[ind1] & fContVtx) == 0) throw testEx;
                                        ind0 = ncp + (int)buf * incW + incN;
                                        if ((pFlag[ind0] & fContVtx) == 0) throw testEx;
                                        return new Side(ind0, ind1);
                                    case 2:
                                        ind1 = ncp;
                                        if ((pFlag[ind1] & fContVtx) == 0) throw testEx;
                                        ind0 = ncp + incNW;
                                        if ((pFlag[ind0] & fContVtx) == 0) throw testEx;
                                        return new Side(ind0, ind1);
                                    case 3:
                                        ind1 = ncp ;
                                        if ((pFlag[ind1] & fContVtx) == 0) throw testEx;
                                        ind0 = ncp + (int)buf * incN + incW;
                                        if ((pFlag[ind0] & fContVtx) == 0) throw testEx;
                                        return new Side(ind0, ind1);
                                }
                            }
                        }
                    }

                    // Third candidate is the west word, with flags and directions 5, 6, 7, 13, 14
                    // and 15 measured toward incS and incW.
                    val = pAuxW[ncp];

                    if (val != 0)
                    {
                        if ((val & 0x10000000) != 0)
                        {
                            if ((val & 0x02000000) != 0)
                            {
                                // В исходной ячейке на расстоянии 3 шага от подходящего угла подходящая контурная точка
                                buf = 4 - shift;

                                if (buf > 8) buf -= sGradDir;
                                if (buf < -8) buf += sGradDir;

                                if (buf < 4 && buf > -4)
                                {
                                    ind0 = ncp;
                                    while ((pFlag[ind0] & fContVtx) == 0) ind0 += incN;

                                    ind1 = ncp + incS;
                                    while ((pFlag[ind1] & fContVtx) == 0) ind1 += incS;

                                    return new Side(ind0, ind1);
                                }
                            }

                            if ((val & 0x01000000) != 0)
                            {
                                // В исходной ячейке на расстоянии 3 шага от подходящего угла подходящая контурная точка
                                buf = 0 - shift;

                                if (buf > 8) buf -= sGradDir;
                                if (buf < -8) buf += sGradDir;

                                if (buf < 4 && buf > -4)
                                {
                                    // The walk order is swapped relative to the GridX pAux case,
                                    // but ind0 still ends up on the west side and ind1 on the east
                                    // side.
                                    ind1 = ncp;
                                    while ((pFlag[ind1] & fContVtx) == 0) ind1 += incE;

                                    ind0 = ncp + incW;
                                    while ((pFlag[ind0] & fContVtx) == 0) ind0 += incW;

                                    return new Side(ind0, ind1);
                                }
                            }
                        }
                        else
                        {
                            dir = (val & mOct) >> 24;

                            buf = dir - shift;

                            if (buf > 8) buf -= sGradDir;
                            if (buf < -8) buf += sGradDir;
                            if (buf < 4 && buf > -4)
                            {
                                buf = val & mN;

                                switch (dir)
                                {
                                    // Directions 5, 6 and 7 put the node first; 13, 14 and 15 put
                                    // it second.
                                    case 5:
                                        ind0 = ncp;
                                        if ((pFlag[ind0] & fContVtx) == 0) throw testEx;
                                        ind1 = ncp + (int)buf * incS + incW;
                                        if ((pFlag[ind1] & fContVtx) == 0) throw testEx;
                                        return new Side(ind0, ind1);
                                    case 6:
                                        ind0 = ncp;
                                        if ((pFlag[ind0] & fContVtx) == 0) throw testEx;
                                        ind1 = ncp + incSW;
                                        if ((pFlag[ind1] & fContVtx) == 0) throw testEx;
                                        return new Side(ind0, ind1);
                                    case 7:
                                        ind0 = ncp;
                                        if ((pFlag[ind0] & fContVtx) == 0) throw testEx;
                                        ind1 = ncp + (int)buf * incW + incS;
                                        if ((pFlag[ind1] & fContVtx) == 0) throw testEx;
                                        return new Side(ind0, ind1);

                                    case 13:
                                        ind1 = ncp;
                                        if ((pFlag[ind1] & fContVtx) == 0) throw testEx;
                                        ind0 = ncp + (int)buf * incS + incW;
                                        if ((pFlag[ind0] & fContVtx) == 0) throw testEx;
                                        return new Side(ind0, ind1);
                                    case 14:
                                        ind1 = ncp;
                                        if ((pFlag[ind1] & fContVtx) == 0) throw testEx;
                                        ind0 = ncp + incSW;
                                        if ((pFlag[ind0] & fContVtx) == 0) throw testEx;
                                        return new Side(ind0, ind1);
                                    case 15:
                                        ind1 = ncp;
                                        if ((pFlag[ind1] & fContVtx) == 0) throw testEx;
                                        ind0 = ncp + (int)buf * incW + incS;
                                        if ((pFlag[ind0] & fContVtx) == 0) throw testEx;
                                        return new Side(ind0, ind1);
                                }
                            }
                        }
                    }

                    // Last candidate is the north word, which covers directions 5, 6, 7, 13, 14
                    // and 15 toward incN and incE.
                    val = pAuxN[ncp];

                    if (val != 0)
                    {
                        if ((val & 0x10000000) != 0)
                        {
                            if ((val & 0x08000000) != 0)
                            {
                                // В исходной ячейке на расстоянии 3 шага от подходящего угла подходящая контурная точка
                                buf = sK - shift;

                                if (buf > 8) buf -= sGradDir;
                                if (buf < -8) buf += sGradDir;

                                if (buf < 4 && buf > -4)
                                {
                                    // ind0 walks south from the node and ind1 walks north from ncp
                                    // + incN.
                                    ind0 = ncp;
                                    while ((pFlag[ind0] & fContVtx) == 0) ind0 += incS;

                                    ind1 = ncp + incN;
                                    while ((pFlag[ind1] & fContVtx) == 0) ind1 += incN;

                                    return new Side(ind0, ind1);
                                }
                            }
                            
                            if ((val & 0x04000000) != 0)
                            {
                                buf = 8 - shift;

                                if (buf > 8) buf -= sGradDir;
                                if (buf < -8) buf += sGradDir;

                                if (buf < 4 && buf > -4)
                                {
                                    // The 0x04000000 branch repeats the east and west walks used
                                    // for pAuxN in GridX.
                                    ind0 = ncp + incE;
                                    while ((pFlag[ind0] & fContVtx) == 0) ind0 += incE;

                                    ind1 = ncp;
                                    while ((pFlag[ind1] & fContVtx) == 0) ind1 += incW;

                                    return new Side(ind0, ind1);
                                }
                            }
                        }
                        else
                        {
                            dir = (val & mOct) >> 24;

                            buf = dir - shift;

                            if (buf > 8) buf -= sGradDir;
                            if (buf < -8) buf += sGradDir;
                            if (buf > 8) buf -= sGradDir;
                            if (buf < -8) buf += sGradDir;
                            if (buf < 4 && buf > -4)
                            {
                                buf = val & mN;

                                // Unlike the other node switches, this one throws on an unmatched
                                // direction; it would throw anyway, since this is the last array.
                                switch (dir)
                                {
                                    case 13:
                                        ind0 = ncp;
                                        if ((pFlag[ind0] & fContVtx) == 0) throw testEx;
                                        ind1 = ncp + (int)buf * incN + incE;
                                        if ((pFlag[ind1] & fContVtx) == 0) throw testEx;
                                        return new Side(ind0, ind1);
                                    case 14:
                                        ind0 = ncp;
                                        if ((pFlag[ind0] & fContVtx) == 0) throw testEx;
                                        ind1 = ncp + incNE;
                                        if ((pFlag[ind1] & fContVtx) == 0) throw testEx;
                                        return new Side(ind0, ind1);
                                    case 15:
                                        ind0 = ncp;
                                        if ((pFlag[ind0] & fContVtx) == 0) throw testEx;
                                        ind1 = ncp + (int)buf * incE + incN;
                                        if ((pFlag[ind1] & fContVtx) == 0) throw testEx;
                                        return new Side(ind0, ind1);

                                    case 5:
                                        ind1 = ncp;
                                        if ((pFlag[ind1] & fContVtx) == 0) throw testEx;
                                        ind0 = ncp + (int)buf * incN + incE;
                                        if ((pFlag[ind0] & fContVtx) == 0) throw testEx;
                                        return new Side(ind0, ind1);
                                    case 6:
                                        ind1 = ncp;
                                        if ((pFlag[ind1] & fContVtx) == 0) throw testEx;
                                        ind0 = ncp + incNE;
                                        if ((pFlag[ind0] & fContVtx) == 0) throw testEx;
                                        return new Side(ind0, ind1);
                                    case 7:
                                        ind1 = ncp;
                                        if ((pFlag[ind1] & fContVtx) == 0) throw testEx;
                                        ind0 = ncp + (int)buf * incE + incN;
                                        if ((pFlag[ind0] & fContVtx) == 0) throw testEx;
                                        return new Side(ind0, ind1);
                                    default:
                                        throw testEx;
                                }
                            }
                        }
                    }

                    // All four arrays were empty or rejected.
                    throw testEx;

                // Any GridPos value not handled above is rejected.
                default:
                    throw testEx;
            }
        }

        /// <summary>
        /// Returns the overlap of two circles, relative to the smaller distRadius, and passes out
        /// the centre distance that Module computes from the difference of the fittedCenter points.
        /// Example: radii 10 and 6 at distance 12 overlap by 4, giving 4 / 6 ≈ 0.667. Radii 10 and
        /// 2 at distance 1 give 11 / 2 = 5.5, so values above 1 occur when one circle reaches past
        /// the other's centre.
        /// </summary>
        public float OverlapCoef(RidgeCircle center0, RidgeCircle center1, out float dist)
        {
            Point difPos = center0.fittedCenter.Sub(center1.fittedCenter);

            dist = difPos.Module();

            float buf = center0.distRadius + center1.distRadius - dist;

            // Circles that are apart or only touching yield 0, and dist is still set.
            if (buf <= 0) return 0;

            return (float)buf / Math.Min (center0.distRadius, center1.distRadius);
        }

        /// <summary>
        /// Converts two linear indices into the offset between them, using ip.width as row stride.
        /// Despite the names, the "y" values hold the column (remainder) and the "x" values hold
        /// the row (quotient), so the Point gets the column difference as X and the row difference
        /// as Y.
        /// </summary>
        public Point DispDifToVector(int disp0, int disp1)
        {
            int pos0y = disp0 % ip.width;
            int pos0x = disp0 / ip.width;

            int pos1y = disp1 % ip.width;
            int pos1x = disp1 / ip.width;

            // Example with ip.width 100: disp0 205 is column 5, row 2 and disp1 312 is column 12,
            // row 3, so the result is (7, 1).
            return new Point(pos1y - pos0y, pos1x - pos0x);
        }

        /// <summary>
        /// Maps an index difference to four codes: +1 gives 0, any other positive gives 1, -1 gives
        /// 2, and everything else gives 3. A caller is expected to pass neighbours one column or
        /// one row apart.
        /// </summary>
        public int DispToDir4(int disp0, int disp1)
        {
            int dif = disp1 - disp0;

            if (dif > 0)
            {
                if (dif == 1) return 0;

                return 1;
            }

            if (dif == -1) return 2;
            
            // Zero difference and every negative value except -1 land here.
            return 3;
        }

        /// <summary>
        /// Maps the difference between neighbouring linear indices to eight codes, with ip.width as
        /// the row stride. The mapping is +1→0, +width+1→1, +width→2, +width-1→3, -1→4, -width-1→5,
        /// -width→6, -width+1→7.
        /// </summary>
        public int DispToDir8(int disp0, int disp1)
        {
            int dif = disp1 - disp0;

            if (dif > 0)
            {
                if (dif == 1) return 0;
                if (dif == ip.width) return 2;
                // Example with ip.width 100: a difference of 101 returns 1 and 99 falls through to
                // 3. Any positive value other than 1 and 100 takes one of these two codes.
                if (dif > ip.width) return 1;
                return 3;
            }

            if (dif == -1) return 4;
            if (dif == -ip.width) return 6;
            // Mirror of the positive side: -101 returns 5, and -99 falls to 7.
            if (dif < -ip.width) return 5;
            // Zero and any negative difference between -width and -1 exclusive also return 7.
            return 7;
        }
    }
}
