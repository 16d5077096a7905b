/*
 * Chooses a configuration storage by the argument's runtime type: Globals, a string file path, or
 * else null, including for null.
 */
using EnvDTE;

namespace Dalvelix 
{
    public class StorageFactory
    {
        public static IConfigurationStorage create(object storageObject)
        {
            if (storageObject is Globals)
            {
                return new GlobalsStorage(storageObject as Globals);
            }

            if (storageObject is string)
            {
                return new FileStorage(storageObject as string);
            }

            return null;
        }
    }
}
