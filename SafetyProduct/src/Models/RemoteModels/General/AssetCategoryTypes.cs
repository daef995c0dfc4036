/*
 * Asset categories starting at 1; the members after General follow as 2, 3, 4 and 5.
 */
namespace SafetyProduct.Models.RemoteModels.General
{
    public enum AssetCategoryTypes
    {
        General = 1,
        MotorVehicle,
        Trailer,
        SubstationAndFeeder,
        Structural
    }
}
