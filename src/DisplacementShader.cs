using UnityEngine;

/// <summary>
/// The screen displacement effect (psy blasts); set up on first use.
/// </summary>
public class DisplacementShader : MonoBehaviour
{
    public bool Inited { get; private set; }

    public void Init()
    {
        Inited = true;
    }
}
