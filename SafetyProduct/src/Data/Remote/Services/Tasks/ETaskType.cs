/*
 * Task kinds numbered 1 to 8, so an unset value of 0 matches no member.
 */
namespace SafetyProduct.Data.Remote.Services.Tasks
{
    public enum ETaskType
    {
        OneOffTask = 1,
        CAPATask = 2,
        Investigation = 3,
        Witness = 4,
        FailsFromForms = 5,
        FormScore = 6,
        Certificate = 7,
        Generic = 8
    }
}
