using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

// The engine stand-in is one static world, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: FreshSave]

/// <summary>
/// Each test starts from no save: the game's save and PlayerPrefs go to a new empty folder, and the
/// game's saved state is loaded from it as on a new install.
/// </summary>
[AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Method)]
public class FreshSaveAttribute : Xunit.Sdk.BeforeAfterTestAttribute
{
    private string folder;

    public override void Before(MethodInfo methodUnderTest)
    {
        folder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        Application.SetPersistentDataPath(folder);
        SaveGame.SaveGameService.Instance.Load();
    }

    public override void After(MethodInfo methodUnderTest)
    {
        Directory.Delete(folder, true);
    }
}
