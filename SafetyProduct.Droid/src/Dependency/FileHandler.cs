/*
 * Reads and writes files for shared code on Android: it loads a bundled raw text resource, decodes
 * Base64 strings into photo and audio files, and renames, moves, deletes and reads files by path.
 * Photos go into the app data directory taken from MainActivity's static context, and audio goes
 * into an AudioRecordings folder under the personal documents folder. The two save methods report
 * a failed decode or write by returning null, while the rename, move, delete and read methods let
 * exceptions reach the caller.
 */
using System.IO;
using System.Threading.Tasks;

using SafetyProduct.Contracts.Dependencies;
using Java.IO;
using Android.App;
using Android.Graphics;
using Android.Util;
using System;

namespace SafetyProduct.Droid.Dependency
{
    public class FileHandler : IFileHandler
    {
        public string LoadInjuryLocationsText()
        {
            var text = string.Empty;
            var context = Android.App.Application.Context;
            // Opens the InjuryBodyParts raw resource packaged with the app. Both using blocks
            // close the reader and the stream even if reading throws.
            using (var stream = context.Resources.OpenRawResource(SafetyProduct.Droid.Resource.Raw.InjuryBodyParts))
            using (var reader = new StreamReader(stream))
            {
                text = reader.ReadToEnd();
            }

            return text;
        }

        public string SavePhotoFile(string encodedString, string filename)
        {
            // Photos land directly in the data directory, and WriteAllBytes overwrites any file
            // already there with the same name.
            var imagesDir = GetImagesDirectory();
            var filepath = System.IO.Path.Combine(imagesDir, filename);
            try
            {
                // Default flags expect standard Base64. Malformed input throws and is caught
                // below, so the caller gets null instead of a path.
                var base64EncodedString = Android.Util.Base64.Decode(encodedString, Base64Flags.Default);
                System.IO.File.WriteAllBytes(filepath, base64EncodedString);
                base64EncodedString = null;
                return filepath;
            }
            catch (Exception e)
            {
                return null;
            }
        }

        /// <summary>
        /// Contains no await, so it runs synchronously and returns an already completed task.
        /// </summary>
        public async Task<string> SaveAudioFileAsync(string encodedString, string filename)
        {
            // Create file path
            string path = null;

            var myDocs = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);

            // Create folder if it does not exist
            var file = System.IO.Path.Combine(myDocs, "AudioRecordings");
            if (!Directory.Exists(file))
            {
                Directory.CreateDirectory(file);
            }

            path = System.IO.Path.Combine(file, filename);
            // Forces the .m4a extension whatever the name carried. For example, "note.wav" and
            // "note" both become "note.m4a".
            path = System.IO.Path.ChangeExtension(path, "m4a");

            // Make sure file doesn't already exist, then delete it if it does
            if (System.IO.File.Exists(path))
            {
                // The old file is removed before decoding, so if decoding then fails the previous
                // recording is gone and null is returned.
                System.IO.File.Delete(path);
            }

            try
            {
                var base64EncodedString = Android.Util.Base64.Decode(encodedString, Base64Flags.Default);
                System.IO.File.WriteAllBytes(path, base64EncodedString);
                base64EncodedString = null;
            }
            catch (Exception e)
            {
                path = null;
            }

            return path;
        }

        public string RenameFile(string replacePath, string newName)
        {
            try
            {
                if (replacePath != null)
                {
                    var originalName = string.Empty;
                    using (var file = new Java.IO.File(replacePath))
                    {
                        string filenameWithoutExtension = System.IO.Path.GetFileNameWithoutExtension(replacePath);
                        // Builds the target by swapping the bare file name for newName inside the
                        // full path. For example, "/data/img_1.jpg" with "report" gives
                        // "/data/report.jpg".
                        originalName = replacePath.Replace(filenameWithoutExtension, newName);

                        using (var newTypeFile = new Java.IO.File(originalName))
                        {
                            // RenameTo reports failure by returning false rather than throwing. In
                            // that case the original path is returned, so the caller still holds a
                            // path that exists.
                            if (!file.RenameTo(newTypeFile))
                            {
                                originalName = replacePath; // In the case we don't can rename.
                            }
                        }
                    }
                    return originalName;
                }
            }
            catch (System.Exception)
            {
                throw;
            }
            // Reached only for a null input, which is handed back unchanged.
            return replacePath;
        }

        public void MoveFile(string originPath, string destinationPath)
        {
            try
            {
                using (var originFile = new Java.IO.File(originPath))
                {
                    using (var destinationFile = new Java.IO.File(destinationPath))
                    {
                        // RenameTo's boolean result is not checked, so a failed move leaves the
                        // file at originPath without raising an exception.
                        originFile.RenameTo(destinationFile);
                    }
                }
            }
            catch (System.IO.FileNotFoundException)
            {
                throw;
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public void DeleteFile(string filepath)
        {
            try
            {
                if (filepath != null)
                {
                    using (var file = new Java.IO.File(filepath))
                    {
                        // Java's File.Delete returns false for a missing file instead of throwing.
                        // A null path is skipped entirely.
                        file.Delete();
                    }
                }
            }
            catch (System.Exception)
            {
                throw;
            }

        }

        public byte[] GetBytesOfFile(string filename)
        {
            try
            {
                // Loads the whole file into memory. A missing file throws FileNotFoundException,
                // which reaches the caller.
                return System.IO.File.ReadAllBytes(filename);

            }
            catch (System.Exception)
            {
                throw;
            }
        }

        private string GetImagesDirectory()
        {
            // Depends on MainActivity.MainActivityContext having been set before any photo is
            // saved.
            var filesDir = MainActivity.MainActivityContext.DataDir.AbsolutePath;

            return filesDir;
        }

        /// <summary>
        /// Decodes twice. The first pass has InJustDecodeBounds set, so it only fills the image
        /// size into options. The second pass uses the computed InSampleSize to load a reduced
        /// bitmap.
        /// </summary>
        private async Task<Bitmap> GetPhotoBitmap(string encodedPhoto)
        {
            var options = new BitmapFactory.Options
            {
                InJustDecodeBounds = true
            };

            // Uses URL-safe Base64, unlike the save methods, which use the default alphabet.
            var photoBytes = Android.Util.Base64.Decode(encodedPhoto, Base64Flags.UrlSafe);
            var bitmap = await BitmapFactory.DecodeByteArrayAsync(photoBytes, 0, photoBytes.Length, options);


            options.InSampleSize = SampleSize(options, 400, 400);
            options.InJustDecodeBounds = false;
            System.GC.Collect();
            return await BitmapFactory.DecodeByteArrayAsync(photoBytes, 0, photoBytes.Length, options);
        }

        /// <summary>
        /// Integer division truncates. For example, a 1000 wide by 3000 high image gives 1000/400 =
        /// 2 and 3000/400 = 7, so 7 is returned. A 300x500 image gives 0 and 1, so 1 is returned.
        /// An image of 400 or less on both sides also gives 1.
        /// </summary>
        private int SampleSize(BitmapFactory.Options options, int maxWidth, int maxHeight)
        {
            var outHeight = options.OutHeight;
            var outWidth = options.OutWidth;

            if (outHeight > maxHeight || outWidth > maxWidth)
            {
                var heightRatio = outWidth / maxWidth;
                var widthRatio = outHeight / maxHeight;

                return System.Math.Max(heightRatio, widthRatio);
            }

            return 1;
        }
    }
}
