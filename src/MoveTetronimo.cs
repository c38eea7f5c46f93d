/*
 * On Start it copies the rotation of the object tagged currentActive. Then, every frame, it shifts
 * itself so no child sits left of x 0, right of x 9 or below y 0.
 */
using UnityEngine;

public class MoveTetronimo : MonoBehaviour {
	GameObject currentActive;

	void Start () {
		currentActive = GameObject.FindGameObjectWithTag ("currentActive");
		gameObject.transform.rotation = currentActive.transform.rotation;
	}

	void Update () {
		ProtectMove ();
	}

	/// <summary>
	/// Moves the parent by each child's overshoot; for example, a child at x 10.5 moves the parent
	/// 1.5 to the left. Children are checked in turn against the already shifted position.
	/// </summary>
	void ProtectMove()
	{
		foreach (Transform child in gameObject.transform) {
			if (child.transform.position.x < 0) {
				gameObject.transform.position = new Vector2 (gameObject.transform.position.x - child.transform.position.x, gameObject.transform.position.y);
			}
			if (child.transform.position.x > 9) {
				gameObject.transform.position = new Vector2 (gameObject.transform.position.x - (child.transform.position.x - 9), gameObject.transform.position.y);
			}
			if (child.transform.position.y < 0) {
				gameObject.transform.position = new Vector2 (gameObject.transform.position.x, gameObject.transform.position.y - child.transform.position.y);
			}
		}
	}
}
