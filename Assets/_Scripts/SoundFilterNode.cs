/*
 * Holds one sound filter's serialized type and float and int parameters; the NonSerialized fields
 * are not saved.
 */
using UnityEngine;
using System;

[System.Serializable]
public class SoundFilterNode
{
    [NonSerialized]
    public bool firstrun = true;
    public SoundFilterType FilterType;
    [NonSerialized]
    public SoundFilterType PrevFilterType;
    [NonSerialized]
    public bool FoldoutProperties = false;
    public float[] floatList;
    public int[] intList;
}
