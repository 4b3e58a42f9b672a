using UnityEngine;

/// <summary>
/// Places the mission's objects (MissionInfo.MissionObjects) on the road, from prefabs by name.
/// </summary>
public class MissionObjectsManager : MonoBehaviour
{
    [SerializeField] private PrefabsHolder objectPrefabs;

    /// <summary>
    /// With onlyVisible the objects are shown without their behaviour (a preview).
    /// </summary>
    public void SpawnObjects(MissionInfo mission, Transform parent, bool onlyVisible)
    {
        foreach (MissionInfo.MissionObject missionObject in mission.MissionObjects)
        {
            GameObject go = Instantiate(objectPrefabs.GetPrefab(missionObject.Name), parent, false);
            go.name = missionObject.Name;
            go.transform.position = new Vector3(missionObject.X, 0, missionObject.Z);
            Debug.Log("MissionObjectsManager: placed " + go.name + " at x " + missionObject.X + ", z " + missionObject.Z);
            if (onlyVisible)
            {
                foreach (MonoBehaviour behaviour in go.GetComponents<MonoBehaviour>())
                    behaviour.enabled = false;
            }
        }
    }
}
