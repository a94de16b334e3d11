/*
 * Enumerates eight surface materials with fixed integer values from 0 to 7.
 */
using UnityEngine;

[System.Serializable] //add to inspector
public enum MaterialType
{
    MAT_ROCK = 0,
    MAT_WOOD = 1,
    MAT_CASTLE = 2,
    MAT_CAVE = 3,
    MAT_GLASS_SHARDS = 4,
    MAT_METAL_STAIRS = 5,
    MAT_METAL_FLOOR = 6,
    MAT_METAL_VENTS = 7
}
