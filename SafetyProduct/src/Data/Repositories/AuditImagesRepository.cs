using System;
using System.Linq;
using System.Collections.Generic;
using Xamarin.Forms;
using SafetyProduct.Legacy.Data.Audit;

namespace SafetyProduct.Data.Repositories
{
    /// <summary>
    /// Process-wide access to cached PhotoData rows and their image files.
    /// </summary>
    public class AuditImagesRepository
    {
        private static AuditImagesRepository _sharedInstance;
        public static AuditImagesRepository SharedInstance
        {
            get
            {
                return _sharedInstance ?? (_sharedInstance = new AuditImagesRepository());
            }
            set
            {
                _sharedInstance = value;
            }
        }

        private AuditImagesRepository()
        {
        }
        /// <summary>
        /// Stores photo data into cache, so that it's available offline
        /// </summary>
        /// <param name="photoData">Photo data</param>
        public void StorePhotoData(params PhotoData[] photoData)
        {
            DataAccess.Instance.SaveItems(photoData);

        }
        /// <summary>
        /// Gets photo data by id in the local database
        /// </summary>
        /// <param name="id">Int64</param>
        /// <returns></returns>
        public PhotoData GetPhoto(long id)
        {
            return DataAccess.Instance.GetItem<PhotoData>(id);
        }
        /// <summary>
        /// Gets photo data by a list of ids in the local database
        /// </summary>
        /// <param name="ids">List of Int64> ids</param>
        /// <returns></returns>
        public List<PhotoData> GetPhotoList(params long[] ids)
        {
            // An empty ids array matches nothing, so the result is an empty list.
            return DataAccess.Instance.GetItems<PhotoData>(p => ids.Contains(p.ID));
        }
        /// <summary>
        /// Removes all images from db and flush images folder locally
        /// </summary>
        public void Flush()
        {
            //delete files
            var photoDatas = DataAccess.Instance.GetItems<PhotoData>();
            // Files are deleted while the rows still exist, because the rows are the only source
            // of each ImageURI.
            foreach (var photo in photoDatas)
            {
                try
                {
                    // Any failure, including no IFileHandler being registered, skips that file and
                    // leaves it on disk. The table is still deleted afterwards.
                    DependencyService.Get<Contracts.Dependencies.IFileHandler>().DeleteFile(photo.ImageURI);
                }
                catch (Exception)
                {
                    continue;
                }
            }

            //delete from db
            DataAccess.Instance.DeleteTable<PhotoData>();
        }
    }
}
