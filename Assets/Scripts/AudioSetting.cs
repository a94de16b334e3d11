/*
 * Applies the saved volume preferences to registered audio sources. AddAudioToMonitor stores a
 * source's current volume as its baseline. Each Update rereads SFX_Setting and MUS_Setting
 * (default 1) and sets each volume to baseline times the matching factor; music is further scaled
 * by pauseModifier while MenuManager.PauseMenuActive is set. Sound-effect entries drop out once
 * their source is destroyed or stops playing, while music entries stay until removed.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[Serializable]
public class AudioInfo {
    public AudioSource source;
    public float initVolume;
}

public class AudioSetting : MonoBehaviour {
    //暫存音量計算值
    public float SFX_mod;
    public float MUS_mod;

    //監控讀者的聲音池子
    public List<AudioInfo> MusicPool = new List<AudioInfo>();
    public List<AudioInfo> SoundPool = new List<AudioInfo>();

    public bool EnableMusicPauseFade = true;
    public float pauseModifier = 0.3f;

    // Use this for initialization
    void Start() {
    }

    // Update is called once per frame
    void Update() {
        SFX_mod = PlayerPrefs.GetFloat("SFX_Setting", 1);
        MUS_mod = PlayerPrefs.GetFloat("MUS_Setting", 1);

        //根據音量狀態來調整音量 
        if (SoundPool.Count > 0)
            foreach (AudioInfo info in SoundPool)
                if (info.source != null)
                    info.source.volume = info.initVolume * SFX_mod;
        if (MusicPool.Count > 0)
            foreach (AudioInfo info in MusicPool)
                if (info.source != null)
                    info.source.volume = info.initVolume*MUS_mod*((EnableMusicPauseFade && MenuManager.PauseMenuActive) ? pauseModifier : 1);
        ClearInactiveSFX();
    }

    //提供給要APPLY此script的人將音效「加入」此script控制
    public void AddAudioToMonitor(AudioSource src, bool isSFX) {
        AudioInfo info = new AudioInfo();
        info.initVolume = src.volume;
        info.source = src;
        // Uses the factors from the latest Update, so the source is scaled at once. Registering a
        // source twice stores its already scaled volume as a second baseline.
        src.volume = info.initVolume * (isSFX?SFX_mod:MUS_mod);
        // A sound effect that is not playing yet when registered is dropped at the end of the next
        // Update.
        if (isSFX)
            SoundPool.Add(info);
        else
            MusicPool.Add(info);
    }

    //提供給要APPLY此script的人將音效「解除」此script控制
    public void RemoveAudioFromMonitor(AudioSource src, bool isSFX) {
        AudioInfo tmp = null;
        if (isSFX) {
            for (int i = 0; i < SoundPool.Count; i++) {
                if (SoundPool[i].source == src) {
                    tmp = SoundPool[i];
                    break;
                }
            }
        }
        else {
            for (int i = 0; i < MusicPool.Count; i++) {
                if (MusicPool[i].source == src) {
                    tmp = MusicPool[i];
                    break;
                }
            }
        }
        if (tmp != null) {
            if (isSFX)
                SoundPool.Remove(tmp);
            else
                MusicPool.Remove(tmp);
        }
    }

    //清除目前暫存的音效池子裡結束的音效
    private void ClearInactiveSFX() {
        // Stopped entries are gathered first and removed afterwards, because removing from a List
        // while a foreach is enumerating it throws.
        List<AudioInfo> toRemove = new List<AudioInfo>();

        //起底Check所有引用音效是否結束，有結束的就清掉
        if(SoundPool.Count > 0)
            foreach (AudioInfo info in SoundPool)
                if (info.source == null || !info.source.isPlaying)
                    toRemove.Add(info);

        if (toRemove.Count > 0) {
            foreach (AudioInfo info in toRemove)
                SoundPool.Remove(info);
        }

        toRemove.Clear();
    }
}
