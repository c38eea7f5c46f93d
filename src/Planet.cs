/*
 * Each frame moves toward x 4.5, 23 units below Floor, covering the fraction parameter of the
 * remaining gap.
 */
using UnityEngine;

public class Planet : MonoBehaviour {
	public Transform Floor;
	public float parameter = 0;

	void Start () {	

	}
	

	void Update () {
		if (transform.position.y != Floor.position.y - 23) {
			transform.position = Vector3.Lerp (transform.position, new Vector3 (4.5f, Floor.position.y-23, 0), parameter);

		}
	}
}
