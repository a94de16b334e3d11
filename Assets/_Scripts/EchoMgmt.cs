/*
 * Static registries for echo emitters, all reactors and online reactors, plus the scene's
 * EchoManager instance. TrailDecayIntensityToTime maps an intensity to a decay time through a
 * precomputed lookup table.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;




/// <summary>
/// A util class for managing EchoLocate.
/// </summary>
public class EchoMgmt
{
    public	static	GameObject				InstanceObj;
    public static List<EchoEmitter> Emitters = new List<EchoEmitter>();
    public static List<EchoLocateReactive> Reactors = new List<EchoLocateReactive>();

    public static List<EchoLocateReactive> ActiveReactors = new List<EchoLocateReactive>();
    public static EchoManager Instance;

    public static void Register(EchoEmitter e)
    {

        Emitters.Add(e);
    }

    public static void Deregister(EchoEmitter e)
    {
        Emitters.Remove(e);
    }

    public static float TrailIntDecayTotalTime;

    public static float[] TrailIntensityToTimeCache;

    public static float TrailDecayIntensityToTime(float intensity)
    {
        if (intensity < 0 || intensity > 1 || float.IsNaN(intensity))
            Debug.LogWarning("TrailDecay IntensityToTime OutOfRange:" + intensity);
        // NaN is treated as full intensity, and other values are clamped to 0–1.
        intensity = float.IsNaN(intensity) ? 1 : intensity;
        intensity = Mathf.Max(0, Mathf.Min(1, intensity));
        var length = TrailIntensityToTimeCache.Length;
        // Truncates toward zero: with 101 cache entries, intensity 0.5 gives index 50 and 0.999
        // gives 99.
        var id = (int)(intensity * (length - 1));
        if (id >= length || id < 0)
            Debug.LogWarning("TrailDecay IntensityToTime array OutOfRange:" + id + "," + intensity);
        id = Mathf.Min(length - 1, Mathf.Max(0, id));

        // The cache must hold at least one entry, or the clamped index is -1.
        return TrailIntensityToTimeCache[id];
    }
}
