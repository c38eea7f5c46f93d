using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Builds the scene that Unity would load, wired as the scripts expect. World units: the field is
/// columns 0 to 9 from row 0 up; the offered pieces wait at row 29.
/// </summary>
public static class GameScene
{
    public const string Name = "Game";
    public static readonly Dictionary<string, Button> Buttons = new Dictionary<string, Button>();
    public static GameObject Canvas;

    public static void Start(string playerPrefsPath)
    {
        PlayerPrefs.path = playerPrefsPath;
        SceneManager.builders[Name] = Build;
        SceneManager.LoadScene(Name);
        // The frame that loads the scene, then its first frame, before any input as in Unity.
        Engine.Frame();
        Engine.Frame();
    }

    static GameObject Make(string name, GameObject parent = null, float x = 0, float y = 0)
    {
        GameObject gameObject = new GameObject(name);
        if (parent != null)
            gameObject.transform.SetParent(parent.transform);
        gameObject.transform.localPosition = new Vector3(x, y);
        return gameObject;
    }

    static T Named<T>(string name) where T : UnityEngine.Object, new() => new T { name = name };

    static void Build()
    {
        Buttons.Clear();
        Link link = Make("Link").AddComponent<Link>();

        Data data = Make("Data").AddComponent<Data>();
        data.FallSpeed = 0.05f;
        data.Acceleration = 0.0005f;
        data.AddTetronimoProbability = 30;
        data.scoreOneLine = 100;
        data.scoreTwoLine = 300;
        data.scoreThreeLine = 700;
        data.scoreFourLine = 1500;
        data.individualScore = 10;
        foreach (FieldInfo field in typeof(Data).GetFields())
            if (field.FieldType == typeof(AudioClip))
                field.SetValue(data, Named<AudioClip>(field.Name));
        data.tetronimoColor = new[]
        {
            new Color(1, 0.8f, 0, 1), new Color(0, 0.4f, 1, 1), new Color(0, 0.9f, 1, 1), new Color(1, 0.5f, 0, 1),
            new Color(1, 0, 0, 1), new Color(0, 1, 0, 1), new Color(0.7f, 0, 1, 1)
        };
        data.Borders = new Sprite[7];
        for (int i = 0; i < 7; i++)
            data.Borders[i] = Named<Sprite>("Border" + i);
        data.ButtonImage = new[] { Named<Sprite>("ButtonOn"), Named<Sprite>("ButtonOff") };
        data.ButtonShopEnter = new[] { Named<Sprite>("ShopEnter"), Named<Sprite>("ShopEnterOff") };
        data.ButtonShopEnterLong = new[] { Named<Sprite>("ShopEnterLong"), Named<Sprite>("ShopEnterLongOff") };

        AudioSource sourceFX = Make("SourceFX").AddComponent<AudioSource>();
        AudioSource sourceTap = Make("SourceTap").AddComponent<AudioSource>();

        GameObject camera = Make("MainCamera", null, 4.5f, 14);
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        Game game = camera.AddComponent<Game>();
        camera.AddComponent<Globals>();
        Animator shake = camera.AddComponent<Animator>();
        shake.AddClip("CameraShake", 0.3f, null);
        shake.AddClip("CameraStrongShake", 0.4f, null);
        camera.AddComponent<AudioSource>().clip = data.MenuMusic;

        GameObject floor = Make("Floor", null, 4.5f, 0);
        // The top of the floor's box is half a unit below row FloorY.
        Make("FloorCollider", floor, 0, -5.5f).AddComponent<BoxCollider2D>().size = new Vector2(12, 10);
        GameObject planet = Make("Planet", null, 4.5f, -23);
        planet.AddComponent<Planet>().Floor = floor.transform;
        planet.GetComponent<Planet>().parameter = 0.1f;
        planet.AddComponent<Rotator>().Speed = 0.2f;

        Group("Particles", 4, slot => { Make("Trail", slot).AddComponent<ParticleSystem>(); Make("Sparks", slot).AddComponent<ParticleSystem>(); });
        Group("FallParticles", 2, slot => slot.AddComponent<ParticleSystem>());
        Group("DelParticles", 2, slot => slot.AddComponent<ParticleSystem>());
        Group("Walls", 2, slot => slot.AddComponent<SpriteRenderer>());

        PoolManager.PoolPart[] pools =
        {
            Pool(Piece("TetronimoCube", false, false, (0, 0), (1, 0), (0, 1), (1, 1))),
            Pool(Piece("TetronimoLL", true, false, (-1, 1), (-1, 0), (0, 0), (1, 0))),
            Pool(Piece("TetronimoLong", true, true, (-1, 0), (0, 0), (1, 0), (2, 0))),
            Pool(Piece("TetronimoLR", true, false, (-1, 0), (0, 0), (1, 0), (1, 1))),
            Pool(Piece("TetronimoSL", true, true, (-1, 1), (0, 1), (0, 0), (1, 0))),
            Pool(Piece("TetronimoSR", true, true, (-1, 0), (0, 0), (0, 1), (1, 1))),
            Pool(Piece("TetronimoT", true, false, (-1, 0), (0, 0), (1, 0), (0, 1)))
        };
        PoolSetup poolSetup = Make("PoolSetup").AddComponent<PoolSetup>();
        typeof(PoolSetup).GetField("pools", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(poolSetup, pools);
        GameObject bonus = new GameObject("TetronimoAdd") { isPrefab = true };
        bonus.AddComponent<TetronimoAdd>();
        bonus.AddComponent<SpriteRenderer>();

        AddManager addManager = Make("AddManager").AddComponent<AddManager>();
        addManager.appId = "app";
        addManager.interstitialId = "interstitial";
        addManager.rewardedVideoId = "rewarded video";

        Canvas = Make("Canvas");
        CanvasUI ui = Canvas.AddComponent<CanvasUI>();
        PurchaseManager purchases = Make("PurchaseManager").AddComponent<PurchaseManager>();
        purchases.C_PRODUCTS = new[] { "one_more_life" };
        purchases.NC_PRODUCTS = new[] { "complete_game_no_ads" };
        purchases.SUB_PRODUCTS = new[] { "subscription_1w_no_ads", "subscription_1m_no_ads" };
        ui.url = "market://details?id=this.game";

        ui.Menu = Panel("Menu", true, "MainMenuOut");
        ui.MenuText = Label(ui.Menu, "BestScore");
        MakeButton(ui.Menu, "Play", ui.Menu_Play);
        MakeButton(ui.Menu, "Settings", ui.Menu_Setting);
        purchases.MenuBuyButton = MakeButton(ui.Menu, "Shop", ui.Menu_Shop, data.ButtonShopEnterLong[0]).gameObject;
        MakeButton(ui.Menu, "Rate", ui.Menu_Rate);
        MakeButton(ui.Menu, "DeleteSave", ui.Menu_DelSave);

        ui.CanvasHUD = Panel("HUD", false, null);
        game.hud_score = Label(ui.CanvasHUD, "Score");
        ui.PauseButton = MakeButton(ui.CanvasHUD, "Pause", ui.Game_Pause);

        ui.Pause = Panel("Pause", false, "PauseMenuOut");
        ui.PauseText = Label(ui.Pause, "Score");
        MakeButton(ui.Pause, "Resume", ui.Game_Pause);
        MakeButton(ui.Pause, "PauseSettings", ui.Pause_Setting);
        Button pauseShop = MakeButton(ui.Pause, "PauseShop", ui.Pause_Shop, data.ButtonShopEnter[0]);
        MakeButton(ui.Pause, "PauseMenu", ui.Pause_toMenu);
        MakeButton(ui.Pause, "PauseReplay", ui.GameOver_Replay);

        ui.Setting = Panel("Setting", false, "SettingMenuOut");
        ui.FxButton = MakeButton(ui.Setting, "Fx", ui.Setting_OnFX, data.ButtonImage[0]);
        ui.MusicButton = MakeButton(ui.Setting, "Music", ui.Setting_OnMusic, data.ButtonImage[0]);
        ui.VibrationButton = MakeButton(ui.Setting, "Vibration", ui.Setting_OnVibration, data.ButtonImage[0]);
        MakeButton(ui.Setting, "SettingsBack", ui.Setting_Back);

        // Title and price texts in the order PurchaseManager.OnInitialized fills them.
        ui.Shop = Panel("Shop", false, "ShopMenuOut");
        Button buyLife = MakeButton(ui.Shop, "BuyLife", () => purchases.BuyConsumable(0), data.ButtonImage[0]);
        Button buyWeek = MakeButton(ui.Shop, "BuyWeek", purchases.BuySubscription0, data.ButtonImage[0]);
        Button buyMonth = MakeButton(ui.Shop, "BuyMonth", purchases.BuySubscription1, data.ButtonImage[0]);
        Button buyForever = MakeButton(ui.Shop, "BuyForever", () => purchases.BuyNonConsumable(0), data.ButtonImage[0]);
        Button[] buy = { buyLife, buyWeek, buyMonth, buyForever };
        purchases.ButtonBuyTitle_Text = Array.ConvertAll(buy, b => Label(b.gameObject, "Title"));
        purchases.ButtonBuyPrice_Text = Array.ConvertAll(buy, b => Label(b.gameObject, "Price"));
        purchases.BuyButton = new[] { buyWeek.gameObject, buyMonth.gameObject, buyForever.gameObject };
        MakeButton(ui.Shop, "ShopBack", ui.Shop_Back);

        ui.GameOver = Panel("GameOver", false, "GameOverMenuOut");
        ui.GameOverTextBest = Label(ui.GameOver, "Best");
        ui.GameOverTextCurrent = Label(ui.GameOver, "Current");
        ui.RewardedVideoButton = MakeButton(ui.GameOver, "Revive", ui.Revive_YesButton).gameObject;
        ui.ShopButton = MakeButton(ui.GameOver, "GameOverShop", ui.GameOver_Shop, data.ButtonShopEnter[0]).gameObject;
        MakeButton(ui.GameOver, "Replay", ui.GameOver_Replay);
        MakeButton(ui.GameOver, "GameOverSettings", ui.GameOver_Settin);
        MakeButton(ui.GameOver, "GameOverMenu", ui.GameOver_ToMenu);
        purchases.ShopOpenButton = new[] { pauseShop.gameObject, ui.ShopButton };

        // The combo text hides itself when its default clip ends.
        ui.ComboText = Panel("ComboText", false, null);
        ui.ComboText.AddComponent<Text>();
        ui.ComboText.GetComponent<Animator>().AddClip(null, 1f, "DeActive");
        GameObject alarm = Panel("FloorUpAlarm", false, null);
        alarm.AddComponent<Image>().color = new Color(1, 0, 0, 0);

        game.Floor = floor;
        game.FloorUpAlarmPanel = alarm;
        game.AddAnim = bonus;
        game.SourceFX = sourceFX;

        link.Data = data.gameObject;
        link.CanvasUI = Canvas;
        link.Game = camera;
        link.AddManager = addManager.gameObject;
        link.SourceFX = sourceFX;
        link.SourceTap = sourceTap;
    }

    static void Group(string tag, int count, Action<GameObject> fill)
    {
        GameObject group = Make(tag);
        group.tag = tag;
        for (int i = 0; i < count; i++)
            fill(Make(tag + i, group));
    }

    static PoolManager.PoolPart Pool(PoolObject prefab) =>
        new PoolManager.PoolPart { name = prefab.name, prefab = prefab, count = 3 };

    // A pooled piece: four minos with a 0.9 trigger box each, around the pivot.
    static PoolObject Piece(string name, bool allowRotation, bool limitRotation, params (float x, float y)[] minos)
    {
        GameObject piece = new GameObject(name) { isPrefab = true };
        Tetronimo tetronimo = piece.AddComponent<Tetronimo>();
        tetronimo.allowRotation = allowRotation;
        tetronimo.limitRotation = limitRotation;
        piece.AddComponent<FallStretch>();
        PoolObject pooled = piece.AddComponent<PoolObject>();
        piece.AddComponent<Animator>();
        foreach ((float x, float y) in minos)
        {
            GameObject mino = Make("Mino", piece, x, y);
            mino.AddComponent<SpriteRenderer>();
            mino.AddComponent<BoxCollider2D>().size = new Vector2(0.9f, 0.9f);
        }
        return pooled;
    }

    // A canvas panel; its out-clip ends in DeActiveObj.DeActive.
    static GameObject Panel(string name, bool active, string outTrigger)
    {
        GameObject panel = Make(name, Canvas);
        panel.AddComponent<DeActiveObj>();
        Animator animator = panel.AddComponent<Animator>();
        if (outTrigger != null)
            animator.AddClip(outTrigger, 0.3f, "DeActive");
        panel.SetActive(active);
        return panel;
    }

    static Text Label(GameObject parent, string name) => Make(name, parent).AddComponent<Text>();

    static Button MakeButton(GameObject panel, string name, Action onClick, Sprite sprite = null)
    {
        GameObject gameObject = Make(name, panel);
        gameObject.AddComponent<Image>().sprite = sprite;
        Button button = gameObject.AddComponent<Button>();
        button.onClick = onClick;
        Buttons[name] = button;
        return button;
    }
}
