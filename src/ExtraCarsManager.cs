/*
 * Places the current mission's extra car, if it has one, when the scene starts, and records
 * whether an extra-car reward is needed. The prefab key comes from the car's name, and the van is
 * told whether the mission data lists that car as opened.
 */
using System.Text.RegularExpressions;

using UnityEngine;


public class ExtraCarsManager : MonoBehaviour
{
    public const string RegexPattern = "[^0-9]+";
    
    static ExtraCarsManager instance;
    
    [SerializeField]
    PrefabsHolder extraCarsPrefab;

    /// <summary>
    /// Becomes true only through SetNeedExtraReward and is never reset here.
    /// </summary>
    bool needExtraCarReward;

    public ExtraCarsManager()
    {
    }

    public static ExtraCarsManager Instance
    {
        get { return instance; }
    }
    
    public bool NeedExtraCarReward
    {
        get { return needExtraCarReward; }
    }

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        MissionInfo missionInfo = GameController.Settings.Mission;
        MissionInfo.ExtraCar carInfo = missionInfo.ExtraCarInfo;
        // A zero position means the mission has no extra car.
        if (carInfo.Position == Vector3.zero)
            return;

        // The prefab key is the first run of non-digit characters in the name, so a name such as
        // "Van2" looks up "Van".
        GameObject newCar = Instantiate(
            extraCarsPrefab.GetPrefab(Regex.Match(carInfo.Name,RegexPattern).Value)
        );
        newCar.name = carInfo.Name;
        newCar.transform.position = carInfo.Position;
        Van van = newCar.GetComponent<Van>();
        van.Init(MissionsStorage.Instance.GetMissionData(missionInfo.Id, true).OpenedCars.Contains(carInfo.Name), missionInfo);
    }

    public void SetNeedExtraReward()
    {
        needExtraCarReward = true;
    }

    /// <summary>
    /// Clears the static reference so that Instance does not outlive the component.
    /// </summary>
    void OnDestroy()
    {
        instance = null;
    }
}
