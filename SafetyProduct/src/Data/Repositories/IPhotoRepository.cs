/*
 * Contract for stored photos: reading all of them, adding one by record or by path, and removing
 * one, each returning a database response.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using SafetyProduct.Contracts.Repositories;
using SafetyProduct.Models.DbModels;

namespace SafetyProduct.Data.Repositories
{
    public interface IPhotoRepository
    {
        Task<IDbResponseData<List<PhotoDataDb>>> GetAllPhotos();
        Task<IDbResponse> AddPhoto(PhotoDataDb item);
        Task<IDbResponse> AddPhoto(string path);
        Task<IDbResponse> RemovePhoto(PhotoDataDb item);
    }
}
