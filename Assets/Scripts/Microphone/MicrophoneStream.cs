/*
 * Mirrors the controller's microphone clip into this object's own audible, looping one-second clip
 * every frame, and can save microphone audio to files. Pressing J starts a five-second capture.
 * Each frame appends the samples written since the previous frame to a pool, and the first frame
 * after the pool fills saves it as "TestWav" together with a sample text file. Pressing H saves
 * the current mirror clip as "Test".
 */
using UnityEngine;
using System.IO;

//Can be used for recording to file.

public class MicrophoneStream : MonoBehaviour
{
	private MicrophoneController mControl;
	private AudioClip SampleClip;
	private float time;

	//for saving of audio
	private int totalNumberSamples;
	private int curNumberSamples;

	//writing bool
	private bool beginWrite = false;

	private float[] samplePool;
	private int prevMicPos = 0;

	private int TimeOutCount = 30;

	void Start ()
	{
		if(!InitialiseMicrophone())
		{
			return;
		}

		// The clip is one second at 48 kHz, the same length as the controller's clip, so the
		// whole-clip copy in Update fits it exactly. Unlike the controller's source, this source
		// is not muted.
		audio.clip = AudioClip.Create("Stream", 48000 , 1, 48000, true, false);
		audio.mute = false;
		audio.loop = true;
		audio.Play();
	}

	private bool InitialiseMicrophone()
	{
		mControl = null;
		while(mControl == null)
		{
			// This loop never yields, so all 30 attempts happen in one frame. It exits as soon as
			// any controller is found, started or not.
			mControl = (MicrophoneController)FindObjectOfType(typeof(MicrophoneController));
			if(!mControl || !mControl.mPhoneBegin)
			{
				print("Attempting to detect MicrophoneController");
			}

			TimeOutCount--;
			if(TimeOutCount == 0)
			{
				print("failed to start");
				enabled = false;
				return false;
			}
		}

		print("MicrophoneController Detected");
		return true;
	}

	private void WriteToFile()
	{
		WavOutput.SaveToFile("Test", audio.clip);
		SoundAnalyser.WriteClipSamplesToFile(audio.clip, "Test.txt");
	}

	private void BeginWriteToClip(int sec)
	{
		totalNumberSamples = sec * 48000;
		curNumberSamples = 0;
		samplePool = new float[totalNumberSamples];
		beginWrite = true;
	}

	private void WriteToClip(float[] samples, int number)
	{
		if(beginWrite)
		{
			if(curNumberSamples < totalNumberSamples)
			{
				// The copy is capped at the space left in the pool, so the last write of a capture
				// may take only part of a frame's samples.
				int numToSave = (totalNumberSamples - curNumberSamples < number)? totalNumberSamples - curNumberSamples : number;
				for(int i = 0; i < numToSave; ++i)
				{
					samplePool[curNumberSamples] = samples[i];
					curNumberSamples++;
				
				}
			}
			else
			{
				// Saving happens on the first write after the pool is full, which is one frame
				// after the last sample fits.
				beginWrite = false;
				AudioClip saveClip = AudioClip.Create("Test", totalNumberSamples, 1, 48000, true, false);
				saveClip.SetData(samplePool, 0);
				WavOutput.SaveToFile("TestWav", saveClip);
				SoundAnalyser.WriteClipSamplesToFile(saveClip, "TestWav.txt");
			}
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(!mControl.mPhoneBegin)
		{
			return; //no reading yet: the controller waits for permission, or has no microphone
		}

		AudioClip clip = mControl.GetSampleReading();
		int micPos = Microphone.GetPosition(null);

		// The whole controller clip is copied into the mirror clip each frame, not just the new
		// part.
		float[] samples = new float[clip.samples];

		clip.GetData(samples, 0);

		audio.clip.SetData(samples, 0);

		// The new-sample count wraps with the loop. For example, going from 47900 to 200 in a
		// 48000-sample clip gives 300; an unchanged position gives an empty array.
		float[] newSamples = new float[micPos < prevMicPos? clip.samples - prevMicPos + micPos : micPos - prevMicPos];
		clip.GetData(newSamples, prevMicPos);
		prevMicPos = micPos;
		WriteToClip(newSamples, newSamples.Length);


		if(Input.GetKeyDown(KeyCode.H))
		{
			WriteToFile();
		}

		if(Input.GetKeyDown(KeyCode.J))
		{
			BeginWriteToClip(5);
		}
	}
}
