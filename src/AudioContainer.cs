/*
 * Builds two shared lookup tables, one for sound effects and one for music, that map string IDs to
 * clips listed in the inspector. Awake copies the lists into static dictionaries, so the static
 * getters work from any class and entries from every instance land in the same tables. Two editor
 * context-menu helpers prepare the lists: one turns raw clip lists into ID/clip pairs, the other
 * resets each ID to its clip's name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class SFXSet {
    public string ID;
    public AudioClip audioClip;
}

public class AudioContainer : MonoBehaviour {

    public List<AudioClip> d_audioList = new List<AudioClip>();
    public List<SFXSet> list_sfxList = new List<SFXSet>();
    public List<AudioClip> d_musicList = new List<AudioClip>();
    public List<SFXSet> list_musicList = new List<SFXSet>();


    void Awake() {
        init();
    }

    private void init() {
        for(int i = 0; i < list_sfxList.Count; i++) {
            // A duplicate ID keeps the clip added first; later ones, including those from other
            // instances, are skipped.
            if (!sfxMaps.ContainsKey(list_sfxList[i].ID)) {
                sfxMaps.Add(list_sfxList[i].ID, list_sfxList[i].audioClip);
            }
        }
        for (int i = 0; i < list_musicList.Count; i++) {
            if (!musicMaps.ContainsKey(list_musicList[i].ID)) {
                musicMaps.Add(list_musicList[i].ID, list_musicList[i].audioClip);
            }
        }
    }

    private static Dictionary<string, AudioClip> sfxMaps = new Dictionary<string, AudioClip>();
    private static Dictionary<string, AudioClip> musicMaps = new Dictionary<string, AudioClip>();

    public static AudioClip getAudioClip(string ID) {
        // An unknown ID gives null rather than throwing.
        if (!sfxMaps.ContainsKey(ID)) {
            return null;
        }
        return sfxMaps[ID];
    }
    public static AudioClip getMusic(string ID) {
        if (!musicMaps.ContainsKey(ID)) {
            return null;
        }
        return musicMaps[ID];
    }

    [ContextMenu("Reset All Names")]
    private void ResetAllNames() {
        foreach(SFXSet set in list_sfxList) {
            set.ID = set.audioClip.name;
        }
        foreach(SFXSet set in list_musicList) {
            set.ID = set.audioClip.name;
        }
    }

    [ContextMenu("Input All Audios")]
    private void InputAllAudios() {
        // Each clip becomes a pair named after the clip, and the source list is then emptied so a
        // second run adds nothing.
        foreach (AudioClip a in d_audioList) {
            SFXSet set = new SFXSet();
            set.audioClip = a;
            set.ID = a.name;
            list_sfxList.Add(set);
        }
        d_audioList.Clear();
        foreach (AudioClip a in d_musicList) {
            SFXSet set = new SFXSet();
            set.audioClip = a;
            set.ID = a.name;
            list_musicList.Add(set);
        }
        d_musicList.Clear();
    }

}
