/*
 * Copies a bundled asset into a folder the first time it is needed, and checks whether a drawable
 * named after a file's base name exists in the app's resources.
 */
using Android.App;
using System.IO;
using TrainMemory.Core.Services;

namespace TrainMemory.Droid.Services
{
    public class AndroidFileSystem : IFileSystem
    {
        public void CopyResource(string resourceName, string destinationFolder)
        {
            string destinationPath = Path.Combine(destinationFolder, resourceName);

            // An existing file is kept as it is, so a changed asset is never copied again over an
            // earlier copy.
            if (!File.Exists(destinationPath))
            {
                using (var br = new BinaryReader(Application.Context.Assets.Open(resourceName)))
                {
                    using (var bw = new BinaryWriter(new FileStream(destinationPath, FileMode.Create)))
                    {
                        // Copies in 2 KB chunks until Read returns 0 at the end of the asset.
                        byte[] buffer = new byte[2048];
                        int length = 0;
                        while ((length = br.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            bw.Write(buffer, 0, length);
                        }
                    }
                }
            }
        }

        public bool IsResourceExist(string file)
        {
            var context = Application.Context;
            var resources = context.Resources;
            var name = Path.GetFileNameWithoutExtension(file);
            // Drawable names are lowercase, so "Star.png" looks up "star"; GetIdentifier returns 0
            // when no such drawable exists.
            return resources!.GetIdentifier(name!.ToLower(), "drawable", context.PackageName) != 0;
        }
    }
}
