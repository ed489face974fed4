/*
 * Turns a stylus trace into a StylusCommand. StartNewTrace begins a trace, AddPointToTrace extends
 * it while skipping small jitter, and RecognizeGesture checks how far the points stray from the
 * chord between the first and last point: too far means a curved line, otherwise the chord's
 * direction picks a stroke, mirror or rotation, with the stored figure point deciding the rotation
 * sense. Distances are measured against the cell width read at construction.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Pentamino
{
    class Stylus
    {
        private int m_ignoreSpotSize;
        private List<Point> m_trace;
        private Point m_previous;
        private Point m_figurePoint;
        private int m_maxDeviation;

        private Point m_startPoint;
        private Point m_endPoint;

        public Stylus(int width, int height)
        {
            // A stroke counts as straight while no point strays a full cell width from its chord,
            // and an axis component shorter than that counts as zero; points closer than half a
            // cell to the last kept one are dropped.
            m_maxDeviation = Program.Manager.GetCellWidth();
            m_ignoreSpotSize = m_maxDeviation / 2;
            m_trace = new List<Point>(width / 2);
        } // Stylus

        public void SetFigurePoint(Point figurePoint)
        {
            m_figurePoint = figurePoint;
        }

        public void StartNewTrace(Point pt)
        {
            m_trace.Clear();
            m_trace.Add(pt);
            m_previous = pt;
        } // StartNewTrace

        public void KeepStartPoint(Point pt)
        {
            m_startPoint = pt;
        }

        public void KeepEndPoint(Point pt)
        {
            m_endPoint = pt;
        }

        public void AddPointToTrace(Point pt)
        {
            // Squared distances avoid a square root. Example: cell width 20 gives a 10-pixel spot,
            // so a move of (6, 8) is kept (100 ≥ 100) and (6, 7) is dropped (85).
            if (SqrDistance(pt, m_previous) >= m_ignoreSpotSize*m_ignoreSpotSize)
            {
                m_trace.Add(pt);
                m_previous = pt;
            }
        } // AddPointToTrace

        public StylusCommand RecognizeGesture()
        {
            // A single point has no direction, so it is not a gesture.
            if (m_trace.Count < 2)
                return StylusCommand.Unknown;

            // Count deviation from the stright line and remember max deviation
            Point ptBeg = m_trace[0];
            Point ptEnd = m_trace[m_trace.Count - 1];
            double dx = ptBeg.X - ptEnd.X;
            double dy = ptBeg.Y - ptEnd.Y;

            // Normal form of the line through the first and last points: |cos*x + sin*y + c| is
            // each point's distance from it. When the end equals the start, chordLength is zero
            // and each point's distance from the start is taken instead.
            double chordLength = Math.Sqrt(dx * dx + dy * dy);
            double cos = (ptBeg.Y - ptEnd.Y) / chordLength;
            double sin = (ptEnd.X - ptBeg.X) / chordLength;
            double c = (ptBeg.X * ptEnd.Y - ptBeg.Y * ptEnd.X) / chordLength;

            double maxDistance = 0.0;
            double distance;
            foreach (Point pt in m_trace)
            {
                distance = chordLength == 0 ? Math.Sqrt(SqrDistance(pt, ptBeg)) : Math.Abs(cos*pt.X + sin*pt.Y + c);
                if (distance > maxDistance)
                    maxDistance = distance;
            }


            if (maxDistance < m_maxDeviation)
            {
                // Check the line direction: horiz, vert or diag
                LineDirection d = RecognizeLine(ptBeg, ptEnd);

                // Check the point positon relative to straight line
                PointPosition pos = GetPointPosition(m_figurePoint, ptBeg, ptEnd);

                // A line too short on both axes leaves Unknown.
                StylusCommand res = StylusCommand.Unknown;
                switch(d)
                {
                    case LineDirection.HorizLeft:
                    case LineDirection.HorizRight:
                        // Horizontal strokes step through solutions only while the solution view
                        // is active; elsewhere they mirror.
                        if (Program.Manager.GetActiveView() is SolPadView)
                        {
                            if (d == LineDirection.HorizLeft)
                                res = StylusCommand.LeftStroke;
                            else
                                res = StylusCommand.RightStroke;
                        }
                        else
                            res = StylusCommand.MirrorOnHoriz;
                        break;
                    case LineDirection.VertUp:
                    case LineDirection.VertDown:
                        res = StylusCommand.MirrorOnVert;
                        break;
                    case LineDirection.SlopeRightUp:
                    case LineDirection.SlopeRightDown:
                    case LineDirection.SlopeLeftUp:
                    case LineDirection.SlopeLeftDown:
                        // On a diagonal the figure's side of the stroke decides the quarter turn:
                        // clockwise on the right side, counterclockwise on the left.
                        res = pos == PointPosition.RightSide ? StylusCommand.RotateClockWise : StylusCommand.RotateCounterClockWise;
                        break;
                }
                return res;
            } // maxDeviation
            else
            {
                return StylusCommand.CurvedLine;
            }
        } // RecognizeGesture
        
        private double SqrDistance(Point pt1, Point pt2)
        {
            double dx = pt1.X - pt2.X;
            double dy = pt1.Y - pt2.Y;
            return dx*dx + dy*dy;
        }

        /// <summary>
        /// Components under one cell width are zeroed, so a stroke must pass a cell width on some
        /// axis, and a diagonal needs both. Example with width 20: (50, −12) becomes (50, 0),
        /// HorizRight; (50, −30) stays as it is, SlopeRightUp. Negative y is up, as on screen.
        /// </summary>
        private LineDirection RecognizeLine(Point ptBeg, Point ptEnd)
        {
            int dx = ptEnd.X - ptBeg.X;
            int dy = ptEnd.Y - ptBeg.Y;

            // Adjust small deviation
            if (Math.Abs(dx) < m_maxDeviation)
                dx = 0;
            if (Math.Abs(dy) < m_maxDeviation)
                dy = 0;

            if (dx == 0 && dy == 0)
                return LineDirection.Unknown;
            if (dx == 0)
            {
                if (dy < 0)
                    return LineDirection.VertUp;
                else
                    return LineDirection.VertDown;
            }
            if (dy == 0)
            {
                if (dx < 0)
                    return LineDirection.HorizLeft;
                else
                    return LineDirection.HorizRight;
            }
            if (dx < 0 && dy < 0)
                return LineDirection.SlopeLeftUp;
            if (dx < 0 && dy > 0)
                return LineDirection.SlopeLeftDown;
            if (dx > 0 && dy < 0)
                return LineDirection.SlopeRightUp;
            if (dx > 0 && dy > 0)
                return LineDirection.SlopeRightDown;

            return LineDirection.Unknown;
        } // RecognizeLine

        /// <summary>
        /// The cross product's sign tells the side: with y pointing down, positive means the point
        /// lies to the right when facing along the stroke. Example: stroke (0,0)→(10,0) and point
        /// (5,5) give 10·5 − 0·5 = 50 &gt; 0, RightSide; a point on the line gives 0 and counts as
        /// LeftSide.
        /// </summary>
        private PointPosition GetPointPosition(Point point, Point lineBeg, Point lineEnd)
        {
            // vector product lineBeg->lineEnd x lineBeg->point
            int lineX = lineEnd.X - lineBeg.X;
            int lineY = lineEnd.Y - lineBeg.Y;

            int pointX = point.X - lineBeg.X;
            int pointY = point.Y - lineBeg.Y;

            if (lineX * pointY > lineY * pointX)
                return PointPosition.RightSide;
            else
                return PointPosition.LeftSide;
        } // GetPointPosition
    } // Stylus
} // Pentamino
