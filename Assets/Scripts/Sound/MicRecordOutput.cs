/*
 * Records the default microphone into a clip and, while recording, resizes a calibration overlay
 * every frame to show the input level. SetRecord(true) starts a 48000 Hz capture and builds a
 * time-stamped file name. SetRecord(false) stops the capture and passes the clip to
 * WavOutput.SaveToFile. Update only reads the clip while IsRecording is set, so mPhone is always
 * assigned before use. Start finds the overlay by name and stores its original pixel inset, and
 * every resize is measured from that inset.
 */
using UnityEngine;
using System;

/* 
 * Handles Recording of the Mic and output it into .Wav
 * 
 */

public class MicRecordOutput : MonoBehaviour {

    private AudioClip mPhone;
    private string filename;
    public bool IsRecording = false;
    private GUITexture overlay;

    private float mXInset;
    private float mYInset;
    private float mWidth;
    private float mHeight;

    public int numberSamples = 1024;

    void Start()
    {
        // init
        overlay = GameObject.Find("RawMicCalibOverlay").guiTexture;
        mXInset = overlay.pixelInset.x;
        mYInset = overlay.pixelInset.y;
        mWidth = overlay.pixelInset.width;
        mHeight = overlay.pixelInset.height;
        
    }
    void Update()
    {
        // Update calibration box if true
        if (IsRecording)
        {
            float[] data = new float[numberSamples];

            // Reads the newest numberSamples samples. If the write position is less than that, it
            // reads the clip's last samples instead: position 500 with 1024 samples becomes
            // mPhone.samples - 1024.
            int micPosition = Microphone.GetPosition(null) - numberSamples;
            if (micPosition < 0)
            {
                micPosition = mPhone.samples - numberSamples;
            }


            mPhone.GetData(data, micPosition);

            float level = SoundAnalyser.AnalyseDecibelLevel(data, 0.1f);

            // The right edge stays fixed. For example, a level of 0.25 moves the left edge right
            // by a quarter of the width and shrinks the width by the same amount.
            float insetX = mXInset + mWidth * level;
            float insetY = mYInset;
            float newWidth =  mWidth * (1.0f - level);
            float newHeight = mHeight;
            overlay.pixelInset = new Rect(insetX, insetY , newWidth, newHeight);
        }
    }


    public void SetRecord(bool state)
    {
        
        if (state)
        {
            if (IsRecording)
                print("[Record]Fail to Begin Record. Record in progress");
            else
            {
                mPhone = Microphone.Start(null, false, 999, 48000);
                filename = "Recording_";
                filename += System.DateTime.Now.ToString("MM-dd-yy_hh-mm-ss")+".wav";
                print("[Record]Begin Recording : " + filename);
                IsRecording = true;
            }
        }
        else
        {
            if (!IsRecording)
                print("[Record]Fail to  End Record. No Recording in progress");
            else
            {
                Microphone.End(null);
                //save
                WavOutput.SaveToFile(filename, mPhone);
                print("[Record]End Recording : " + filename);
                IsRecording = false;
            }
        }
        
    }
    //for testing
    public void BeginRecord()
    {
        print("[Record]Begin Recording");
        SetRecord(true);
    }
    public void EndRecord()
    {
        print("[Record]End Recording");
        SetRecord(false);
    }
    
}
