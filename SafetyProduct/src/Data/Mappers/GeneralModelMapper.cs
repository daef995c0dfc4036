using SafetyProduct.Models.DbModels.General;
using SafetyProduct.Models.DomainModels.General;
using SafetyProduct.Models.RemoteModels.General;

namespace SafetyProduct.Data.Mappers
{
    public static class GeneralModelMapper
    {
        /// <summary>
        /// Entry point for facilities received from the server; the result can then be saved with
        /// ToDatabase.
        /// </summary>
        public static FacilityModel ToDomain(this FacilityModelRmt model)
        {
            return new FacilityModel
            {
                CompanyId = model.CompanyId,
                Id = model.Id,
                Name = model.Name,
                Address1 = model.Address1,
                Address2 = model.Address2,
                City = model.City,
                State = model.State,
                Zip = model.Zip,
                EstablishmentId = model.EstablishmentId,
                IsActive = model.IsActive,
                BusinessUnitId = model.BusinessUnitId
            };
        }

        /// <summary>
        /// Builds the stored row from a domain facility; a null model throws when its first
        /// property is read.
        /// </summary>
        public static FacilityModelDb ToDatabase(this FacilityModel model)
        {
            return new FacilityModelDb
            {
                CompanyId = model.CompanyId,
                Id = model.Id,
                Name = model.Name,
                Address1 = model.Address1,
                Address2 = model.Address2,
                City = model.City,
                State = model.State,
                Zip = model.Zip,
                EstablishmentId = model.EstablishmentId,
                IsActive = model.IsActive,
                BusinessUnitId = model.BusinessUnitId
            };
        }

        /// <summary>
        /// Reads a stored facility back into the domain shape, mirroring ToDatabase field for
        /// field.
        /// </summary>
        public static FacilityModel ToDomain(this FacilityModelDb model)
        {
            return new FacilityModel
            {
                CompanyId = model.CompanyId,
                Id = model.Id,
                Name = model.Name,
                Address1 = model.Address1,
                Address2 = model.Address2,
                City = model.City,
                State = model.State,
                Zip = model.Zip,
                EstablishmentId = model.EstablishmentId,
                IsActive = model.IsActive,
                BusinessUnitId = model.BusinessUnitId
            };
        }
    }
}
