using UnityEngine;

/// <summary>
/// A spinning fragment of the broken barricade: it is thrown up and falls back to the road, where
/// it stays.
/// </summary>
public class BarricadeBreakParticle : MonoBehaviour
{
    private const float Gravity = 600f;

    private Vector3 velocity;
    private float spin;
    private float groundY;
    private bool landed;

    public void Init(Vector3 position, Transform container)
    {
        transform.SetParent(container, true);
        transform.position = position;
        velocity = new Vector3(Random.Range(-120f, 120f), Random.Range(150f, 250f), 0f);
        spin = Random.Range(-720f, 720f);
        groundY = ApplySpriteOffsetY.Get(position.z);
    }

    private void FixedUpdate()
    {
        if (landed)
            return;

        float dt = Time.fixedDeltaTime;
        velocity.y -= Gravity * dt;
        Vector3 position = transform.position + velocity * dt;
        if (position.y <= groundY && velocity.y < 0f)
        {
            position.y = groundY;
            landed = true;
        }
        transform.position = position;
        transform.localRotation *= Quaternion.Euler(0f, 0f, spin * dt);
    }
}
