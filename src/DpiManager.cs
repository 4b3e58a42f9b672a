/*
 * Provides a screen DPI value through a lazily created, persistent singleton component. In the
 * editor a serialized override takes priority, and otherwise Screen.dpi is used, with a platform
 * fallback when Unity reports zero.
 */
using UnityEngine;


[ExecuteInEditMode]
public class DpiManager : MonoBehaviour
{
    public const float BaseDPI = 326f;

    static DpiManager instance;

    [HideInInspector]
    [SerializeField]
    int editorDPIOverride;


    public DpiManager()
    {
    }


    /// <summary>
    /// Creates a host GameObject when no instance exists yet.
    /// </summary>
    public static DpiManager Instance
    {
        get { return instance ?? CreateInstance(); }
    }


    public static float DPI
    {
        get
        {
            var dpi = 0f;

            if (Application.isEditor)
                dpi = Instance.EditorDPIOverride;

            // An override of zero means no override; when Screen.dpi is also zero, Android and
            // iPhone fall back to BaseDPI and every other platform falls back to 96.
            if (dpi == 0f)
            {
                dpi = Screen.dpi;

                if (dpi == 0)
                {
                    var platform = Application.platform;
                    dpi = (platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer)
                              ? BaseDPI
                              : 96f;
                }
            }

            return dpi;
        }
    }


    public int EditorDPIOverride
    {
        get { return editorDPIOverride; }
        set
        {
            if (value == editorDPIOverride)
                return;
            editorDPIOverride = value;
        }
    }


    /// <summary>
    /// Adding the component runs Awake straight away, which assigns instance before it is returned.
    /// </summary>
    static DpiManager CreateInstance()
    {
        new GameObject("DpiManager", typeof(DpiManager));
        return instance;
    }


    /// <summary>
    /// A second copy destroys its own GameObject, so only the first instance stays and persists
    /// across scene loads.
    /// </summary>
    void Awake()
    {
        if (instance != null)
        {
            Object.Destroy(gameObject);
            return;
        }

        instance = this;
        DontDestroyOnLoad(gameObject);
    }


    void OnDestroy()
    {
        if (ReferenceEquals(instance, this))
            instance = null;
    }
}
