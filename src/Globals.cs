/*
 * Keeps game-wide state in static fields that other scripts read and write. On Awake it restores
 * best score, FX, Music, Vibration and NoAdd from PlayerPrefs; FX, Music and Vibration default to
 * 1 and the rest to 0. When Music is 1 it starts the AudioSource on the same GameObject, so that
 * component must be present. On quit it asks the Game component, reached through Link, to save.
 */
using UnityEngine;

public class Globals : MonoBehaviour {
	public static int currentScore = 0;
	public static int bestScore = 0;
	public static bool Paused = false;
	public static bool GameIsOver = false;
	public static bool OnMenu = true;
	public static bool OnGrid = false;
	public static bool OnTetronimo = false;
	public static bool CheckInput = true;
	public static bool GhostIsDown = false;
	public static bool NewBest = false;
	public static bool ISRestart = false;
	public static bool IsFallAnimation = false;
	public static bool AddIsRequested = false;

	public static int FloorY = 0;

	public static int NoAdd = 0;
	public static int NoAdd_Forever = 0;
	public static int NoAdd_Week = 0;
	public static int NoAdd_Month = 0;

	public static int AddTetrProbability = 0;

	public static int FX = 1;
	public static int Music = 1;
	public static int Vibration = 1;


	void Awake(){
		LoadGame ();
	}
	public void LoadGame()
	{
		if(PlayerPrefs.HasKey("bestScore"))
		{
			bestScore = PlayerPrefs.GetInt("bestScore");
		}
		else
		{
			bestScore = 0;
		}  
		if(PlayerPrefs.HasKey("FX"))
		{
			FX = PlayerPrefs.GetInt("FX");
		}
		else
		{
			FX = 1;
		}  
		if(PlayerPrefs.HasKey("Music"))
		{
			Music = PlayerPrefs.GetInt("Music");
		}
		else
		{
			Music = 1;
		}  
		if(PlayerPrefs.HasKey("Vibration"))
		{
			Vibration = PlayerPrefs.GetInt("Vibration");
		}
		else
		{
			Vibration = 1;
		}    
		if(PlayerPrefs.HasKey("NoAdd"))
		{
			NoAdd = PlayerPrefs.GetInt("NoAdd");
		}
		else
		{
			NoAdd = 0;
		}             

		if (Music == 1) {
			gameObject.GetComponent<AudioSource> ().Play ();
		}
	}
	/// <summary>
	/// Link.Game_ is assigned in Link.Awake, so saving here depends on that Awake having run
	/// earlier in the session.
	/// </summary>
	void OnApplicationQuit()
	{
		//если игрок выходит из приложения, то игра сохраняется "принудительно"
		Link.Game_.SaveGame ();
	}

}
