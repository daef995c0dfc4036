/*
 * Two states of completion: still open, or resolved.
 */
namespace SafetyProduct.Enums
{
    public enum CompletionStatus
    {
        Open,
        Resolved
    }
}
