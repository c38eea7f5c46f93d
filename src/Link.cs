/*
 * Awake copies inspector references into static fields, so other scripts reach the Data, CanvasUI,
 * Game and AddManager components and the two audio sources as Link.Name_. Those statics stay null
 * until this Awake runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class Link : MonoBehaviour {
	public GameObject Data; 
	public static Data Data_;

	public GameObject CanvasUI;
	public static CanvasUI CanvasUI_;

	public GameObject Game;
	public static Game Game_;

	public GameObject AddManager;
	public static AddManager AddManager_;

	public AudioSource SourceFX;
	public static AudioSource SourceFX_;

	public AudioSource SourceTap;
	public static AudioSource SourceTap_;



	void Awake()
	{
		Data_ = Data.GetComponent<Data> ();
		AddManager_ = AddManager.GetComponent<AddManager> ();
		CanvasUI_ = CanvasUI.GetComponent<CanvasUI> ();
		Game_ = Game.GetComponent<Game> ();
		SourceFX_ = SourceFX;
		SourceTap_ = SourceTap;

	}
}
