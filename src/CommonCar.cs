using System;
using UnityEngine;

/// <summary>
/// A vehicle on the road: it slows to its stop point, waits, drives on to the right or rolls back
/// to the left, with the matching engine sound.
/// </summary>
public class CommonCar : MonoBehaviour
{
    public enum State
    {
        Stopped,
        Slows,
        Moving,
        MoveBack
    }

    private const float MovingAcceleration = 150f;
    private const float MoveBackSpeed = 40f;

    public event Action CarSlowsFinished = () => { };

    [SerializeField] private AudioSource carAudioSource;
    [SerializeField] private float stopX;
    [SerializeField] private float arriveDistance = 600f;
    [SerializeField] private float arriveTime = 2f;

    private State carState = State.Stopped;
    private float speed;

    public AudioSource CarAudioSource { get { return carAudioSource; } }

    public State CarState
    {
        get { return carState; }
        set
        {
            carState = value;
            if (value != State.Slows)
                speed = 0f;
            SoundManager.Instance.TryPlayOn<SoundsBattle>(m => m.PlayBusSound(carAudioSource, value));
        }
    }

    /// <summary>
    /// Comes in from the left and stops at stopX with a constant deceleration.
    /// </summary>
    protected void Arrive()
    {
        MoveToX(stopX - arriveDistance);
        speed = 2f * arriveDistance / arriveTime;
        CarState = State.Slows;
    }

    private void FixedUpdate()
    {
        float dt = Time.fixedDeltaTime;
        switch (carState)
        {
            case State.Slows:
                speed -= 2f * arriveDistance / (arriveTime * arriveTime) * dt;
                float x = transform.position.x + Mathf.Max(speed, 0f) * dt;
                if (speed <= 0f || x >= stopX)
                {
                    MoveToX(stopX);
                    CarState = State.Stopped;
                    CarSlowsFinished();
                }
                else
                {
                    MoveToX(x);
                }
                break;
            case State.Moving:
                speed += MovingAcceleration * dt;
                MoveToX(transform.position.x + speed * dt);
                break;
            case State.MoveBack:
                MoveToX(transform.position.x - MoveBackSpeed * dt);
                break;
        }
    }

    private void MoveToX(float x)
    {
        transform.position = new Vector3(x, transform.position.y, transform.position.z);
    }
}
