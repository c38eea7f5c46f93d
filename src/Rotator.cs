/*
 * Turns by Speed degrees about the z axis each frame, so the turning rate depends on frame rate.
 */
using UnityEngine;

public class Rotator : MonoBehaviour {
	public float Speed;

	void Update () {	
		transform.Rotate(new Vector3(0,0,Speed));	
	}
}
