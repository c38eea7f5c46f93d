/*
 * Drives the menu, settings, shop, pause and game-over panels from UI button handlers, reading and
 * writing the shared static flags in Globals and reaching the game, ad and data objects through
 * Link. A panel is hidden by setting an out-trigger on its Animator, and the next panel is then
 * activated. The Back handlers choose which panel to show again from the Paused and GameOver
 * flags, so those flags must already be right when a settings or shop panel opens. Starting a game
 * clears the field, restarts the floor-rise coroutine and fades the music in. Leaving to the menu
 * or replaying reloads the active scene after a short realtime delay, and Globals.ISRestart tells
 * Start whether to skip the main menu.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
public class CanvasUI : MonoBehaviour
{
    public GameObject Menu, Setting, Pause, Shop, CanvasHUD, GameOver, ComboText, RewardedVideoButton, ShopButton;
    public Button FxButton, MusicButton, VibrationButton, PauseButton;
    public string url;
    public Text GameOverTextBest,GameOverTextCurrent, MenuText, PauseText;
    /// <summary>
    /// These are re-read from the panel objects in Start, which replaces any value set in the
    /// inspector.
    /// </summary>
    public Animator MenuAnim, SettingAnim, PauseAnim, GameOverAnim, ShopAnim;
    /// <summary>
    /// Holds the first four children of the object tagged Particles. Start fills it, and
    /// ParticleEmissionOff reads it.
    /// </summary>
    private Transform[] Particles = new Transform[4];

    private void Start()
    {

        // The scene must contain an object with this tag that has at least four children, or this
        // lookup and the GetChild calls below fail.
        GameObject Particle = GameObject.FindGameObjectWithTag("Particles");
        for (int i = 0; i < 4; i++)
        {
            Particles[i] = Particle.transform.GetChild(i);
        }

        // ISRestart is still true after a replay reloads the scene, so play starts at once without
        // the main menu. Particles is already filled for ParticleEmissionOff. In this case
        // Menu_Play hides the menu with SetActive rather than through the Animator, which is read
        // only below.
        if (Globals.ISRestart == true)
        {
            Menu_Play();
            Globals.ISRestart = false;
        }

        // Shows the stored best score on the main menu.
        MenuText.text = Globals.bestScore.ToString();
        MenuAnim = Menu.GetComponent<Animator>();
        SettingAnim = Setting.GetComponent<Animator>();
        PauseAnim = Pause.GetComponent<Animator>();
        GameOverAnim = GameOver.GetComponent<Animator>();
        ShopAnim = Shop.GetComponent<Animator>();
    }

    public void Menu_Play() // играть
    {
        Globals.currentScore = 0;
        // Stops every coroutine on the Game object before the field is cleared. FloorUpCor and the
        // music fade are started again further down.
        Link.Game_.StopAllCoroutines();
        Link.Game_.NewTetronimoTrio = 0;
        Link.Game_.ClearField();
        // The clear may cut a landing short before it gives the input back.
        Globals.CheckInput = true;
        ParticleEmissionOff();

        if (Globals.ISRestart == false)
            MenuAnim.SetTrigger("MainMenuOut");
        else
            Menu.SetActive(false);

        CanvasHUD.SetActive(true);
        Globals.OnMenu = false;
        Link.Game_.StartCoroutine("FloorUpCor");
        if (Globals.Music == 1)
        {
            Link.Game_.StartCoroutine("MusicFadeInOut");
        }

        // Requests a rewarded video ahead of time when none is loaded; GameOverPanel offers the
        // revive button only if one is loaded.
        if (Link.AddManager_.rewardBasedVideo.IsLoaded() == false)
            Link.AddManager_.RequestRewardBasedVideo();
    }

    public void Menu_Setting() // вызов настроек
    {
        MenuAnim.SetTrigger("MainMenuOut");
        Setting.SetActive(true);

        // Sprite 0 marks an option that is on (value 1) and sprite 1 one that is off (value 0);
        // any other value leaves the sprite as it is. Pause_Setting and GameOver_Settin use the
        // same mapping.
        if (Globals.FX == 1)
        {
            FxButton.image.sprite = Link.Data_.ButtonImage[0];
        }
        else if (Globals.FX == 0)
        {
            FxButton.image.sprite = Link.Data_.ButtonImage[1];
        }

        if (Globals.Music == 1)
        {
            MusicButton.image.sprite = Link.Data_.ButtonImage[0];
        }
        else if (Globals.Music == 0)
        {
            MusicButton.image.sprite = Link.Data_.ButtonImage[1];
        }

        if (Globals.Vibration == 1)
        {
            VibrationButton.image.sprite = Link.Data_.ButtonImage[0];
        }
        else if (Globals.Vibration == 0)
        {
            VibrationButton.image.sprite = Link.Data_.ButtonImage[1];
        }
    }
    public void Menu_Shop() // магазин
    {
        MenuAnim.SetTrigger("MainMenuOut");
        Shop.SetActive(true);
    }
    public void Menu_Rate()
    {
        // Opens the inspector-set url with the platform's URL handler.
        Application.OpenURL(url);
    }
    /// <summary>
    /// Resets the in-memory values to their defaults before wiping PlayerPrefs.
    /// </summary>
    public void Menu_DelSave()
    { 
        Globals.bestScore = 0;
        Globals.FX = 1;
        Globals.Music = 1;
        Globals.Vibration = 1;
        // DeleteAll clears every PlayerPrefs key of the app, not only the settings reset above.
        PlayerPrefs.DeleteAll();
    }

    public void Game_Pause()
    {
        // Toggles pause. The first press shows the panel, stops the floor rise and fades the music
        // out; the next press plays the panel's out animation, restarts the floor rise and fades
        // the music back in if it is enabled.
        if (Globals.Paused == false) // пока не нажата
        {
            Pause.SetActive(true);
            // GameIsOver is also set while paused. Setting_Back and Shop_Back test Paused first,
            // so they still return to the pause panel and not to game over.
            Globals.GameIsOver = true;
            PauseText.text = Globals.currentScore.ToString();
            PauseButton.interactable = false;
            Link.Game_.StopCoroutine("FloorUpCor");
            Link.Game_.StartCoroutine("MusicFadeOut", 1);

        }
        else
        {
            PauseAnim.SetTrigger("PauseMenuOut");
            Globals.GameIsOver = false;
            PauseButton.interactable = true;
            Link.Game_.StartCoroutine("FloorUpCor");
            if (Globals.Music == 1)
            {
                Link.Game_.StartCoroutine("MusicFadeIn", 1);
            }
        }
        // The flag is flipped after the branch, so the branch reads the state from before this
        // press.
        Globals.Paused = !Globals.Paused;
    }
    public void Pause_Setting()
    {
        PauseAnim.SetTrigger("PauseMenuOut");
        Setting.SetActive(true);

        if (Globals.FX == 1)
        {
            FxButton.image.sprite = Link.Data_.ButtonImage[0];
        }
        else if (Globals.FX == 0)
        {
            FxButton.image.sprite = Link.Data_.ButtonImage[1];
        }

        if (Globals.Music == 1)
        {
            MusicButton.image.sprite = Link.Data_.ButtonImage[0];
        }
        else if (Globals.Music == 0)
        {
            MusicButton.image.sprite = Link.Data_.ButtonImage[1];
        }

        if (Globals.Vibration == 1)
        {
            VibrationButton.image.sprite = Link.Data_.ButtonImage[0];
        }
        else if (Globals.Vibration == 0)
        {
            VibrationButton.image.sprite = Link.Data_.ButtonImage[1];
        }
    }
    public void Pause_Shop()
    {
        PauseAnim.SetTrigger("PauseMenuOut");
        Shop.SetActive(true);
    }
    public void Pause_toMenu()
    {
        // ISRestart is not set here, so after ToMenuCor reloads the scene, Start shows the main
        // menu.
        Globals.GameIsOver = false;
        Globals.Paused = false;
        Globals.OnMenu = true;
        Globals.FloorY = 0;
        PauseAnim.SetTrigger("PauseMenuOut");
        StartCoroutine("ToMenuCor");
    }
    private IEnumerator ToMenuCor()
    {
        // Waits 0.6 s of unscaled time, so the out animation can play even with Time.timeScale at
        // 0. It then reloads the active scene, which rebuilds its objects, while static Globals
        // values persist.
        yield return new WaitForSecondsRealtime(0.6f);
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }


    public void Setting_Back() // назад
    {
        Link.Game_.SaveGame();
        // Shows again the panel that opened the settings. With neither flag set that is the menu,
        // with Paused set it is the pause panel, and with only GameIsOver set it is game over.
        // Paused must win because pausing also sets GameIsOver.
        if (Globals.Paused == false && Globals.GameIsOver == false)
        {
            Menu.SetActive(true);
        }
        if (Globals.Paused == true)
        {
            Pause.SetActive(true);
        }
        if (Globals.GameIsOver == true && Globals.Paused == false)
        {
            GameOver.SetActive(true);
        }
        SettingAnim.SetTrigger("SettingMenuOut");
    }
    public void Setting_OnFX() // включение или выключение звуков
    {
        // Each toggle handler flips the value between 0 and 1 and swaps the sprite; any other
        // stored value is left unchanged. Setting_Back saves the result through SaveGame.
        if (Globals.FX == 0)
        {
            Globals.FX = 1;
            FxButton.image.sprite = Link.Data_.ButtonImage[0];
        }
        else if (Globals.FX == 1)
        {
            Globals.FX = 0;
            FxButton.image.sprite = Link.Data_.ButtonImage[1];
        }
    }
    public void Setting_OnVibration() // включение или выключение вибрации
    {
        if (Globals.Vibration == 0)
        {
            Globals.Vibration = 1;
            VibrationButton.image.sprite = Link.Data_.ButtonImage[0];
        }
        else if (Globals.Vibration == 1)
        {
            Globals.Vibration = 0;
            VibrationButton.image.sprite = Link.Data_.ButtonImage[1];
        }
    }
    public void Setting_OnMusic() // включение или выключение музыки
    {
        if (Globals.Music == 0)
        {
            Globals.Music = 1;
            // Fade coroutines get argument 0 in the menu and 1 during play. Turning music on
            // during play only swaps the clip to GameMusic and does not start playback here.
            if (Globals.OnMenu == true)
            {
                Link.Game_.StartCoroutine("MusicFadeIn", 0);
            }
            else
            {
                Link.Game_.SoundTrackSource.clip = Link.Data_.GameMusic;
            }
            MusicButton.image.sprite = Link.Data_.ButtonImage[0];
        }
        else if (Globals.Music == 1)
        {
            Globals.Music = 0;
            if (Globals.OnMenu == true)
            {
                Link.Game_.StartCoroutine("MusicFadeOut", 0);
            }
            else
            {
                Link.Game_.StartCoroutine("MusicFadeOut", 1);
            }
            MusicButton.image.sprite = Link.Data_.ButtonImage[1];
        }
    }

    public void Shop_Back()
    {
        Link.Game_.SaveGame();
        // Uses the same return-panel rules as Setting_Back.
        if (Globals.Paused == false && Globals.GameIsOver == false)
        {
            Menu.SetActive(true);
        }
        if (Globals.Paused == true)
        {
            Pause.SetActive(true);
        }
        if (Globals.GameIsOver == true && Globals.Paused == false)
        {
            GameOver.SetActive(true);
        }
        ShopAnim.SetTrigger("ShopMenuOut");
    }

    public void Revive_YesButton()
    {
        GameOver.SetActive(false);
        Link.AddManager_.ShowRewardedVideo();
        // Music fades back in at once if enabled, whatever the video's outcome.
        if (Globals.Music == 1)
        {
            Link.Game_.StartCoroutine("MusicFadeIn", 1);
        }
    }
    public void GameOver_Replay() // переиграть
    {
        if (Link.AddManager_.rewardBasedVideo.IsLoaded() == false)
            Link.AddManager_.RequestRewardBasedVideo();
        // Resets the run flags and sets ISRestart, so after ToMenuCor reloads the scene, Start
        // calls Menu_Play and skips the menu.
        Globals.currentScore = 0;
        Globals.GameIsOver = false;
        Globals.OnMenu = false;
        Globals.ISRestart = true;
        Globals.FloorY = 0;
        Globals.Paused = false;

        // Replay can be reached from either the game-over panel or the pause panel; the out
        // animation plays on whichever one is active.
        if (GameOver.activeSelf == true)
        {
            GameOverAnim.SetTrigger("GameOverMenuOut");
        }
        else  if(Pause.activeSelf == true)
        {
            PauseAnim.SetTrigger("PauseMenuOut");
        }

        Link.AddManager_.RequestRewardBasedVideo();
        StartCoroutine("ToMenuCor");
    }
    /// <summary>
    /// Like the other settings openers, this sets the FX, music and vibration sprites.
    /// </summary>
    public void GameOver_Settin()
    {
        GameOverAnim.SetTrigger("GameOverMenuOut");
        Setting.SetActive(true);

        if (Globals.FX == 1)
        {
            FxButton.image.sprite = Link.Data_.ButtonImage[0];
        }
        else if (Globals.FX == 0)
        {
            FxButton.image.sprite = Link.Data_.ButtonImage[1];
        }

        if (Globals.Music == 1)
        {
            MusicButton.image.sprite = Link.Data_.ButtonImage[0];
        }
        else if (Globals.Music == 0)
        {
            MusicButton.image.sprite = Link.Data_.ButtonImage[1];
        }

        if (Globals.Vibration == 1)
        {
            VibrationButton.image.sprite = Link.Data_.ButtonImage[0];
        }
        else if (Globals.Vibration == 0)
        {
            VibrationButton.image.sprite = Link.Data_.ButtonImage[1];
        }
    }
    public void GameOver_ToMenu()
    {
        Globals.GameIsOver = false;
        Globals.Paused = false;
        Globals.OnMenu = true;
        // Time.timeScale is static and survives the scene reload, so it is restored to 1 here.
        Time.timeScale = 1f;
        Globals.FloorY = 0;
        GameOverAnim.SetTrigger("GameOverMenuOut");
        StartCoroutine("ToMenuCor");
    }
    public void GameOver_Shop()
    {
        GameOverAnim.SetTrigger("GameOverMenuOut");
        Shop.SetActive(true);
    }
    public void ParticleEmissionOff()
    {
        // For each holder, sets rateOverDistance to 0 on the first ParticleSystem among its
        // children. It then activates child 1 and does the same to the second system.
        // GetComponentsInChildren skips inactive objects by default, so the second system may be
        // found only after that child is enabled. The emission module writes through to its
        // system, so setting the local copy takes effect.
        for (int i = 0; i < 4; i++)
        {
            ParticleSystem Emission = Particles[i].GetComponentsInChildren<ParticleSystem>()[0];
            var EmissionModule = Emission.emission;
            EmissionModule.rateOverDistance = 0;
            Particles[i].GetChild(1).gameObject.SetActive(true);
            Emission = Particles[i].GetComponentsInChildren<ParticleSystem>()[1];
            EmissionModule = Emission.emission;
            EmissionModule.rateOverDistance = 0;
        }
    }

    public void GameOverPanel()
    {
        GameOver.SetActive(true);
        PauseButton.interactable = false;
        Link.Game_.SoundTrackSource.Pause();
        Link.Game_.StopCoroutine("FloorUpCor");

        // An equal current and best score counts as a new record. For example, 0 and 0 on a first
        // run shows NEW RECORD!.
        if(Globals.currentScore != Globals.bestScore)
        {       
            GameOverTextBest.text = Globals.bestScore.ToString();
            GameOverTextCurrent.text = Globals.currentScore.ToString();
        }
        else
        {
            GameOverTextBest.text = Globals.bestScore.ToString();
            GameOverTextCurrent.text = "NEW RECORD!";
        }

        // With an ad loaded, NoAdd at 0 and FloorY not 0, the revive button replaces the shop
        // button. With FloorY not 0 but no ad or ads turned off, an enabled shop button with
        // sprite 0 is shown. With FloorY at 0, the shop button gets sprite 1 and its Button
        // component is disabled.
        if (Link.AddManager_.rewardBasedVideo.IsLoaded() == true && Globals.NoAdd == 0 && Globals.FloorY != 0)
        {
            RewardedVideoButton.SetActive(true);
            ShopButton.SetActive(false);
        }
        else if(Globals.FloorY != 0)
        {
            RewardedVideoButton.SetActive(false);
            ShopButton.SetActive(true);
            ShopButton.GetComponent<Image>().sprite = Link.Data_.ButtonImage[0];
            ShopButton.GetComponent<Button>().enabled = true;
        }
        else
        {
            RewardedVideoButton.SetActive(false);
            ShopButton.SetActive(true);
            ShopButton.GetComponent<Image>().sprite = Link.Data_.ButtonImage[1];
            ShopButton.GetComponent<Button>().enabled = false;
        }
    }

    public void ComboTextAnim(int RowCount)
    {
        Text ComboTextAnimation = ComboText.GetComponent<Text>();
        // Raises alpha by 1, so text that has faded to alpha 0 becomes fully opaque again.
        ComboTextAnimation.color += new Color(0, 0, 0, 1);
        // A RowCount outside 1 to 4 keeps the previous text but still shows the object.
        switch (RowCount)
        {
            case 1:
                ComboText.GetComponent<Text>().text = "+" + Link.Data_.scoreOneLine;
                break;
            case 2:
                ComboText.GetComponent<Text>().text = "AWESOME! x2 \n +" + Link.Data_.scoreTwoLine;
                break;
            case 3:
                ComboText.GetComponent<Text>().text = "CONBO! x3 \n +" + Link.Data_.scoreThreeLine;
                break;
            case 4:
                ComboText.GetComponent<Text>().text = "MASTER! x4 \n +" + Link.Data_.scoreFourLine;
                break;
        }
        ComboText.SetActive(true);
    }
}
