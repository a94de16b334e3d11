using UnityEngine;

public class AffectByAudioSetting : MonoBehaviour {
    //false: follows the music volume, true: follows the sound effect volume
    public bool IsSFX = false;

    /// <summary>
    /// Registration pairs with OnDisable using the same IsSFX, so the setting only tracks enabled
    /// sources.
    /// </summary>
    void OnEnable() {
        AudioSetting setting = FindObjectOfType<AudioSetting>();
        if (setting != null && audio != null)
            setting.AddAudioToMonitor(audio, IsSFX);
    }

    void OnDisable() {
        AudioSetting setting = FindObjectOfType<AudioSetting>();
        if (setting != null && audio != null)
            setting.RemoveAudioFromMonitor(audio, IsSFX);
    }
}
