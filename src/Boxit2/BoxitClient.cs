namespace Boxit2
{
    using UnityEngine;

    /// <summary>
    /// The Dropbox client of the scene; it runs the BoxitRequest coroutines.
    /// </summary>
    public class BoxitClient : MonoBehaviour
    {
    }
}
