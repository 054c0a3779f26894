/*
 * Holds one public field, the path of the folder to create.
 */
namespace Boxit2.Requests
{
    using System.Runtime.CompilerServices;

    public class CreateFolderArg
    {
        public string path;
    }
}
