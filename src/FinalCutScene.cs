using System.Collections;
using UnityEngine;

/// <summary>
/// The cut scene after the campaign's final mission is won.
/// </summary>
public class FinalCutScene : MonoBehaviour
{
    public const float SceneSeconds = 5;

    public IEnumerator CoStartScene()
    {
        Debug.Log("FinalCutScene: start");
        yield return new WaitForSeconds(SceneSeconds);
        Debug.Log("FinalCutScene: end");
    }
}
