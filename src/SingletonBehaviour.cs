using UnityEngine;

namespace Utils
{
    /// <summary>
    /// A behaviour of which the scene holds one; Instance finds it, again after its scene is replaced.
    /// </summary>
    public class SingletonBehaviour<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                // A destroyed instance equals null, so a new scene's one is found.
                if (_instance == null)
                {
                    _instance = FindObjectOfType<T>();
                }
                return _instance;
            }
        }
    }
}
