using UnityEngine;

/// <summary>
/// Explicit values keep serialized trigger actions stable when members are added.
/// </summary>
public enum ReverbTriggerAction
{
	ReverbTrigger_Add = 0,
	ReverbTrigger_Modify = 1,
	ReverbTrigger_Remove = 2
}
