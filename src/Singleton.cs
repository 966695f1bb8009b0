using UnityEngine;

public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    public static T Instance { get; private set; }

    // Each new instance takes the place of the last, so a reloaded scene gets its own.
    protected void Awake()
    {
        Instance = this as T;
    }
}
