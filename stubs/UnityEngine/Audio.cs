// Stand-in for the Unity engine's audio: clips hold real samples, sources play them for their length, and the
// one microphone reads a 16-bit PCM WAV file named by the MICROPHONE_WAV environment variable. No sound is
// made. Not Unity itself. See README.md.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		[NonSerialized] float[] data = new float[0];
		public int samples { get; private set; }
		public int channels { get; private set; }
		public int frequency { get; private set; }
		public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream)
		{
			if (lengthSamples <= 0) throw new ArgumentException("Length of created clip must be larger than 0");
			return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, data = new float[lengthSamples * channels] };
		}

		// Offsets are in samples; reading or writing past the end wraps round to the start, as in Unity.
		public bool SetData(float[] values, int offsetSamples)
		{
			if (data.Length == 0) return false;
			for (int i = 0; i < values.Length; i++) data[Wrap(offsetSamples * channels + i)] = values[i];
			return true;
		}
		public bool GetData(float[] values, int offsetSamples)
		{
			if (data.Length == 0) return false;
			for (int i = 0; i < values.Length; i++) values[i] = data[Wrap(offsetSamples * channels + i)];
			return true;
		}
		int Wrap(int i) { i %= data.Length; return i < 0 ? i + data.Length : i; }
	}

	public enum FFTWindow { Rectangular, Triangle, Hamming, Hanning, Blackman, BlackmanHarris }

	public class AudioSource : Behaviour
	{
		AudioClip current;
		[NonSerialized] double position;
		[NonSerialized] bool playing;
		float vol = 1f;
		public bool mute, loop, playOnAwake = true;

		public AudioClip clip { get { return current; } set { current = value; playing = false; position = 0; } }
		public float volume { get { return vol; } set { vol = Mathf.Clamp01(value); } }
		public bool isPlaying { get { return playing; } }
		public int timeSamples { get { return (int)position; } set { position = value; } }

		public void Play() { if (current != null && current.samples > 0) { playing = true; position = 0; } }
		public void Stop() { playing = false; position = 0; }

		void Start() { if (playOnAwake && current != null && !playing) Play(); }
		void Update()
		{
			if (!playing) return;
			position += Time.unscaledDeltaTime * current.frequency;
			if (position < current.samples) return;
			if (loop) position %= current.samples;
			else { playing = false; position = 0; }
		}

		// The last samples played, up to the play position, times the volume.
		public void GetOutputData(float[] samples, int channel)
		{
			Array.Clear(samples, 0, samples.Length);
			if (current == null || !playing) return;
			var all = new float[samples.Length * current.channels];
			current.GetData(all, timeSamples - samples.Length);
			for (int i = 0; i < samples.Length; i++) samples[i] = all[i * current.channels + Math.Min(channel, current.channels - 1)] * vol;
		}

		// Magnitudes of the windowed FFT of the last 2n output samples: n bins from 0 Hz to half the clip's rate,
		// as FftSharp scales them (2|X|/N): a sine of amplitude a peaks near a times the window's gain, 0..1 as in Unity.
		public void GetSpectrumData(float[] samples, int channel, FFTWindow window)
		{
			// This stub checks no length, unlike Unity, which asks for a power of two from 64 to
			// 8192.
			int n = samples.Length;
			var output = new float[2 * n];
			GetOutputData(output, channel);
			double[] w = Window(window, 2 * n);
			var signal = new double[2 * n];
			for (int i = 0; i < signal.Length; i++) signal[i] = output[i] * w[i];
			double[] magnitude = FftSharp.FFT.Magnitude(FftSharp.FFT.Forward(signal), false);
			for (int i = 0; i < n; i++) samples[i] = (float)magnitude[i];
		}

		static double[] Window(FFTWindow window, int size)
		{
			switch (window)
			{
				case FFTWindow.Triangle: return new FftSharp.Windows.Bartlett().Create(size);
				case FFTWindow.Hamming: return new FftSharp.Windows.Hamming().Create(size);
				case FFTWindow.Hanning: return new FftSharp.Windows.Hanning().Create(size);
				case FFTWindow.Blackman: return new FftSharp.Windows.Blackman().Create(size);
				case FFTWindow.BlackmanHarris:
					return Enumerable.Range(0, size).Select(i => 0.35875 - 0.48829 * Math.Cos(2 * Math.PI * i / (size - 1))
						+ 0.14128 * Math.Cos(4 * Math.PI * i / (size - 1)) - 0.01168 * Math.Cos(6 * Math.PI * i / (size - 1))).ToArray();
				default: return new FftSharp.Windows.Rectangular().Create(size);
			}
		}
	}

	public static class Microphone
	{
		public const string Setting = "MICROPHONE_WAV";
		static AudioClip recording;
		static float[] voice;
		static bool looping;
		static long written;
		static double elapsed;
		static int position;

		static string File { get { string f = Environment.GetEnvironmentVariable(Setting); return !string.IsNullOrEmpty(f) && System.IO.File.Exists(f) ? f : null; } }
		public static string[] devices { get { return File == null ? new string[0] : new[] { "WAV file " + Path.GetFileName(File) }; } }

		// Records the WAV file (resampled to the frequency asked for) into the clip as time passes; the device
		// hands over its first 10 ms at once, so the position is past 0 as soon as it starts.
		public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
		{
			// deviceName is ignored here, as in GetPosition and End; Unity records from the named
			// device, or from the default one for null or empty.
			if (File == null) { Debug.LogError("Microphone: no device (set " + Setting + " to a WAV file)"); return null; }
			voice = ReadWav(File, frequency);
			recording = AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false, false);
			looping = loop;
			written = 0; elapsed = 0; position = 0;
			Record(frequency / 100);
			return recording;
		}
		public static int GetPosition(string deviceName) { return recording != null ? position : 0; }
		public static void End(string deviceName) { recording = null; }

		internal static void Advance(float dt)
		{
			if (recording == null) return;
			elapsed += dt;
			Record((int)(elapsed * recording.frequency) + recording.frequency / 100 - written);
		}

		static void Record(long count)
		{
			if (count <= 0) return;
			if (!looping) count = Math.Min(count, recording.samples - position);
			var block = new float[count];
			for (long i = 0; i < count; i++) block[i] = written + i < voice.Length ? voice[written + i] : 0f;
			recording.SetData(block, position);
			written += count;
			position = (int)((position + count) % recording.samples);
			if (!looping && written >= recording.samples) { position = recording.samples; recording = null; }
		}

		static float[] ReadWav(string file, int frequency)
		{
			byte[] b = System.IO.File.ReadAllBytes(file);
			int channels = 1, rate = frequency, bits = 16, at = 12;
			while (at + 8 <= b.Length)
			{
				string id = System.Text.Encoding.ASCII.GetString(b, at, 4);
				int size = BitConverter.ToInt32(b, at + 4);
				if (id == "fmt ") { channels = BitConverter.ToInt16(b, at + 10); rate = BitConverter.ToInt32(b, at + 12); bits = BitConverter.ToInt16(b, at + 22); }
				if (id == "data")
				{
					if (bits != 16) throw new InvalidDataException(file + " is not 16-bit PCM");
					int frames = Math.Min(size, b.Length - at - 8) / (2 * channels);
					var mono = new float[frames];
					for (int i = 0; i < frames; i++)
						for (int c = 0; c < channels; c++) mono[i] += BitConverter.ToInt16(b, at + 8 + (i * channels + c) * 2) / 32768f / channels;
					var result = new float[(int)((long)frames * frequency / rate)];
					for (int i = 0; i < result.Length; i++)
					{
						double src = (double)i * rate / frequency;
						int j = (int)src; float f = (float)(src - j);
						result[i] = mono[j] * (1 - f) + (j + 1 < frames ? mono[j + 1] : 0f) * f;
					}
					return result;
				}
				at += 8 + size + (size & 1);
			}
			throw new InvalidDataException(file + " has no data chunk");
		}
	}

	public enum AudioReverbPreset { Off = 0, Room = 2, Cave = 9 }

	public class AudioReverbZone : Behaviour
	{
		public float minDistance = 10f, maxDistance = 15f;
		public AudioReverbPreset reverbPreset;
	}
}
