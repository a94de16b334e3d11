using UnityEngine;
using System.Collections.Generic;
using System.IO;

/*
 * Handles saving to the file
 * 
 * 
 */ 

public static class WavOutput{

    const int HEADER_SIZE = 44;

    public static void SaveToFile(string file, AudioClip clip) {
        // Only exact zeros are trimmed from both ends, since the test is Abs > 0.
        clip = TrimSilence(clip, 0f);
	
		// Make sure the file ends with wav
		if (!file.ToLower().EndsWith(".wav")) {
			// The extension check ignores case, so a name ending in .WAV is kept as it is.
			file += ".wav";
		}
		
		Debug.Log("[WavOutpout]Save to filepath : " + file);
		
		// Create the file stream
		var stream = new FileStream(file, FileMode.Create);

		// Write the header
		WriteWavHeader(stream, clip);
		
		// Write the data
		WriteClipToFile(stream, clip);
			
		// Close
		stream.Close();
	}
	
	private static void WriteClipToFile(FileStream file, AudioClip clip) {
		// Get the data
		var samples = new float[clip.samples * clip.channels];

        clip.GetData(samples, 0);
		
		// Convert to in-16 bit
		var maxConversion = 32767f;
	    // Each float in -1..1 is scaled to a signed 16-bit value, so 1.0 becomes 32767.
	    // BitConverter follows the machine byte order, while WAV fields are little-endian.
	    for(int i=0; i<samples.Length; i++) {
			// Convert the sample to an int16
	        short shortSample = (short)(samples[i] * maxConversion);
			
			// Write the bytes
			var bytes = System.BitConverter.GetBytes(shortSample);
			
			file.Write(bytes, 0, 2);
	    }
	}
	
	/// <summary>
	/// Writes the 44-byte PCM header; the byte counts written here must add up to HEADER_SIZE.
	/// </summary>
	private static void WriteWavHeader(FileStream file, AudioClip clip) {
		
		// Go to the begining
		file.Seek(0, SeekOrigin.Begin);
		
		// Write RIFF
		var riff = System.Text.Encoding.UTF8.GetBytes("RIFF");
		file.Write(riff, 0, 4);
		
		// Write the file size
		var fileSize = (uint)(HEADER_SIZE - 8 + clip.samples * clip.channels * 2);
		// The RIFF size leaves out the 8 bytes of "RIFF" and this field. Example: 1000 stereo
		// frames give 4000 data bytes and 4036 here.
		var fileSizeBytes = System.BitConverter.GetBytes(fileSize);
		file.Write(fileSizeBytes, 0, 4);
		
		// Write WAVE
		var wave = System.Text.Encoding.UTF8.GetBytes("WAVE");
		file.Write(wave, 0, 4);
		
		// Write fmt
		var fmt = System.Text.Encoding.UTF8.GetBytes("fmt ");
		file.Write(fmt, 0, 4);
		
		// Write format chunk size
		var fmtChunkSize = (uint)16;
		var fmtChunkSizeBytes = System.BitConverter.GetBytes(fmtChunkSize);
		// 16 is the fmt chunk size for plain PCM, and format 1 below means uncompressed PCM.
		file.Write(fmtChunkSizeBytes, 0, 4);

		// Write audio format
		var audioFormat = (ushort)1;
		var audioFormatBytes = System.BitConverter.GetBytes(audioFormat);
		file.Write(audioFormatBytes, 0, 2);

		// Write num of channels
		var numChannels = (ushort)clip.channels;
		var numChannelFormatBytes = System.BitConverter.GetBytes(numChannels);
		file.Write(numChannelFormatBytes, 0, 2);
				
		// Write sample rate
		var sampleRate = (uint)clip.frequency;
		var sampleRateBytes = System.BitConverter.GetBytes(sampleRate);
		file.Write(sampleRateBytes, 0, 4);
		
		// Write byte rate
		var bitsPerSample = (ushort)16;
		// Example: 44100 Hz stereo at 16 bits gives 176400 bytes per second and a block align of
		// 4.
		var byteRate = (uint)(sampleRate * numChannels * (bitsPerSample / 8));
		var byteRateBytes = System.BitConverter.GetBytes(byteRate);
		file.Write(byteRateBytes, 0, 4);
		
		// Write block align
		var blockAlign = (ushort)(numChannels * (bitsPerSample / 8));
		var blockAlignBytes = System.BitConverter.GetBytes(blockAlign);
		file.Write(blockAlignBytes, 0, 2);

		// Write bits per sample
		var bitsPerSampleBytes = System.BitConverter.GetBytes(bitsPerSample);
		file.Write(bitsPerSampleBytes, 0, 2);
		
		// Write the data chunk header
		var data = System.Text.Encoding.UTF8.GetBytes("data");
		file.Write(data, 0, 4);
		
		// Write data size
		var dataSize = (uint)(clip.samples * clip.channels * 2);
		// Counts the sample bytes only; WriteClipToFile writes exactly this many.
		var dataSizeBytes = System.BitConverter.GetBytes(dataSize);
		file.Write(dataSizeBytes, 0, 4);
		
	}
	public static AudioClip TrimSilence(AudioClip clip, float min) {
        var samples = new float[clip.samples * clip.channels];

        clip.GetData(samples, 0);

        return TrimSilence(new List<float>(samples), min, clip.channels, clip.frequency);
    }

    public static AudioClip TrimSilence(List<float> samples, float min, int channels, int hz) {
        return TrimSilence(samples, min, channels, hz, false, false);
    }

    /// <summary>
    /// Trims leading and trailing samples whose magnitude is at most min. Cuts fall on whole
    /// frames, so the channels stay interleaved.
    /// </summary>
    public static AudioClip TrimSilence(List<float> samples, float min, int channels, int hz, bool _3D, bool stream) {
        int i;
        //loop till something > min
        for (i = 0; i < samples.Count; i++) {
            if (Mathf.Abs(samples[i]) > min) {
                break;
            }
        }

        //RemoveRange(start, end-start)
        samples.RemoveRange(0, Mathf.Min(i - i % channels, samples.Count - channels)); // whole frames; a silent clip keeps one (a clip can't be empty)
        i = samples.Count - 1;
        
        //loop backwards till something > min
        for (; i > 0; i--) {
            if (Mathf.Abs(samples[i]) > min) {
                break;
            }
        }
        //same stuff
        i += channels - 1 - i % channels; // to the end of its frame
        // Example with 2 channels: a last loud sample at 4 or at 5 sets i to 5, which keeps
        // samples 0..5.
        samples.RemoveRange(i + 1, samples.Count - i - 1);

        //create new clip
        var clip = AudioClip.Create("TempClip", samples.Count / channels, channels, hz, _3D, stream);

        clip.SetData(samples.ToArray(), 0);
        
        return clip;
    }

}
