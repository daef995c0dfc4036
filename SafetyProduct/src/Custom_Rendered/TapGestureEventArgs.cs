/*
 * Event arguments holding a tap position that is fixed at construction and read-only afterwards.
 */
using System;
using Xamarin.Forms;

namespace SafetyProduct.Custom_Rendered
{
    public class TapGestureEventArgs : EventArgs
    {
        public TapGestureEventArgs(Point tapLocation)
        {
            TapLocation = tapLocation;
        }

        public Point TapLocation { get; }
    }
}
