using UnityEngine;

/// <summary>
/// Generic Singleton implementation for unity
/// </summary>
public class Singleton<T> :  MonoBehaviour where T : MonoBehaviour {

    /// <summary>
    /// Cached after the first lookup, so FindObjectOfType scans the scene only while this is null.
    /// </summary>
    protected static T instance;

    /// <summary>
    /// Returns singleton instance
    /// </summary>
    public static T Instance {
        get {
            if (instance == null) {
                // try to find
                instance = (T)FindObjectOfType(typeof(T));
                if (instance == null) {
                    // Logs and returns null. The next access searches the scene again.
                    Debug.LogError("An instance of " + typeof(T) +
                        " is needed in the scene, but there is none.");
                }
            }

            return instance;
        }
    }
}
