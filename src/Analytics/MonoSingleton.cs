using UnityEngine;
/// <summary>
/// This file contains the singleton class and method of accessing the object
/// </summary>
/** \addtogroup Analytics
  * \ingroup Common
  * Redefines the base mothods of unity engine game object to use in game analytics
  * @{
  */

namespace Analytics
{
    /// <summary>
    /// Static fields are separate for each T, so every component type gets its own single instance
    /// and its own destroyed flag.
    /// </summary>
    public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        /// <summary>
        /// instance of the singleton class
        /// </summary>
        private static T s_Instance;
        /// <summary>
        /// flag to verify if the instance is destroyed
        /// </summary>
        private static bool s_IsDestroyed;

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <value>The instance.</value>
        public static T Instance
        {
            get
            {
                // Once an instance of T has been destroyed, this returns null for the rest of the
                // run and never creates a new one, so callers must handle null.
                if (s_IsDestroyed)
                    return null;

                if (s_Instance == null)
                {
                    // An object already in the scene is preferred over creating a new GameObject.
                    s_Instance = FindObjectOfType(typeof(T)) as T;   // Find the first instance of this object
                    if (s_Instance == null)
                    {
                        GameObject go = new GameObject(typeof(T).Name);
                        DontDestroyOnLoad(go);                      // Make it so when we load a new scene, it is not destroyed
                        s_Instance = go.AddComponent(typeof(T)) as T;   // Create a new instance of this object
                    }
                }
                return s_Instance;
            }
        }

        /// <summary>
        /// called when the object is destroyed
        /// </summary>
        protected virtual void OnDestroy()
        {
            if (s_Instance)
                Destroy(s_Instance);

            s_Instance = null;
            s_IsDestroyed = true;
        }
    }
}

/** @}*/
