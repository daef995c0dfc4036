/*
 * Three kinds of filter: by credential, by facility, or by employee.
 */
namespace SafetyProduct.Enums
{
    public enum CredentialsFilterType
    {
        Credentials,
        Facility,
        Employee
    }
}
