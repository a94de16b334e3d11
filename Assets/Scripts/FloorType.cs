/*
 * Names two floor kinds, rock and wood, numbered 0 and 1.
 */
using UnityEngine;

public enum FloorType
{
    FLOOR_ROCK = 0,
    FLOOR_WOOD = 1
}
