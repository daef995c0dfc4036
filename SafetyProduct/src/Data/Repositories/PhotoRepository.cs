/*
 * Stores PhotoDataDb records in the main local database through the inherited base repository
 * helpers. Each method forwards to GetAll, InsertAsync or DeleteItem. The path overload first
 * builds a new record from the path.
 */
using System.Threading.Tasks;
using SQLite;
using SQLiteNetExtensions.Extensions;
using SQLiteNetExtensionsAsync.Extensions;

using SafetyProduct.Contracts.Repositories;
using SafetyProduct.Data.Repositories.ConnectionLocators;
using SafetyProduct.Models.DbModels;

namespace SafetyProduct.Data.Repositories
{
    public class PhotoRepository : BaseRepository<MainRepositoryConnectionLocator>, IPhotoRepository
    {
        public PhotoRepository(MainRepositoryConnectionLocator locator) : base(locator) { }

        /// <summary>
        /// returns all photos
        /// </summary>
        public Task<IDbResponseData<System.Collections.Generic.List<PhotoDataDb>>> GetAllPhotos()
        {
            return GetAll<PhotoDataDb>();
        }

        /// <summary>
        /// Adds a photo
        /// </summary>
        public Task<IDbResponse> AddPhoto(PhotoDataDb item)
        {
            return InsertAsync(item);
        }

        /// <summary>
        /// Adds a photo
        /// </summary>
        public Task<IDbResponse> AddPhoto(string path)
        {
            // Only LocalPath is filled in; the other fields keep their defaults.
            var photo = new PhotoDataDb { LocalPath = path };
            return AddPhoto(photo);
        }

        /// <summary>
        /// Removes a photo
        /// </summary>
        public Task<IDbResponse> RemovePhoto(PhotoDataDb item)
        {
            // The item is passed unchanged to the inherited DeleteItem.
            return DeleteItem(item);
        }
    }
}
