/*
 * Two-member enum; None is 0, the default of an unset value.
 */
namespace SafetyProduct.Legacy.Data.Audit
{
    public enum SpecialQuestionType
    {
        None,
        MotorVehicleCycledQuestion
    }
}
