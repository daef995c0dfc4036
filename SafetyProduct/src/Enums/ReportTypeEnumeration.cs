/*
 * Report kinds numbered 1 to 5; MakeUsBetter and StopObservation are aliases of Observation, value
 * 3.
 */
namespace SafetyProduct.Enums
{
    public enum ReportTypeEnumeration
    {
        CloseCall = 1,
        Incident = 2,
        Observation = 3,
        None = 4,
        SDS = 5,
        MakeUsBetter = Observation,
        StopObservation = Observation
    }
}
