/*
 * Records microphone audio into a mono 48 kHz clip of at most MaxRecordTime seconds. Start locates
 * the MicrophoneController. Between BeginRecord and EndRecord, each Update copies the samples the
 * microphone wrote since the previous frame out of the controller's clip and appends them to a
 * preallocated pool. EndRecord, or the first write after the pool is full, turns the pool into
 * recordClip.
 */
using UnityEngine;

public class MicAudioClipRecord : MonoBehaviour 
{
	private MicrophoneController mControl = null;
	private AudioClip recordClip;

	private bool isRecord = false;
	private int prevPosition = 0;

	public int MaxRecordTime = 30;						//Seconds
	private int TimeOutCount = 30;
	private int totalNumberSamples;
	private int curNumberSamples;
	private float[] samplePool;

	void Start ()
	{
		if(!InitialiseMicrophone())
		{
			return;
		}

		isRecord = false;
		// 48000 matches the rate the controller records at, so 30 seconds gives 1,440,000 samples.
		totalNumberSamples = MaxRecordTime * 48000;
		curNumberSamples = 0;
	}

	private bool InitialiseMicrophone()
	{
		mControl = null;
		// The loop never yields, so all 30 attempts happen in the same frame. It exits as soon as
		// any controller is found, even one whose microphone has not started; then only a message
		// is printed.
		while(mControl == null)
		{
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

	public void BeginRecord()
	{
		if(!isRecord)
		{
			curNumberSamples = 0;
			samplePool = new float[totalNumberSamples];
			prevPosition = Microphone.GetPosition(null);
			isRecord = true;
		}
	}

	public AudioClip EndRecord()
	{
		if(isRecord)
		{
			isRecord = false;
			recordClip = AudioClip.Create("Test", curNumberSamples, 1, 48000, true, false);
			// Trimming the pool to the samples actually written makes its length match the clip's
			// length.
			System.Array.Resize(ref samplePool, curNumberSamples);
			recordClip.SetData(samplePool, 0);
		}
		
		return recordClip;
	}

	private void WriteToClip(float[] samples, int number)
	{
		if(isRecord)
		{
			if(curNumberSamples < totalNumberSamples)
			{
				// The copy is capped at the space left. For example, 100 free slots and 480 new
				// samples save 100.
				int numToSave = (totalNumberSamples - curNumberSamples < number)? totalNumberSamples - curNumberSamples : number;
				for(int i = 0; i < numToSave; ++i)
				{
					samplePool[curNumberSamples] = samples[i];
					curNumberSamples++;
				
				}
			}
			else
			{
				isRecord = false;
				recordClip = AudioClip.Create("Test", curNumberSamples, 1, 48000, true, false);
				recordClip.SetData(samplePool, 0);
			}
		}
	}

	private void ReadFromMic()
	{
		int position = Microphone.GetPosition(null);

		// The controller's clip loops every 48000 samples, so a position that drops from 47900 to
		// 200 means 48000 - 47900 + 200 = 300 new samples.
		int numSamples = position < prevPosition? 48000 - prevPosition + position : position - prevPosition; 
		if(numSamples > 0)
		{
			float[] samples = new float[numSamples];
			// The samples are read from the controller's source clip, starting where the previous
			// read stopped.
			mControl.GetSampleReading().GetData(samples, prevPosition);
			prevPosition = position;
			WriteToClip(samples, numSamples);

		}

	}
	
	void Update () 
	{
		if(isRecord)
		{
			ReadFromMic();
		}
	}

	public AudioClip GetRecordClip()
	{
		return recordClip;
	}

	public void ClearRecordClip()
	{
		recordClip = null;
	}
}
