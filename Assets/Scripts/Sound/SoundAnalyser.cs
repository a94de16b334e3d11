using UnityEngine;
using System.Text;
using System.IO;

// clip samples per sec = 44100 x stereo (since sound samples are stereo)
//  if original sound sample rate is 44100, Fmax = half the sampling rate = 22KHz
//  A spectrum has a fixed number of bins (samples), so as sampleRate increases, the frequency
//      resolution decreases since it must cover a greater frequency span.
//  As sampleRate increases, the frequency resolution decreases. BUT more pre-existing
//      samples available for analysis, as well as less aliasing.

// If you sample at 128, and get the full, 22 kHz spread, with an fs of 45 kHz
// Then each bin will represent a dF of 45k/128, = 352 Hz, or 22k/64 = 352 Hz. This is the resolution.

// What determines the maximum frequency that can be represented in the frequency spectrum?
// Answer is the sampling rate, since Mag spectrum is from 0 to fs/2. So if fs = 48kHz, spectrum spans till 24khz.

public class SoundAnalyser 
{     
    /// <summary>
    /// Returns the root mean square of all values passed in. An empty array gives 0/0, which is
    /// NaN.
    /// </summary>
    public static float AnalyseDecibelLevel(float[] samples, float rmsminValue)
    {        
        float rms = 0.0f;
        int channel_samples = samples.Length;
        for (int i = 0; i < channel_samples; ++i)
        {
            rms += samples[i] * samples[i];
        }
        float currentRMS = Mathf.Sqrt(rms / channel_samples);

        return currentRMS;
    }

    /// <summary>
    /// Picks the strongest bin above SpectrumThreshold; ties keep the lowest index. If no bin
    /// passes, maxN stays 0 and the result is 0 Hz.
    /// </summary>
    public static float AnalysePitchValue(float[] spectrum, float SpectrumThreshold)
    {
        float maxV = 0.0f;
        int maxN = 0;
        int N = spectrum.Length;
        for (int i = 0; i < N; i++) // find max 
        {
            if (spectrum[i] > maxV && spectrum[i] > SpectrumThreshold)
            {
                maxV = spectrum[i];
                maxN = i; // maxN is the index of max 
            }
        }
        float freqN = maxN; // pass the index to a float variable 
        // The neighbour ratios move the index toward the louder side. A peak in the first or last
        // bin is not refined, because one neighbour is missing.
        if (maxN > 0 && maxN < N - 1)
        { // interpolate index using neighbours
            float dL = spectrum[maxN - 1] / spectrum[maxN];
            float dR = spectrum[maxN + 1] / spectrum[maxN];
            freqN += 0.5f * (dR * dR - dL * dL);
        }

        // Assumes the bins span 0 to 24 kHz, a 48 kHz sample rate. Example: N = 1024 and index 100
        // give 100*24000/1024 = 2343.75 Hz.
        float pitchValue = freqN * 24000f / N; // convert index to frequency

        return pitchValue;
    }

    // Function to dump all the audio samples from the sound to text file - to allow you to do analysis on it in matlab
    public static void WriteClipSamplesToFile(AudioClip clip, string filename)
    {
        // Data is interleaved, one float per channel per frame, so a stereo clip needs twice
        // clip.samples.
        float[] samples = new float[clip.samples * clip.channels];
        clip.GetData(samples, 0);

        // FileMode.Create overwrites an existing file of that name.
        FileStream fileStream = new FileStream(filename, FileMode.Create);
        byte[] endOfLineBytes = System.Text.Encoding.ASCII.GetBytes(System.Environment.NewLine);
        int validcount = 0;
        int zerocount = 0;
        for (int i = 0; i < samples.Length; i++)
        {
            if (samples[i] == 0)
                zerocount ++;
            else
                validcount ++;

            // Convert.ToString uses the current culture, so the decimal separator follows the
            // system locale. ASCII gives one byte per character, so the string length equals the
            // byte count.
            string lineForThisSample = System.Convert.ToString(samples[i]);
            byte[] lineBytes = System.Text.Encoding.ASCII.GetBytes(lineForThisSample);
            fileStream.Write(lineBytes, 0, lineForThisSample.Length);
            fileStream.Write(endOfLineBytes, 0, endOfLineBytes.Length);
        }

        // A blank line separates the samples from the three count lines.
        fileStream.Write(endOfLineBytes, 0, endOfLineBytes.Length);
        byte[] remarkLine1Bytes = System.Text.Encoding.ASCII.GetBytes("Total Count : " + samples.Length);
        fileStream.Write(remarkLine1Bytes, 0, remarkLine1Bytes.Length);
        fileStream.Write(endOfLineBytes, 0, endOfLineBytes.Length);

        byte[] remarkLine2Bytes = System.Text.Encoding.ASCII.GetBytes("Valid Count : " + validcount);
        fileStream.Write(remarkLine2Bytes, 0, remarkLine2Bytes.Length);
        fileStream.Write(endOfLineBytes, 0, endOfLineBytes.Length);

        byte[] remarkLine3Bytes = System.Text.Encoding.ASCII.GetBytes("Zero Count : " + zerocount);
        fileStream.Write(remarkLine3Bytes, 0, remarkLine3Bytes.Length);
        fileStream.Write(endOfLineBytes, 0, endOfLineBytes.Length);

        fileStream.Close();
    }
}
