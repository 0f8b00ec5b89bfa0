using UnityEngine;

namespace LansaRen.Core.Util
{
    /// <summary>
    /// Component singleton: the scene's instance of T, else a new GameObject holding a new T. The
    /// instance is kept across scenes. Subclasses keep their constructor protected.
    /// </summary>
    public class SingletonX<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = (T)FindObjectOfType(typeof(T));
                    if (_instance == null)
                    {
                        _instance = new GameObject(typeof(T).Name).AddComponent<T>();
                    }
                    DontDestroyOnLoad(_instance.gameObject);
                }
                return _instance;
            }
        }
    }
}
