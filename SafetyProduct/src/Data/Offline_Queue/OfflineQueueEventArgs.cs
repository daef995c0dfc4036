/*
 * Event data carrying the offline queue's current item count.
 */
using System;

namespace SafetyProduct.Data.Offline_Queue
{
    public class OfflineQueueEventArgs : EventArgs
    {
        public int CurrentQueueCount { get; set; }
    }
}
