/*
 * Line segment between two fixed points, with an even-odd test of how many polygon edges it
 * crosses.
 */
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace SafetyProduct.Utilities
{
    public class LineSegment
    {
        private readonly Point _start;
        private readonly Point _end;

        public LineSegment(Point start, Point end)
        {
            _start = start;
            _end = end;
        }

        // Counts the polygon edges this segment crosses: odd means the end lies inside when the start lies outside.
        public bool SegmentEndInArea(IEnumerable<Point> area)
        {
            var points = area?.ToList();
            // Fewer than three points do not form an area, so the result is false.
            if (points == null || points.Count < 3)
                return false;

            var crossings = 0;
            for (int i = 0, j = points.Count - 1; i < points.Count; j = i++)
            {
                // An edge counts only when its two ends lie on opposite sides of the segment's
                // line and the segment's two ends lie strictly on opposite sides of the edge's
                // line, so touching does not count. For example, the square
                // (0,0),(10,0),(10,10),(0,10) and the segment from (-5,5) to (5,5) cross only the
                // left edge, which gives true.
                if ((Side(_start, _end, points[i]) > 0) != (Side(_start, _end, points[j]) > 0)
                    && Side(points[j], points[i], _start) * Side(points[j], points[i], _end) < 0)
                    crossings++;
            }
            return crossings % 2 == 1;
        }

        private static double Side(Point a, Point b, Point c) => (b.X - a.X) * (c.Y - a.Y) - (b.Y - a.Y) * (c.X - a.X);
    }
}
