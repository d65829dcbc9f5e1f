/*
 * Each test loads the plug-in with Host.Load, builds the fight's objects with BossFight.Build or
 * LoadScene, runs one or more frames with Host.Frame, and then checks clip and texture names.
 * Object.all and the active scene are static, so the tests share one scene. That is why parallel
 * runs are turned off and why each test first loads a scene to empty it. The plug-in's manager
 * object is dropped from that list by the scene load, but Host.Frame still reaches it through the
 * reference that Host.Load returned.
 */
using System.Linq;
using System.Reflection;
using CrazyRussianSisyphus;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The scene is process-wide.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class PluginTests
{
    [Fact]
    public void AwakeLoadsTheBundleAndEveryBossVoiceIsReplaced()
    {
        var plugin = Host.Load();
        var fight = BossFight.Build("any scene");
        // Three clips in one array, so the check below needs every element replaced, not only the
        // first.
        fight.Boss.clapVoice = new[] { Host.Clip("clap1"), Host.Clip("clap2"), Host.Clip("clap3") };
        Host.Frame(plugin, 1f / 60f);

        var boss = fight.Boss;
        Assert.All(boss.clapVoice, clip => Assert.Equal("begone", clip.name));
        Assert.Equal(new[] { "destroy", "begone", "this_will_hurt2", "nice_try", "you_cant_escape2", "yes_thats_it" },
            new[] { boss.uppercutComboVoice[0], boss.clapVoice[0], boss.explosionVoice[0], boss.tauntVoice[0], boss.stompComboVoice[0], boss.phaseChangeVoice }.Select(clip => clip.name));
    }

    [Fact]
    public void SwapsRunAtMostOncePerSixtiethOfASecond()
    {
        var plugin = Host.Load();
        var boss = BossFight.Build("any scene").Boss;
        // Two frames of 1/144 s add up to about 0.0139 s, which is under 1/60 (about 0.0167 s), so
        // the test expects no swap yet. The third frame brings the total to about 0.0208 s.
        Host.Frame(plugin, 1f / 144f);
        Host.Frame(plugin, 1f / 144f);
        Assert.Equal("phase", boss.phaseChangeVoice.name);
        Host.Frame(plugin, 1f / 144f);
        Assert.Equal("yes_thats_it", boss.phaseChangeVoice.name);

        // The time waited starts again after a pass.
        boss.phaseChangeVoice = Host.Clip("phase");
        // A single 1/144 s frame after a pass is again below 1/60 s, so the clip set just before
        // it must survive.
        Host.Frame(plugin, 1f / 144f);
        Assert.Equal("phase", boss.phaseChangeVoice.name);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void CutsceneVoicesAreSwappedOnlyInTheTargetScene(bool inTargetScene)
    {
        var plugin = Host.Load();
        // Any scene name other than the plug-in's target scene counts as outside the target.
        var fight = BossFight.Build(inTargetScene ? plugin.targetSceneName : "another scene");
        Host.Frame(plugin, 1f / 60f);

        Assert.Equal(inTargetScene ? new[] { "a_visitor", "this_prison", "end_dialogue", "keep_em_coming" } : new[] { "sp_intro", "sp_thisprison", "sp_outro", "sp_keepthemcoming" },
            new[] { fight.Intro, fight.Prison, fight.Outro, fight.KeepThemComing }.Select(source => source.clip.name));
    }

    [Fact]
    public void EveryKeepThemComingWithTheOriginalClipPlaysTheNewOne()
    {
        var plugin = Host.Load();
        var fight = BossFight.Build(plugin.targetSceneName);
        // This is a second object with the same name under another root and holding the original
        // clip, so the match must not stop at the first source found.
        var second = Host.Source("Wave 2/KeepThemComing", "sp_keepthemcoming");
        Host.Frame(plugin, 1f / 60f);

        Assert.All(new[] { fight.KeepThemComing, second }, source =>
        {
            Assert.Equal("keep_em_coming", source.clip.name);
            Assert.True(source.isPlaying);
        });
    }

    [Fact]
    public void SourcesHoldingAnotherClipOrOnAnotherObjectAreLeftAlone()
    {
        var plugin = Host.Load();
        var fight = BossFight.Build(plugin.targetSceneName);
        var sources = new[] { fight.Intro, fight.Prison, fight.Outro, fight.KeepThemComing };
        foreach (var source in sources)
        {
            source.clip = Host.Clip("sp_other");
        }
        // The object has a different name but holds the original clip, so the clip alone is not
        // enough for a swap.
        var elsewhere = Host.Source("Wave 3/Elsewhere", "sp_keepthemcoming");
        Host.Frame(plugin, 1f / 60f);

        Assert.All(sources, source => Assert.Equal("sp_other", source.clip.name));
        Assert.Equal("sp_keepthemcoming", elsewhere.clip.name);
    }

    [Fact]
    public void HeadMaterialsGetTheBundleTextureInAnyScene()
    {
        var plugin = Host.Load();
        SceneManager.LoadScene("any scene");
        // These are base names and their " (Instance)" forms, with no texture set. SisyHead4 below
        // must keep its own texture.
        var heads = new[] { "SisyHead2", "SisyHead3", "SisyHead2 (Instance)", "SisyHead3 (Instance)" }.Select(name => new Material { name = name }).ToArray();
        var other = new Material { name = "SisyHead4", mainTexture = new Texture2D { name = "own" } };
        Host.Frame(plugin, 1f / 60f);

        Assert.All(heads, head => Assert.Equal("sisyphusheadfriend3", head.mainTexture.name));
        Assert.Equal("own", other.mainTexture.name);

        // A bundle that failed to load leaves the head and the cutscene voices as they are.
        var unloaded = Host.Load();
        // Clearing the private bundle field by reflection stands for a bundle that failed to load.
        typeof(CrazyRussianSisyphusPlugin).GetField("bundle", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(unloaded, null);
        var fight = BossFight.Build(unloaded.targetSceneName);
        Host.Frame(unloaded, 1f / 60f);
        Assert.Equal(new[] { "sisyhead", "sp_intro" }, new[] { fight.Head.mainTexture.name, fight.Intro.clip.name });
    }
}
