/*
 * Builds a SoundManager on the given object, plus three sound-set prefabs that are filled by
 * reflection. Create makes one mixer with two groups: the battle set's sources go to the Battle
 * group, and the common and bus-upgrade sets go to Master. SoundSet turns each private field name
 * into a snake-case name and fills the field according to its type.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Audio;

/// <summary>
/// The sound manager on the bootstrap object, with the sound sets as prefabs that it loads on demand:
/// a placeholder clip named after each clip field, a source for each source field.
/// </summary>
public static class SoundObjects
{
    private const float ClipLength = 1f;

    public static void Create(GameObject game)
    {
        var mixer = new AudioMixer("Mixer");
        var master = new AudioMixerGroup("Master", mixer);
        var battle = new AudioMixerGroup("Battle", mixer);

        // The battle set is built first so its sandstorm source can be given a clip before the set
        // goes into the manager's bundles.
        GameObject battleSet = SoundSet<SoundsBattle>(battle);
        // The scene's sandstorm source holds its own looping clip; the code only plays and fades it.
        var sandstorm = SerializedFields.Get<AudioSource>(battleSet.GetComponent<SoundsBattle>(), "sourceSandstorm");
        // SoundSet gives sources no clip, so this looping clip is set by hand; ten seconds instead
        // of ClipLength.
        sandstorm.clip = AudioClip.Blank("sandstorm", 10f);
        sandstorm.loop = true;

        var manager = game.AddComponent<SoundManager>();
        SerializedFields.Set(manager, "masterGroup", master);
        SerializedFields.Set(manager, "battleGroup", battle);
        // Only the battle set uses the battle group; the common and bus-upgrade sets both play
        // through master.
        SerializedFields.Set(manager, "bundles", new[] { battleSet, SoundSet<SoundsCommon>(master), SoundSet<SoundsBusUpgrade>(master) });
    }

    private static GameObject SoundSet<T>(AudioMixerGroup group) where T : MonoBehaviour
    {
        GameObject prefab = Prefabs.Create(typeof(T).Name);
        T set = prefab.AddComponent<T>();
        // Only instance fields that are not public are filled, and only those of the five types
        // below; any other field keeps its default.
        foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
        {
            // Drops a leading "sound" or "sounds" and puts an underscore before each capital that
            // follows a lowercase letter or digit: "soundsFireDamage" becomes "fire_damage", while
            // "sourceSandstorm" keeps its prefix and becomes "source_sandstorm".
            string name = Regex.Replace(Regex.Replace(field.Name, "^sounds?", ""), "(?<=[a-z0-9])([A-Z])", "_$1").ToLowerInvariant();
            if (field.FieldType == typeof(AudioClip))
                SerializedFields.Set(set, field.Name, AudioClip.Blank(name, ClipLength));
            else if (field.FieldType == typeof(List<AudioClip>))
                SerializedFields.Set(set, field.Name, Clips(name));
            else if (field.FieldType == typeof(AudioSource))
                SerializedFields.Set(set, field.Name, Source(prefab.transform, name, group));
            else if (field.FieldType == typeof(List<AudioSource>))
                SerializedFields.Set(set, field.Name, Sources(prefab.transform, name, group));
            else if (field.FieldType == typeof(SoundList))
                SerializedFields.Set(set, field.Name, List(prefab.transform, name, group, Clips(name)));
        }
        return prefab;
    }

    private static List<AudioClip> Clips(string name)
    {
        // Two variants per clip list, suffixed _1 and _2.
        return new List<AudioClip> { AudioClip.Blank(name + "_1", ClipLength), AudioClip.Blank(name + "_2", ClipLength) };
    }

    private static AudioSource Source(Transform parent, string name, AudioMixerGroup group)
    {
        GameObject go = Prefabs.Create(name);
        go.transform.SetParent(parent, false);
        var source = go.AddComponent<AudioSource>();
        // Turned off so that activating the object does not start the sound.
        source.playOnAwake = false;
        source.outputAudioMixerGroup = group;
        return source;
    }

    private static List<AudioSource> Sources(Transform parent, string name, AudioMixerGroup group)
    {
        // Three sources per list, named _1 to _3, all under the same parent.
        return new List<AudioSource> { Source(parent, name + "_1", group), Source(parent, name + "_2", group), Source(parent, name + "_3", group) };
    }

    private static SoundList List(Transform parent, string name, AudioMixerGroup group, List<AudioClip> clips)
    {
        // The SoundList gets an object of its own, and its three sources become children of that
        // object, not of the set.
        GameObject go = Prefabs.Create(name);
        go.transform.SetParent(parent, false);
        var list = go.AddComponent<SoundList>();
        SerializedFields.Set(list, "clips", clips);
        SerializedFields.Set(list, "sources", Sources(go.transform, name, group));
        return list;
    }

    /// <summary>
    /// A turret's shot list, under the turret's prefab: no variants of its own, so it plays the shot
    /// clip it is given.
    /// </summary>
    public static SoundList TurretShots(Transform turretPrefab)
    {
        // Passes no mixer group and an empty clip list.
        return List(turretPrefab, "turret_shots", null, new List<AudioClip>());
    }
}
