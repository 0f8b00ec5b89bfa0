using UnityEngine;

namespace SellaVan.Core.Util
{
    /// <summary>
    /// The same component singleton as LansaRen.Core.Util.SingletonX.
    /// </summary>
    public class SingletonX<T> : LansaRen.Core.Util.SingletonX<T> where T : MonoBehaviour
    {
    }
}
