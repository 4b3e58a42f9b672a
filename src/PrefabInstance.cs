using UnityEngine;

/// <summary>
/// A place in a menu that holds an instance of a shared prefab, made the first time it is asked for.
/// </summary>
public class PrefabInstance : MonoBehaviour
{
    [SerializeField] private GameObject prefab;

    private GameObject instance;

    public T GetInstance<T>() where T : Component
    {
        if (instance == null)
            instance = Instantiate(prefab, transform, false);
        return instance.GetComponent<T>();
    }
}
