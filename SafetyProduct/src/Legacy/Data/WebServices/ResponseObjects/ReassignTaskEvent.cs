/*
 * Prism pub-sub event whose subscribers receive an int payload.
 */
using Prism.Events;

namespace SafetyProduct.Legacy.Data.WebServices.ResponseObjects
{
    public class ReassignTaskEvent : PubSubEvent<int>
    {
    }
}
