/*
 * Declares TetronimoAdd, a MonoBehaviour with no fields or methods.
 */
using Facebook.Unity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TetronimoAdd : MonoBehaviour
{
}
