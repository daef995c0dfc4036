/*
 * Event arguments that pass one settable integer, SelectedItem, to handlers.
 */
using System;

namespace SafetyProduct.CustomControls
{
    public class RadioSelectedArgs : EventArgs
    {
        public int SelectedItem { get; set; }
    }
}
