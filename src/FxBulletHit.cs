using UnityEngine;

/// <summary>
/// The spark where a bullet lands; it plays once and goes.
/// </summary>
public class FxBulletHit : MonoBehaviour
{
    [SerializeField]
    private float lifeTime = 0.3f;

    private void Start()
    {
        Destroy(gameObject, lifeTime);
    }
}
