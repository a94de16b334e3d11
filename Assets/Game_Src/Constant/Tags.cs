/*
 * Shared string constants that other code uses as names: scene tags, four tilde-prefixed names,
 * and, in the PlayerPrefs group, keys for a checkpoint's X, Y and Z position, Y rotation and map
 * name.
 */
using UnityEngine;

public class Tags {
	//Global Used-for-Reference tag names
	public const string EchoEmitter = "EchoEmitter";
	
	public const string Player = "Player";
	public const string Enemy = "Enemy";
	
	public const string MainCamera = "MainCamera";
	
	public const string RedBackground = "~Red";
	public const string WinBackground = "~Win";
	public const string BlackScreen = "~BlackScreen";
	public const string BlackRender = "~BlackRender";
	
	//PlayerPrefs Tags
	public const string Checkpoint = "Checkpoint";
	/// <summary>
	/// Each axis has its own key because a PlayerPrefs entry holds a single value.
	/// </summary>
	public const string CheckpointX = "CheckpointX";
	public const string CheckpointY = "CheckpointY";
	public const string CheckpointZ = "CheckpointZ";
	public const string CheckpointRY = "CheckpointRY";
	public const string CheckpointMapName = "CheckpointMapName";
}
