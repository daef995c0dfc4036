/*
 * Kinds of report image, numbered from 1 and consecutive after that, so PhotoOfInsuranceBack is 16
 * and inserting a member shifts every later value.
 */
namespace SafetyProduct.Enums
{
    public enum ImageDataType
    {
        CAPAImage = 1,
        DidEmployeeReciveACitation,
        DidThirdPartyReciveACitation,
        TrailerImages,
        Damaged,
        Bol,
        AssetId,
        PhotoOfFrontVehicle,
        PhotoOfBackVehicle,
        PhotoOfLeftVehicle,
        PhotoOfRightVehicle,
        PhotoOfVin,
        PhotoOfInsurance,
        PhotoOfDriversLicence,
        PhotoOfDriversLicenceBack,
        PhotoOfInsuranceBack
    }
}
