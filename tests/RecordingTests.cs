using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class RecordingTests : GameTest, IDisposable
{
	/// <summary>
	/// There is one fresh directory per test instance, so Recording_*.wav finds only this test's
	/// file.
	/// </summary>
	readonly string dir = Path.Combine(Path.GetTempPath(), "rec-" + Guid.NewGuid()), home = Directory.GetCurrentDirectory();

	// Files are written to the current directory: a fresh one, removed with what was written
	public RecordingTests()
	{
		Directory.CreateDirectory(dir);
		Directory.SetCurrentDirectory(dir);
	}

	public new void Dispose()
	{
		// The current directory is moved back first, because on Windows a directory in use as the
		// current one cannot be deleted.
		Directory.SetCurrentDirectory(home);
		Directory.Delete(dir, true);
		base.Dispose();
	}

	// The 16-bit samples of a WAV file (channels interleaved), after checking its header
	static float[] ReadWav(string file, int rate = 48000, short channels = 1)
	{
		byte[] b = File.ReadAllBytes(file);
		// These are fixed offsets of the 44-byte PCM header: "RIFF" at 0, "WAVE" and "fmt " at 8,
		// "data" at 36.
		Assert.Equal("RIFFWAVEfmt data", System.Text.Encoding.ASCII.GetString(b, 0, 4) + System.Text.Encoding.ASCII.GetString(b, 8, 8) + System.Text.Encoding.ASCII.GetString(b, 36, 4));
		// Format code 1 (PCM) is at 20, the channel count at 22, and bits per sample at 34.
		Assert.Equal(new short[] { 1, channels, 16 }, new[] { BitConverter.ToInt16(b, 20), BitConverter.ToInt16(b, 22), BitConverter.ToInt16(b, 34) });
		Assert.Equal(rate, BitConverter.ToInt32(b, 24));
		// The data chunk size must equal everything after the 44-byte header.
		Assert.Equal(b.Length - 44, BitConverter.ToInt32(b, 40));
		// Each sample is a little-endian short, scaled by 1/32768 into [-1, 1).
		return Enumerable.Range(0, (b.Length - 44) / 2).Select(i => BitConverter.ToInt16(b, 44 + 2 * i) / 32768f).ToArray();
	}

	[Fact]
	public void RecordingWritesTrimmedWav()
	{
		// 0.1 s of silence (4800 samples) sits on either side of a 0.5 s, 440 Hz tone.
		float[] voice = new float[4800].Concat(Tone(440f, 0.5f, 0.5f)).Concat(new float[4800]).ToArray();
		MicrophoneFile(voice);
		var overlay = Make("RawMicCalibOverlay");
		overlay.AddComponent<GUITexture>().pixelInset = new Rect(0, 0, 100, 10);
		var recorder = Make("Recorder");
		recorder.AddComponent<MicRecordOutput>();
		overlay.SetActive(true);
		recorder.SetActive(true);
		Engine.Frame();
		recorder.SendMessage("BeginRecord");
		Run(0.4f);
		Assert.InRange(overlay.guiTexture.pixelInset.x, 30f, 40f);
		Run(0.6f);
		recorder.SendMessage("EndRecord");
		string file = Directory.GetFiles(dir, "Recording_*.wav").Single();
		// The tone's first sample is sin 0 = 0, so it is trimmed as silence too. The take starts
		// at 4801 and holds 24000 - 1 samples.
		float[] read = ReadWav(file), tone = voice.Skip(4801).Take(read.Length).ToArray();
		Assert.Equal(24000 - 1, read.Length);
		Assert.Equal(tone, read, (a, b) => Math.Abs(a - b) < 1e-4f);
		// a silent take: one silent sample is kept
		File.Delete(file);
		MicrophoneFile(new float[4800]);
		recorder.SendMessage("BeginRecord");
		Run(0.1f);
		recorder.SendMessage("EndRecord");
		Assert.DoesNotContain(Log, l => l.Contains("Exception"));
		Assert.Equal(new[] { 0f }, ReadWav(Directory.GetFiles(dir, "Recording_*.wav").Single()));
		// a stereo clip: every sample of its frames from the first sounding to the last, silent ones at each end trimmed
		float[] stereo = Enumerable.Range(0, 2000).Select(i => i / 2 < 100 || i / 2 >= 900 ? 0f : i % 2 == 0 ? (i / 2 - 100) / 1000f : (899 - i / 2) / 1000f).ToArray();
		var clip = AudioClip.Create("stereo", 1000, 2, 48000, false, false);
		clip.SetData(stereo, 0);
		WavOutput.SaveToFile("Stereo", clip);
		// Frames 100 and 899 each have one silent channel but are kept, since trimming goes by
		// whole frames: 800 frames, 1600 samples from sample 200.
		Assert.Equal(stereo.Skip(200).Take(1600), ReadWav("Stereo.wav", 48000, 2), (a, b) => Math.Abs(a - b) < 1e-4f);
	}

	static float Rms(AudioClip clip)
	{
		var d = new float[clip.samples];
		clip.GetData(d, 0);
		return Mathf.Sqrt(d.Sum(x => x * x) / d.Length);
	}

	int began; // the microphone's position when the take began: the input's index, in its first second

	// A recorder object beside the player's microphone, hearing a tone; it has been triggered once
	AudioRecorderObject TriggeredRecorder(int maxSeconds)
	{
		MicrophoneFile(Tone(377f, 5f, 0.5f)); // its phase differs at each frame: a take's first samples show when it began
		MicPlayer();
		var box = Make("Recorder");
		var recorder = box.AddComponent<AudioRecorderObject>();
		box.AddComponent<AudioSource>();
		box.GetComponent<MicAudioClipRecord>().MaxRecordTime = maxSeconds;
		recorder.PreRecordBG = Clip("pre", 0.2f);
		recorder.PostRecordBG = Clip("post", 0.2f);
		box.SetActive(true);
		Run(0.5f);
		box.SendMessage("OnObjectTriggered");
		// At most 30 frames are waited for the take to begin, so a recorder that never begins
		// fails the assertion instead of hanging.
		for (int i = 0; i < 30 && !Log.Contains("[Record]Begin"); i++) Engine.Frame();
		Assert.Contains("[Record]Begin", Log);
		began = Microphone.GetPosition(null);
		Run(0.8f);
		return recorder;
	}

	[Fact]
	public void RecorderRecordsThenPlaysBack()
	{
		var recorder = TriggeredRecorder(30);
		AudioSource[] sources = recorder.GetComponents<AudioSource>();
		recorder.SendMessage("OnObjectTriggered");
		Assert.Contains("[Record]End", Log);
		Assert.Equal(0.5f / Mathf.Sqrt(2f), Rms(sources[0].clip), 2);
		var start = new float[480];
		sources[0].clip.GetData(start, 0);
		// The first 480 samples (10 ms at 48 kHz) must match the tone from that index.
		Assert.Equal(Tone(377f, 5f, 0.5f).Skip(began).Take(480), start, (a, b) => Math.Abs(a - b) < 1e-4f);
		Run(0.5f);
		// Once recorded, nothing plays back until the next trigger.
		Assert.False(sources[0].isPlaying);
		recorder.SendMessage("OnObjectTriggered");
		Run(0.3f); // after the post-record sound
		Assert.True(sources[0].isPlaying);
		Assert.Same(recorder.RecordClip, sources[0].clip);
	}

	[Fact]
	public void RecordingStopsAtMaxRecordTime()
	{
		var recorder = TriggeredRecorder(1);
		Run(0.5f);
		Assert.Contains("[Record]End", Log);
		// MaxRecordTime 1 caps the clip at 48000 samples, one second at 48 kHz.
		Assert.Equal(48000, recorder.RecordClip.samples);
		Assert.Equal(0.5f / Mathf.Sqrt(2f), Rms(recorder.RecordClip), 2);
		recorder.SendMessage("OnObjectTriggered");
		Run(0.3f);
		Assert.True(recorder.audio.isPlaying);
	}

	// The player's microphone and a MicrophoneStream, half a second on
	static void Stream()
	{
		MicPlayer();
		var stream = Make("Stream");
		stream.AddComponent<AudioSource>();
		stream.AddComponent<MicrophoneStream>();
		stream.SetActive(true);
		Run(0.5f);
	}

	[Fact]
	public void StreamWaitsWithoutMicrophone()
	{
		Stream();
		Assert.Contains("[Microphone]No existing Microphone Attached.", Log);
		Assert.DoesNotContain(Log, l => l.Contains("Exception"));
	}

	[Fact]
	public void StreamKeysHAndJWriteWavAndSampleDump()
	{
		float[] voice = Tone(375f, 0.25f, 0.5f);
		voice[0] = 0.25f; // not trimmed off the start
		float[] rising = Enumerable.Range(0, 6 * 48000).Select(i => 0.1f + i / 480000f).ToArray(); // from 1 s on
		// 12000 voice samples plus 36000 zeros fill the first second, so rising begins at sample
		// 48000.
		MicrophoneFile(voice.Concat(new float[36000]).Concat(rising).ToArray());
		Stream();
		Input.SetKey(KeyCode.H, true);
		Engine.Frame();
		// the microphone's second so far: the voice, then silence trimmed off the end
		float[] read = ReadWav("Test.wav");
		Assert.Equal(voice.Take(read.Length), read, (a, b) => Math.Abs(a - b) < 1e-4f);
		// The 0.25 s voice is 12000 samples, and at most ten may go with the trimmed end.
		Assert.InRange(read.Length, 11990, 12000);
		// every sample of the clip as text, then the counts
		string[] dump = File.ReadAllLines("Test.txt");
		// The dump holds 48000 sample lines and one further line, then the counts at indices 48001
		// to 48003.
		Assert.Equal(48000 + 4, dump.Length);
		Assert.Equal(read, dump.Take(read.Length).Select(float.Parse), (a, b) => Math.Abs(a - b) < 1e-4f);
		Assert.Equal("Total Count : 48000", dump[48001]);
		int valid = int.Parse(dump[48002].Split(':')[1]), zero = int.Parse(dump[48003].Split(':')[1]);
		Assert.Equal(48000, valid + zero);
		// Valid counts samples that are non-zero as 16-bit. The rest of the second is zeros, so
		// only the voice adds to it.
		Assert.Equal(voice.Count(v => (short)(v * 32767) != 0), valid); // as 16-bit samples in the microphone's file
		// key J: the next five seconds, from where the microphone's ring (gone round once) stands
		Input.SetKey(KeyCode.H, false);
		Run(0.7f);
		Input.SetKey(KeyCode.J, true);
		Engine.Frame();
		// The position is taken in the frame J is pressed, which is where the five-second take
		// starts.
		int start = Microphone.GetPosition(null);
		Input.SetKey(KeyCode.J, false);
		// Running a little over five seconds ensures the whole take has been written.
		Run(5.05f);
		Assert.Equal(rising.Skip(start).Take(5 * 48000), ReadWav("TestWav.wav"), (a, b) => Math.Abs(a - b) < 1e-4f);
		Assert.Equal(5 * 48000 + 4, File.ReadAllLines("TestWav.txt").Length);
	}

	[Fact]
	public void FilteredClipPlaysOnSecondSource()
	{
		var box = Make("Filtered");
		AudioSource source = box.AddComponent<AudioSource>(), filtered = box.AddComponent<AudioSource>();
		source.clip = AudioClip.Create("mix", 48000, 1, 48000, false, false);
		source.clip.SetData(Tone(300f, 1f, 0.3f).Zip(Tone(4000f, 1f, 0.3f), (a, b) => a + b).ToArray(), 0);
		box.AddComponent<SoundFilterSystem>().NodeList = new[] {
			new SoundFilterNode { FilterType = SoundFilterType.Filter_LowPass, floatList = new[] { 1000f }, intList = new int[0] },
			new SoundFilterNode { FilterType = SoundFilterType.Filter_KeyChange, floatList = new float[0], intList = new[] { 12 } } };
		box.SetActive(true);
		Run(0.1f);
		Assert.True(source.mute);
		Assert.True(filtered.isPlaying);
		// The filtered part is 22050 samples: 44100 input samples raised 12 semitones come out
		// half as long.
		Assert.Equal(44100 / 2, filtered.clip.samples);
		// the low tone kept, an octave up
		var spectrum = new float[1024];
		filtered.GetSpectrumData(spectrum, 0, FFTWindow.BlackmanHarris);
		// 300 Hz an octave up is 600 Hz. The 4000 Hz tone is removed by the 1000 Hz low-pass.
		Assert.InRange(SoundAnalyser.AnalysePitchValue(spectrum, 0.002f), 590f, 610f);
		// the part plays through; then the next 44100 samples, filtered alike, and the last part destroyed
		AudioClip first = filtered.clip;
		Run(0.2f);
		Assert.Same(first, filtered.clip);
		Assert.InRange(filtered.timeSamples, 13000, 14400);
		Run(0.25f);
		// A destroyed Unity object compares equal to null while the C# reference is not null, so
		// Assert.Null would not see it.
		Assert.True(first == null);
		var next = new float[44100];
		source.clip.GetData(next, 44100);
		var played = new float[44100 / 2];
		filtered.clip.GetData(played, 0);
		Assert.Equal(SoundFilters.Sound_KeyChange(SoundFilters.Sound_LowPassFilter(next, 1000f, 48000), 12, 48000), played);
	}

	// The level of a tone after TestFilter's filter at 500 Hz
	static float TestFiltered(TestFilter.testFilter filter, float frequency)
	{
		var box = Make("Test");
		box.AddComponent<AudioSource>().clip = AudioClip.Create("tone", 44100, 1, 44100, false, false);
		// This clip runs at 44100 Hz, not 48000.
		box.audio.clip.SetData(Tone(frequency, 1f, 0.5f, 44100), 0);
		box.AddComponent<TestFilter>().filterTest = filter;
		box.SetActive(true);
		Engine.Frame();
		Assert.Equal("Filtered", box.audio.clip.name);
		return Rms(box.audio.clip);
	}

	[Fact]
	public void HighPassAndLowPassSplitAt500Hz()
	{
		// The unfiltered tone's RMS is 0.5 / √2 ≈ 0.354.
		float tone = 0.5f / Mathf.Sqrt(2f);
		Assert.InRange(TestFiltered(TestFilter.testFilter.Highpass, 5000f), 0.95f * tone, 1.01f * tone);
		// A 100 Hz tone keeps only 15 to 25% of its RMS through the high-pass.
		Assert.InRange(TestFiltered(TestFilter.testFilter.Highpass, 100f), 0.15f * tone, 0.25f * tone);
		Assert.InRange(TestFiltered(TestFilter.testFilter.Lowpass, 100f), 0.7f * tone, 1.01f * tone);
		Assert.InRange(TestFiltered(TestFilter.testFilter.Lowpass, 5000f), 0f, 0.01f * tone);
		Assert.Equal(tone, TestFiltered(TestFilter.testFilter.NoPass, 100f), 3);
	}
}
