/*
 * Contract to copy a named resource into a folder and test whether a resource exists.
 */
namespace TrainMemory.Core.Services
{
    public interface IFileSystem
    {
        void CopyResource(string resourceName, string destinationFolder);

        bool IsResourceExist(string file);
    }
}
