/*
 * Fires sound cues and SendMessage cues at set points of Animator states. Each Update reads the
 * current state of one layer, keeps the previous and current normalized time, and compares only
 * their fractional parts so looping states are judged within one cycle. A cue whose name matches
 * the state and whose time falls in the window between the two fractions fires for that frame.
 * PlaySound hands the clip to SoundEffectCreator. Awake must find the Animator or the component
 * disables itself.
 */
using UnityEngine;
using System;

// 參考 http://forum.unity3d.com/threads/170852-Can-I-have-SFX-within-Mecanim-synced-to-animations?p=1538413&viewfull=1#post1538413

[RequireComponent(typeof(Animator))]
public class AnimatorSound : MonoBehaviour
{
    private Animator animator;

    public int AnimatorLayer = 0;
    public Cue[] SoundCues;
    public CueFunc[] FuncCues;

    public Color EchoColor = Color.white;
    public float EchoRange = 10.0f;

    [Serializable]
    public class Mark { public string name; public float time; }
    [Serializable]
    public class Cue : Mark { public AudioClip sound; }
    [Serializable]
    public class CueFunc : Mark { public string CallFunc; }

    public float _InGameCurrAnimTime = 0.0f;
    public string _InGameCurrFoundAnimName;
    public string _InGameFuncFoundAnimName;
    public float _InGameLastAnimTime = 0.0f;
    public int _InGameAnimNameHash = 0;
    public int _InGameAnimNameHashPrev = 0;
    void Update()
    {
        AnimatorStateInfo stateinfo = animator.GetCurrentAnimatorStateInfo(AnimatorLayer);

        ////// 來處理動畫ＦＲＡＭＥ切換時間的bug，以下問題不一定是最好的解（反而最好是延伸原生AnimatorStateInfo，追蹤之。）
        ///// http://stackoverflow.com/questions/28381580/why-animatorstateinfo-normalizedtime-jump-4-sec
        // Unity問題，假如目前在 idle，然後player開始移動。此時AnimatorStateInfo為idle, normalizeTime訊息依然來自 idlemotion
        // 特別是切換時到非常大的時間

        _InGameAnimNameHashPrev = _InGameAnimNameHash;// 先紀錄current是在哪個phase
        _InGameAnimNameHash = stateinfo.nameHash;
        _InGameLastAnimTime = _InGameCurrAnimTime;// 先紀錄current finial frame time
        _InGameCurrAnimTime = stateinfo.normalizedTime;// 更新目前執行到的時間

        if (_InGameAnimNameHash != _InGameAnimNameHashPrev)
        {// 如果本來為idle，但是在這個frame變為MOE，則強制讓ProLastFrameAnimTime = 0！！（否則ProLastFrameAnimTime不合常理的大，第一時間觸發了不該觸發的Cues）
            _InGameLastAnimTime = 0.0f;// 如果這禎的狀態變化就切進整數表示這是新的animation
        }
        ////// 處理fraction切換以減少分析

        float lastAnimFrac = _InGameLastAnimTime; lastAnimFrac -= Mathf.Floor(lastAnimFrac);
        // Only fractions are compared, so normalizedTime 2.3 (third loop) becomes 0.3. Example of
        // a wrap: last 0.9 and current 0.1 give a window of -0.1 to 0.1. A cue at 0.95 then fires
        // through time - 1 (-0.05), and a cue at 0.05 fires directly.
        float currAnimFrac = _InGameCurrAnimTime; currAnimFrac -= Mathf.Floor(currAnimFrac);
        if (currAnimFrac < lastAnimFrac) lastAnimFrac -= 1.0f;// looped round between the frames: a cue at time t is also at t - 1

       //// The idea is kinda simple: take the time you have in your Animator, and check if the projected position, in the next frame, would land on (or past) the time attached to an event.

        ////// Cues 來處理動畫中的聲音
        _InGameCurrFoundAnimName = string.Empty;
        // The name field was just cleared, so it ends as the name of the last cue matching the
        // current state, or empty if none matches.
        for (int i = 0; i < SoundCues.Length; i++)
        {
            string name = SoundCues[i].name;
            float time = SoundCues[i].time;
            AudioClip sound = SoundCues[i].sound;

            if (!stateinfo.IsName(name)) continue;// 符合此cues之名稱，則: _InGameCurrFoundAnimName = name;

            _InGameCurrFoundAnimName = name;
            // The second test catches cues on the far side of a wrap, where lastAnimFrac was
            // shifted below zero.
            if (lastAnimFrac <= time && time <= currAnimFrac || lastAnimFrac <= time - 1.0f && time - 1.0f <= currAnimFrac) PlaySound(sound);// 符合此cues之時間，發出聲音 PlaySound(sound);
        }

        ////// 來處理動畫中的週期性事件，call func
        _InGameFuncFoundAnimName = string.Empty;
        foreach (AnimatorSound.CueFunc fc in FuncCues)
        {
            if (!stateinfo.IsName(fc.name)) continue;

            _InGameFuncFoundAnimName = fc.name;
            if (lastAnimFrac <= fc.time && fc.time <= currAnimFrac || lastAnimFrac <= fc.time - 1.0f && fc.time - 1.0f <= currAnimFrac)
            {
                print("SendMessage:" + fc.CallFunc);
                // DontRequireReceiver means a cue can name a method that no component on this
                // object has, without raising an error.
                SendMessage(fc.CallFunc, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    void Awake()
    {
        try
        {
            animator = GetComponent<Animator>();
            // The self-assignment dereferences the animator, so a missing one throws here, and the
            // catch disables the component instead of letting Update fail every frame.
            animator.enabled = animator.enabled;
        }
        catch (Exception e)
        {
            Debug.LogException(e);
            this.enabled = false;
        }
    }

    void Start()
    {
        AnimatorStateInfo stateinfo = animator.GetCurrentAnimatorStateInfo(AnimatorLayer);
        // Seeding the hash keeps the first Update from seeing a state change against the default
        // 0.
        _InGameAnimNameHash = _InGameAnimNameHashPrev = stateinfo.nameHash;// 記錄原始animator動畫狀態。圖方便就兩個都等於了。
    }

    void OnGUI()
    {
    }

    public void PlaySound(AudioClip clip)
    {
        // Passes this transform's position, EchoRange, EchoColor and this object along with the
        // clip.
        SoundEffectCreator.CreateSoundEffectEchoObject(false, transform.position, clip, 1.0f, EchoRange, false, EchoColor, gameObject);
    }
}
