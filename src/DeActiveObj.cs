/*
 * Deactivates the GameObject it is attached to whenever DeActive is called.
 */
using UnityEngine;

public class DeActiveObj : MonoBehaviour
{
    public void DeActive()
    {
        this.gameObject.SetActive(false);
    }
}
