/*
 * Builds a streaming file store from a definition string by passing it, with the label
 * "FileStoreFactory", to ConfigurableImplementations.
 */
using TorsaNor.ScormContentPlayer.Logic.Configuration;

namespace TorsaNor.ScormContentPlayer.Logic.DataAccess.FileStorage
{
    public class FileStoreFactory
    {
        public static IStreamingFileStore GetInstance(string definition)
        {
            return ConfigurableImplementations.CreateFileStore(definition, "FileStoreFactory");
        }
    }
}
