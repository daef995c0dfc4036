/*
 * Holds a picker's settings: its items, whether search and a filter are shown, and how each item
 * becomes a label, by default its ToString.
 */
using System;
using System.Collections.Generic;

namespace SafetyProduct.ViewModels.PopupViewModels
{
    public class PickerConfigurationModel<TItem>
    {
        public bool EnableSearch { get; set; }
        public List<TItem> Items { get; set; }
        public bool IsVisibleFilter { get; set; }
        public Func<TItem, string> DisplayNameSelector { get; set; } = p => p.ToString();
    }
}
