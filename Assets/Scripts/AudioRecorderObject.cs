/*
 * Runs a record-then-play cycle driven by OnObjectTriggered. The first trigger plays PreRecordBG
 * once; when it ends, Update starts recording through MicAudioClipRecord over looping
 * RecordLoopBG. Recording ends on a second trigger or when the recorder reports a clip, and then
 * PostRecordBG plays. A further trigger plays PostRecordBG again and then the recorded clip, after
 * which the clip is cleared so the next trigger records anew. The flags preRecord, isRecord,
 * prePlay and playing carry this state between frames.
 */
using UnityEngine;

////// 為了控管embedded audio object

[AddComponentMenu("GameObjects/AudioRecorderObject")]
[RequireComponent(typeof(MicAudioClipRecord))]
[RequireComponent(typeof(AudioSource))]
public class AudioRecorderObject : MonoBehaviour {

    ////// Public members
    public AudioClip PreRecordBG;//loop
    public AudioClip RecordLoopBG;//loop
    public AudioClip PostRecordBG;
    public AudioClip RecordClip;

    ////// Private members
    private MicAudioClipRecord AudioRecord;
    private bool isRecord;
    private AudioSource RecordSource, BGSoundSource;
    private bool preRecord, prePlay, playing;
    
    ////// MONO facilities
    void Start() {
        AudioRecord = GetComponent<MicAudioClipRecord>();
        if (!AudioRecord) {enabled = false;return;}

        AudioSource[] sources = GetComponents<AudioSource>();
        // Exactly two AudioSources are needed: the first plays the recording, the second plays
        // background clips.
        if (sources.Length != 2) { enabled = false; return; }

        RecordSource = sources[0];
        BGSoundSource = sources[1];

        isRecord = false;
        audio.loop = false;
        audio.mute = false;

        preRecord = false;
        prePlay = false;
        playing = false;
    }

    void Update() {
        // Recording starts only after the non-looping intro has finished playing.
        if (preRecord && !BGSoundSource.isPlaying) {
            isRecord = true;
            print("[Record]Begin");
            AudioRecord.BeginRecord();
            preRecord = false;
            BGSoundSource.clip = RecordLoopBG;
            BGSoundSource.loop = true;
            BGSoundSource.Play();
        }
        //錄製結束後立刻下去撈clip並把AudioRecord拔掉
        if (isRecord && AudioRecord.GetRecordClip()) {
            print("[Record]End");
            RecordClip = AudioRecord.EndRecord();
            RecordSource.clip = RecordClip;
            isRecord = false;
            SetPostRecord();
        }

        if (prePlay && !BGSoundSource.isPlaying) {
            BGSoundSource.clip = null;
            RecordSource.Play();
            prePlay = false;
            playing = true;
        }

        // Clearing both the source clip and the recorder's clip returns to the state where the
        // next trigger starts recording.
        if (playing && !RecordSource.isPlaying) {
            RecordSource.clip = null;
            AudioRecord.ClearRecordClip();
            playing = false;
        }
    }

    public void OnObjectTriggered(){
        // A null clip means no recording is waiting, so the trigger starts or ends recording. With
        // a clip present, the trigger starts playback unless recording.
        if (RecordSource.clip == null) {
            if (!isRecord) {
                SetPreRecord();
            }
            else {
                print("[Record]End");
                RecordClip = AudioRecord.EndRecord();
                RecordSource.clip = RecordClip;
                isRecord = false;
                SetPostRecord();
            }
        }
        else {
            if (!isRecord) {
                SetPrePlay();
            }
        }
    }

    private void SetPreRecord() {
        // Repeated triggers during the intro are ignored, so it does not restart.
        if (preRecord) return;
        print("[Record]Prerecord");
        BGSoundSource.clip = PreRecordBG;
        BGSoundSource.loop = false;
        BGSoundSource.Play();
        preRecord = true;
    }

    private void SetPostRecord() {
        BGSoundSource.Stop();
        BGSoundSource.loop = false;
        BGSoundSource.clip = PostRecordBG;
        BGSoundSource.Play();
    }

    private void SetPrePlay() {
        if (prePlay) return;
        prePlay = true;
        BGSoundSource.Stop();
        BGSoundSource.loop = false;
        BGSoundSource.clip = PostRecordBG;
        BGSoundSource.Play();
    }
}
