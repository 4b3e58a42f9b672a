using System.Collections;
using UnityEngine;

/// <summary>
/// A one-shot effect: it plays when it becomes active and is destroyed after its life time.
/// </summary>
public class FxDustExplosion : MonoBehaviour
{
    [SerializeField] private float lifeTime = 1f;

    private void OnEnable()
    {
        StartCoroutine(CoLive());
    }

    private IEnumerator CoLive()
    {
        yield return new WaitForSeconds(lifeTime);
        Destroy(gameObject);
    }
}
