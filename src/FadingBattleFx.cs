using UnityEngine;

/// <summary>
/// Off until enabled; then fades every sprite under it out over its duration and destroys the object.
/// </summary>
public class FadingBattleFx : MonoBehaviour
{
    [SerializeField] private float duration = 1f;

    private float elapsed;

    private void Update()
    {
        elapsed += Time.deltaTime;
        float alpha = Mathf.Clamp01(1 - elapsed / duration);
        foreach (SpriteRenderer sprite in GetComponentsInChildren<SpriteRenderer>())
        {
            sprite.SetAlpha(alpha);
        }

        if (elapsed >= duration)
        {
            Destroy(gameObject);
        }
    }
}
