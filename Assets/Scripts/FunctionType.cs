/*
 * Lists three function targets: self, child, or another object.
 */
using UnityEngine;

public enum FunctionType
{
    OnSelf = 0,
    OnChild = 1,
    ToOtherObject = 2,
}
