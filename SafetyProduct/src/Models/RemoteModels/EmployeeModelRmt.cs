/*
 * Holds one employee record from the remote service, with company, facility and supervisor links,
 * name parts and contact fields. It implements IBusinessUnit, whose BusinessUnitId is an int here
 * while the other ids are long.
 */
using SafetyProduct.Legacy.Data.WebServices.ResponseObjects;

namespace SafetyProduct.Models.RemoteModels
{
    public class EmployeeModelRmt: IBusinessUnit
    {
        public long Id { get; set; }

        public long CompanyId { get; set; }

        public string CustomUserId { get; set; }

        public long FacilityId { get; set; }

        public long SupervisorId { get; set; }

        public string FirstName { get; set; }

        public string MiddleName { get; set; }

        public string LastName { get; set; }

        public string Email { get; set; }

        public string PhoneNumber { get; set; }

        public bool IsActive { get; set; }

        public int BusinessUnitId { get; set; }
    }
}
