using System;
using System.Collections.Generic;

using UnityEngine;

public class EchoLogic
{
    public EchoLogic()
    {
    }

    public static string ColorToHexString(Color c)
    {
        // Each channel is scaled to 0–255 and truncated, giving RRGGBBAA. For example, (1, 0.5, 0,
        // 1) gives FF7F00FF, because 127.5 becomes 127.
        return String.Format("{0:X2}{1:X2}{2:X2}{3:X2}", (int)(c.r * 255), (int)(c.g * 255), (int)(c.b * 255), (int)(c.a * 255));
    }

    private static EchoProfiler.Obj EchoAreaActivateProfile = EchoProfiler.Profile("EchoAreaActivate");

    /// <summary>
    /// Create an Echo at the specified source.
    /// </summary>
    /// <param name="src">Position to place new echo</param>
    /// <param name="range">Range of the new echo</param>
    /// <param name="color">Color of the new echo</param>
    public static void EchoAreaActivate(GameObject src, float range, Color color)
    {
        EchoAreaActivateProfile.Start();

        foreach (var reactor in EchoMgmt.ActiveReactors)
        {
            Vector3 diff = reactor.transform.position - src.transform.position;
            float dist = diff.magnitude;
            // echodrop activate check
            if (dist <= range && range != 0)
            {
                // The pulse range is the distance, not the echo's range, so farther reactors glow
                // longer. A zero range pulses nothing.
                reactor.CallForPulse(dist, color);
            }
        }
        EchoAreaActivateProfile.Stop();

    }

    public static GameObject CreateEchoTrail(EchoEmitter parent)
    {
        var go = new GameObject("EchoTrail");

        if(EchoMgmt.InstanceObj)
        go.transform.parent = EchoMgmt.InstanceObj.transform;

        go.transform.position = parent.transform.position;

        var trailEmitter = go.AddComponent<EchoEmitter>();

        trailEmitter.EchoColor = parent.EchoColor;

        trailEmitter.CreateTrails = false;
        trailEmitter.Type = EchoEmitter.EmitterType.TRAIL;
        // The trail copies the parent's intensity, colour and last range.
        trailEmitter.Intensity = trailEmitter._InGameParentIntensity = parent.Intensity;
        trailEmitter._InGameParentColor = parent.EchoColor;

        trailEmitter.IsEnvironmentSound = true;


        trailEmitter.Range = trailEmitter._InGameLastRange = parent._InGameLastRange;
        trailEmitter.OwnerID = parent.gameObject;
        return go;
    }

    // destry all overlapping trails

    // This helps save fill rate for overlay trails
    /// <summary>
    ///The Begining of Trail Optimisation.
    /// </summary>
    /// <param name="trails"></param> The Current Trail List
    // Makes use of the implemetation of trails
    public static void OptimiseTrails(EchoEmitter[] trails)
    {
        // Each unordered pair is checked once. Destroy waits until the frame ends, so a trail
        // marked here is still compared and may be marked again.
        for (int a = 0; a < trails.Length; a++)
        {
            for (int b = a + 1; b < trails.Length; b++)
            {
                EchoEmitter igA = trails[a];
                EchoEmitter igB = trails[b];

                float rA = igA.Range;
                float rB = igB.Range;
                Vector3 pA = igA.transform.position;
                Vector3 pB = igB.transform.position;
                float dist = Vector3.Distance(pA, pB);

                float iA = igA.Intensity;
                float iB = igB.Intensity;

                // overlaps B 
                if (rA > (dist + rB))
                {
                    // Here B lies wholly inside A; for example, rA 10, rB 3 and dist 5 give 10 >
                    // 8. B goes if it is no stronger.
                    if (iA >= iB)
                        GameObject.Destroy(igB.gameObject);
                }
                if (rB > (dist + rA))
                {
                    if (iB >= iA && iB >= iA)
                        GameObject.Destroy(igA.gameObject);
                }

                //// if simillar
                float similarDistMax = 1.0f;
                float similarIntMax = 0.01f;
                // For near-duplicates, the larger range stays; when ranges are equal, A goes.
                if (dist < similarDistMax & Mathf.Abs(iA - iB) < similarIntMax)
                {
                    // if A has a greater range destroy B
                    GameObject.Destroy(rA > rB ? igB.gameObject : igA.gameObject);
                }
            }
        }

    }


    /// <summary>
    /// Sphere AABB collision.
    /// </summary>
    /// <returns><c>true</c>, if AABB collision was spherebxed, <c>false</c> otherwise.</returns>
    /// <param name="spherepos">Position of the sphere</param>
    /// <param name="sphereradius">Radius of the sphere.</param>
    /// <param name="aabbpos">Aabbpos.</param>
    /// <param name="aabbsize">Aabbsize.</param>
    public static bool SphereAABBCollision(Vector3 spherepos, float sphereradius, Vector3 aabbpos, Vector3 aabbhalfsize)
    {
        // This is a per-axis test, so the sphere acts as a cube. A sphere at (1.9, 1.9, 0) with
        // radius 1, against half-size 1 at the origin, passes (1.9 < 2 on each axis) even though
        // the corner is 1.27 away. Exact touching gives false.
        Vector3 offset = spherepos - aabbpos;
        if (Mathf.Abs(offset.x) >= (sphereradius + aabbhalfsize.x))
            return false;
        if (Mathf.Abs(offset.y) >= (sphereradius + aabbhalfsize.y))
            return false;
        if (Mathf.Abs(offset.z) >= (sphereradius + aabbhalfsize.z))
            return false;
        return true;
    }
}
