/*
 * Holds values set in the inspector, such as fall tuning, line rewards, audio clips, piece colours
 * and UI sprites, and has no logic of its own. Other scripts read it through Link.Data_.
 */
using Homebrew;
using UnityEngine;

public class Data : MonoBehaviour
{
    public float FallSpeed;
    public float Acceleration;

    public int AddTetronimoProbability;

    [Foldout("НАГРАДЫ", true)]
    public int scoreOneLine;
    public int scoreTwoLine;
    public int scoreThreeLine;
    public int scoreFourLine;
    public int individualScore; 

    [Foldout("ЗВУКИ", true)]
    public AudioClip MenuMusic;
    public AudioClip GameMusic;
    public AudioClip rotateSound;
    public AudioClip landingSound;
    public AudioClip landingFloorSound;
    public AudioClip deleteSound;
    public AudioClip inSound;
    public AudioClip outSound;
    public AudioClip loseSound;
    public AudioClip FloorUpTickSound;
    public AudioClip FloorUpSound;

    [Foldout("ЦВЕТА", true)]
    public Color[] tetronimoColor;

    [Foldout("СПРАЙТЫ", true)]
    public Sprite[] Borders;
    /// <summary>
    /// CanvasUI uses index 0 for an enabled option and index 1 for a disabled one.
    /// </summary>
    public Sprite[] ButtonImage;
    public Sprite[] ButtonShopEnter;
    public Sprite[] ButtonShopEnterLong;
    
}
