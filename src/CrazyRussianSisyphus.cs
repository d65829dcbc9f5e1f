/*
 * A BepInEx plugin that replaces a boss's voice clips and head texture in the game with assets
 * from an asset bundle embedded in the plugin assembly. Awake first loads the bundle from the
 * assembly's manifest resources. It then fills a map from labels to bundle clips, which only works
 * in that order because LoadReplacements returns early when the bundle is null. Update runs a
 * throttled pass that overwrites the SisyphusPrime voice fields from the map. In the target scene,
 * the same pass swaps further clips on objects found by hierarchy path or by name, and points
 * matching head materials at a bundle texture.
 */
using System.Collections.Generic;
using BepInEx;
using UnityEngine;
using System.Reflection;
using System.IO;
using UnityEngine.SceneManagement;

namespace CrazyRussianSisyphus
{
    [BepInPlugin("syvalia.ultrakill.crazyrussiansisyphus", "Crazy Russian Sisyphus", "1.0.0")]
    public class CrazyRussianSisyphusPlugin : BaseUnityPlugin
    {
        /// <summary>
        /// Stays null if the embedded resource is missing or fails to load; every later use is
        /// guarded by a null check on it.
        /// </summary>
        private AssetBundle bundle = null;
        /// <summary>
        /// Keyed by the labels Update passes to the ReplaceVoiceLine helpers, and filled once in
        /// Awake.
        /// </summary>
        private Dictionary<string, AudioClip> replacements = new Dictionary<string, AudioClip>();
        /// <summary>
        /// About 0.0167 s. At 144 fps, deltaTime is about 0.0069 s, so the accumulator reaches the
        /// interval after three frames (0.0208 s). At 30 fps every frame passes it.
        /// </summary>
        private float updateInterval = 1f / 60f;
        private float timeSinceLastUpdate = 0f;

        /// <summary>
        /// Compared with the active scene's name; the intro, prison, outro and KeepThemComing swaps
        /// run only when they are equal.
        /// </summary>
        public string targetSceneName = "1f290c2101e628540bf9c6d1d2140750";

        private void Awake()
        {
            LoadAssetBundle();
            LoadReplacements();
        }

        private void LoadAssetBundle()
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            // The resource name is the assembly's default namespace plus the embedded file name;
            // GetManifestResourceStream yields null when no such resource exists.
            using (Stream stream = assembly.GetManifestResourceStream("CrazyRussianSisyphus.funnyassets.bundle"))
            {
                if (stream != null)
                {
                    bundle = AssetBundle.LoadFromStream(stream);
                    if (bundle == null)
                    {
                        Debug.LogError("Failed to load asset bundle.");
                    }
                }
                else
                {
                    Debug.LogError("Asset bundle stream is null.");
                }
            }
        }

        private void LoadReplacements()
        {
            if (bundle == null)
            {
                Debug.LogError("Asset bundle is not loaded. Cannot load replacements.");
                return;
            }

            // LoadAsset looks up each clip by its path inside the bundle.
            replacements["destroy1.wav"] = bundle.LoadAsset<AudioClip>("assets/destroy.mp3");
            replacements["clap1.wav"] = bundle.LoadAsset<AudioClip>("assets/begone.mp3");
            replacements["explode1.wav"] = bundle.LoadAsset<AudioClip>("assets/this_will_hurt2.mp3");
            replacements["taunt1.wav"] = bundle.LoadAsset<AudioClip>("assets/nice_try.mp3");
            replacements["player_death1.wav"] = bundle.LoadAsset<AudioClip>("assets/you_cant_escape2.mp3");
            replacements["phase.wav"] = bundle.LoadAsset<AudioClip>("assets/yes_thats_it.mp3");
        }

        private void Update()
        {
            timeSinceLastUpdate += Time.deltaTime;

            if (timeSinceLastUpdate >= updateInterval)
            {
                // Returns null while no SisyphusPrime is active, so voice swapping waits until the
                // boss exists.
                SisyphusPrime sisyphus = FindObjectOfType<SisyphusPrime>();
                if (sisyphus != null)
                {
                    // The arrays are reference types, so the helper overwrites the boss's own
                    // arrays in place.
                    ReplaceVoiceLines(sisyphus.uppercutComboVoice, "destroy1.wav");
                    ReplaceVoiceLines(sisyphus.clapVoice, "clap1.wav");
                    ReplaceVoiceLines(sisyphus.explosionVoice, "explode1.wav");
                    ReplaceVoiceLines(sisyphus.tauntVoice, "taunt1.wav");
                    ReplaceVoiceLines(sisyphus.stompComboVoice, "player_death1.wav");
                    // phaseChangeVoice is a single clip rather than an array, so it is passed by
                    // ref to let the helper assign the field itself.
                    ReplaceVoiceLine(ref sisyphus.phaseChangeVoice, "phase.wav");
                }

                string currentSceneName = SceneManager.GetActiveScene().name;
                if (bundle != null && currentSceneName == targetSceneName)
                {
                    GameObject voiceDelayer = GameObject.Find("Main Section/9 - Boss Arena/Boss Stuff(Clone)/PrimeIntro/SisyphusPrimeIntro/VoiceDelayer");
                    if (voiceDelayer != null)
                    {
                        Transform voiceTransform = voiceDelayer.transform.Find("Voice");
                        if (voiceTransform != null)
                        {
                            AudioSource audioSource = voiceTransform.GetComponent<AudioSource>();
                            if (audioSource != null)
                            {
                                // After the swap the clip name no longer reads "sp_intro", so
                                // later passes leave this source alone instead of reloading the
                                // clip.
                                if (audioSource.clip != null && audioSource.clip.name == "sp_intro")
                                {
                                    audioSource.clip = bundle.LoadAsset<AudioClip>("a_visitor.mp3");
                                }
                            }
                        }
                    }

                    GameObject delayedInstakill = GameObject.Find("Main Section/9 - Boss Arena/Boss Stuff(Clone)/PrisonPhase/Flesh Prison 2/DelayedInstakill");
                    if (delayedInstakill != null)
                    {
                        Transform childTransform = delayedInstakill.transform.Find("Voice");
                        if (childTransform != null)
                        {
                            AudioSource audioSource = childTransform.GetComponent<AudioSource>();
                            if (audioSource != null)
                            {
                                if (audioSource.clip != null && audioSource.clip.name == "sp_thisprison")
                                {
                                    audioSource.clip = bundle.LoadAsset<AudioClip>("this_prison.mp3");
                                }
                            }
                        }
                    }

                    GameObject outro = GameObject.Find("Main Section/9 - Boss Arena/Boss Stuff(Clone)/PrimePhase/SisyphusPrime/OutroDelay/Outro");
                    if (outro != null)
                    {
                        AudioSource audioSource = outro.GetComponent<AudioSource>();
                        if (audioSource != null)
                        {
                            if (audioSource.clip != null && audioSource.clip.name == "sp_outro")
                            {
                                audioSource.clip = bundle.LoadAsset<AudioClip>("end_dialogue.mp3");
                            }
                        }
                    }

                    // Scans every active object each pass because KeepThemComing is matched by
                    // name, not by a fixed hierarchy path.
                    GameObject[] allGameObjects = FindObjectsOfType<GameObject>();
                    foreach (GameObject go in allGameObjects)
                    {
                        if (go.name == "KeepThemComing")
                        {
                            AudioSource audioSource = go.GetComponent<AudioSource>();
                            if (audioSource != null)
                            {
                                if (audioSource.clip != null && audioSource.clip.name == "sp_keepthemcoming")
                                {
                                    AudioClip replacementClip = bundle.LoadAsset<AudioClip>("assets/keep_em_coming.mp3");
                                    if (replacementClip != null)
                                    {
                                        audioSource.clip = replacementClip;
                                        // The name check means Play is called once per matching
                                        // source, right after its clip is swapped.
                                        audioSource.Play();
                                    }
                                }
                            }
                        }
                    }
                }

                // FindObjectsOfTypeAll also returns inactive objects and loaded assets, so the
                // shared materials and their "(Instance)" copies are both matched.
                Material[] materials = Resources.FindObjectsOfTypeAll<Material>();

                foreach (Material mat in materials)
                {
                    if (bundle != null && (mat.name == "SisyHead3 (Instance)" || mat.name == "SisyHead2 (Instance)" || mat.name == "SisyHead2" || mat.name == "SisyHead3"))
                    {
                        Texture2D replacementTexture = bundle.LoadAsset<Texture2D>("sisyphusheadfriend3");
                        // Skips the assignment when the material already holds the bundle texture.
                        if (mat.mainTexture != replacementTexture)
                        {
                            mat.mainTexture = replacementTexture;
                        }
                    }
                }

                // Reset to zero rather than reduced by the interval, so any leftover time is
                // dropped and at most one pass runs per frame.
                timeSinceLastUpdate = 0f;
            }
        }

        /// <summary>
        /// Leaves the caller's clip unchanged when the label has no entry in the map.
        /// </summary>
        private void ReplaceVoiceLine(ref AudioClip voiceLine, string replacementName)
        {
            if (replacements.ContainsKey(replacementName))
            {
                voiceLine = replacements[replacementName];
            }
        }

        /// <summary>
        /// Every slot gets the same clip; an empty array is left as it is.
        /// </summary>
        private void ReplaceVoiceLines(AudioClip[] voiceLines, string replacementName)
        {
            if (replacements.ContainsKey(replacementName))
            {
                for (int i = 0; i < voiceLines.Length; i++)
                {
                    voiceLines[i] = replacements[replacementName];
                }
            }
        }
    }

    /// <summary>
    /// Compile-time name and version strings; the BepInPlugin attribute above uses its own literal
    /// values rather than these constants.
    /// </summary>
    public static class PluginInfo
    {
        public const string PLUGIN_GUID = "CrazyRussianSisyphus";
        public const string PLUGIN_NAME = "CrazyRussianSisyphus";
        public const string PLUGIN_VERSION = "1.0.0";
    }
}
