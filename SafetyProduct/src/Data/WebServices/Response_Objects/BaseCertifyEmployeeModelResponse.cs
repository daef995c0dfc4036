/*
 * Response wrapper holding a settable list of BaseCertifyEmployeeModel values.
 */
using System.Collections.Generic;
using SafetyProduct.Models.DomainModels.CertificationManagement;

namespace SafetyProduct.Data.WebServices.Response_Objects
{
    public class BaseCertifyEmployeeModelResponse
    {
        public List<BaseCertifyEmployeeModel> Values { get; set; }
    }
}
