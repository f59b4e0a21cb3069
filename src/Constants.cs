/*
 * Shared game values: a whole-second timestamp from a fixed local-time epoch, a cached unit
 * vector, and video reward tuning.
 */
using System;
using UnityEngine;

public static class Constants {
	
	static public long Timestamp {
		get {
			TimeSpan diff = System.DateTime.Now - new System.DateTime(2000, 1, 1);
			return (long)diff.TotalSeconds;
		}
	}
	
	static public readonly Vector3 Vector3One = Vector3.one;

	/// <summary>
	/// Four hours, in seconds.
	/// </summary>
	static public long TimeToDoubleCoinsAfterVideo = 4 * 3600;
	static public float DoublerForParkVideo = 1.5f;

}
