// The host's part: what the plug-in loader and the engine do with the plug-in, through the stand-ins in stubs/.
using System;
using System.Linq;
using System.Reflection;
using BepInEx;
using CrazyRussianSisyphus;
using UnityEngine;
using UnityEngine.SceneManagement;

CrazyRussianSisyphusPlugin plugin = Host.Load();
BossFight fight = BossFight.Build(plugin.targetSceneName);
Console.WriteLine("before: " + fight);
for (int frame = 0; frame < 3; frame++)
{
    Host.Frame(plugin, 1f / 60f);
}
Console.WriteLine("after:  " + fight);

public static class Host
{
    // As the loader does: reads the plug-in's attribute, logs it, and adds the plug-in to a manager object.
    public static CrazyRussianSisyphusPlugin Load()
    {
        BepInPlugin info = typeof(CrazyRussianSisyphusPlugin).GetCustomAttribute<BepInPlugin>();
        Console.WriteLine($"Loading [{info.Name} {info.Version}]");
        return new GameObject("BepInEx_Manager").AddComponent<CrazyRussianSisyphusPlugin>();
    }

    // One engine frame: the plug-in's Update, called as the engine calls it.
    public static void Frame(CrazyRussianSisyphusPlugin plugin, float deltaTime)
    {
        Time.deltaTime = deltaTime;
        plugin.gameObject.SendMessage("Update");
    }

    public static AudioClip Clip(string name)
    {
        return new AudioClip { name = name };
    }

    // Makes the objects along a '/' path that are not there yet, and an AudioSource holding the clip on the last one.
    public static AudioSource Source(string path, string clipName)
    {
        GameObject go = null;
        foreach (string name in path.Split('/'))
        {
            GameObject child = go == null ? GameObject.Find(name) : go.transform.Find(name)?.gameObject;
            if (child == null)
            {
                child = new GameObject(name);
                child.transform.parent = go?.transform;
            }
            go = child;
        }
        AudioSource source = go.AddComponent<AudioSource>();
        source.clip = Clip(clipName);
        return source;
    }
}

// What the plug-in looks for in the game, with the original clips.
public class BossFight
{
    public const string Arena = "Main Section/9 - Boss Arena/Boss Stuff(Clone)/";

    public SisyphusPrime Boss;
    public AudioSource Intro;
    public AudioSource Prison;
    public AudioSource Outro;
    public AudioSource KeepThemComing;
    public Material Head;

    public static BossFight Build(string sceneName)
    {
        SceneManager.LoadScene(sceneName);
        SisyphusPrime boss = new GameObject("SisyphusPrime").AddComponent<SisyphusPrime>();
        boss.uppercutComboVoice = new[] { Host.Clip("destroy1") };
        boss.clapVoice = new[] { Host.Clip("clap1") };
        boss.explosionVoice = new[] { Host.Clip("explode1") };
        boss.tauntVoice = new[] { Host.Clip("taunt1") };
        boss.stompComboVoice = new[] { Host.Clip("player_death1") };
        boss.phaseChangeVoice = Host.Clip("phase");
        BossFight fight = new BossFight
        {
            Boss = boss,
            Intro = Host.Source(Arena + "PrimeIntro/SisyphusPrimeIntro/VoiceDelayer/Voice", "sp_intro"),
            Prison = Host.Source(Arena + "PrisonPhase/Flesh Prison 2/DelayedInstakill/Voice", "sp_thisprison"),
            Outro = Host.Source(Arena + "PrimePhase/SisyphusPrime/OutroDelay/Outro", "sp_outro"),
            KeepThemComing = Host.Source("KeepThemComing", "sp_keepthemcoming"),
            Head = new Material { name = "SisyHead2", mainTexture = new Texture2D { name = "sisyhead" } },
        };
        fight.KeepThemComing.Play();
        return fight;
    }

    public override string ToString()
    {
        AudioClip[] clips = { Boss.uppercutComboVoice[0], Boss.clapVoice[0], Boss.explosionVoice[0], Boss.tauntVoice[0], Boss.stompComboVoice[0], Boss.phaseChangeVoice, Intro.clip, Prison.clip, Outro.clip, KeepThemComing.clip };
        return string.Join(", ", clips.Select(clip => clip.name)) + (KeepThemComing.isPlaying ? " (playing), " : " (stopped), ") + Head.mainTexture.name;
    }
}
