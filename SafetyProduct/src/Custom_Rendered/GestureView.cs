/*
 * Stack layout that raises TapDetected, carrying the tap point in TapGestureEventArgs, whenever
 * SendTapDetected is called.
 */
using System;
using Xamarin.Forms;

namespace SafetyProduct.Custom_Rendered
{
    public class GestureView : StackLayout
    {
        public event EventHandler TapDetected;

        public void SendTapDetected(Point location) => TapDetected?.Invoke(this, new TapGestureEventArgs(location));
    }
}
