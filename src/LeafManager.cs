using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Falling leaves over the battlefield, and a gust of them when the final wave comes. The scene
/// keeps it inactive except on the sets that have leaves.
/// </summary>
public class LeafManager : MonoBehaviour
{
    [SerializeField] private GameObject leafPrefab;
    [SerializeField] private float spawnInterval = 2f;
    [SerializeField] private int finalWaveLeaves = 10;
    [SerializeField] private float width = 766f;
    [SerializeField] private float height = 300f;
    [SerializeField] private Vector3 fallVelocity = new Vector3(-40f, -60f, 0f);

    private readonly List<Transform> leaves = new List<Transform>();

    private void OnEnable()
    {
        StartCoroutine(CoSpawn());
    }

    public void SpawnForFinalWave()
    {
        if (!isActiveAndEnabled)
            return;

        for (int i = 0; i < finalWaveLeaves; i++)
            SpawnLeaf();
    }

    private IEnumerator CoSpawn()
    {
        while (true)
        {
            SpawnLeaf();
            yield return new WaitForSeconds(spawnInterval);
        }
    }

    private void SpawnLeaf()
    {
        GameObject leaf = Instantiate(leafPrefab, transform, false);
        leaf.transform.localPosition = new Vector3(Random.Range(0f, width), height, 0f);
        leaves.Add(leaf.transform);
    }

    private void Update()
    {
        // A leaf is removed once it reaches the ground.
        for (int i = leaves.Count - 1; i >= 0; i--)
        {
            Transform leaf = leaves[i];
            leaf.localPosition += fallVelocity * Time.deltaTime;
            if (leaf.localPosition.y <= 0f)
            {
                leaves.RemoveAt(i);
                Destroy(leaf.gameObject);
            }
        }
    }
}
