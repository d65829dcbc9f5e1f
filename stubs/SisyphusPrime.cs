// Stand-in for the game's boss class: only the voice fields that the plug-in swaps.
using UnityEngine;

public class SisyphusPrime : MonoBehaviour
{
    public AudioClip[] uppercutComboVoice;
    public AudioClip[] clapVoice;
    public AudioClip[] explosionVoice;
    public AudioClip[] tauntVoice;
    public AudioClip[] stompComboVoice;
    public AudioClip phaseChangeVoice;
}
