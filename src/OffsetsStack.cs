using UnityEngine;

/// <summary>
/// Orders short-lived effects by time: each pushed item takes the next of Capacity z slots between
/// start and end, nearer the camera than the one before, so it lies over it; after the last slot the
/// oldest slot is used again.
/// </summary>
public class OffsetsStack : MonoBehaviour
{
    private int capacity;
    private Vector3 start;
    private Vector3 end;
    private int next;

    public void Init(int capacity, Vector3 start, Vector3 end)
    {
        this.capacity = capacity;
        this.start = start;
        this.end = end;
        next = 0;
    }

    /// <summary>
    /// Puts the item under the stack, keeping its world x and y.
    /// </summary>
    public void Push(Transform item)
    {
        item.SetParent(transform, true);
        Vector3 slot = Vector3.Lerp(end, start, next / (float)capacity);
        Vector3 position = item.localPosition;
        item.localPosition = new Vector3(position.x, position.y, slot.z);
        next = (next + 1) % capacity;
    }
}
