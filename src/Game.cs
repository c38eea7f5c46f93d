/*
 * Runs one play session of a falling-block game on a static 10 by 28 grid of mino Transforms,
 * which GhostTetronimo also queries. Pieces come from a pool in trios and are shown as small
 * previews above the field. EnableTetronimoCor moves one unused preview at a time into play and
 * gives it a ghost copy. Clearing happens in two phases: DeleteRow removes full rows and counts
 * them, then Update turns that count into score, shake, vibration and a one-row floor drop.
 * FloorUpCor lifts the floor two rows on a shrinking timer. GameOver ends the run, or, when
 * Globals.OnMenu is set, clears and restarts the field.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using UnityEngine.SceneManagement;

public class Game : MonoBehaviour
{
    
    public delegate void Method();
    /// <summary>
    /// Raised by ClearField after its coroutines are stopped and before the grid cells are nulled.
    /// </summary>
    public static event Method OnClear;

    public static int gridWidth = 10;
    public static int gridHeight = 28;
    /// <summary>
    /// Indexed [x, y] with y = 0 at the bottom, so a position passed through Round maps straight to
    /// a cell. Being static, it outlives scene reloads, which is why Start and ClearField null
    /// every cell.
    /// </summary>
    public static Transform[,] grid = new Transform[gridWidth, gridHeight];

    /// <summary>
    /// Points for clearing one to four rows in a turn, copied from Link.Data_ in Start.
    /// </summary>
    int scoreOneLine, scoreTwoLine, scoreThreeLine, scoreFourLine;
    /// <summary>
    /// Rows found full by IsFullRowAt since the last Update; UpdateScore reads it and sets it back
    /// to 0.
    /// </summary>
    private int NumberOfRowsThisTurn = 0;

    public Text hud_score;

    //++ЗАТЕМНЕНИЕ (Global ghost) ---------++
    GameObject previewTetronimo;
    GameObject MoveTetromino;
    /// <summary>
    /// The current ghost copy; SpawnGhostTetronimo replaces it, and FloorUpCor, FloorDown and
    /// ReviveFloorDownCor ask it to recompute its row.
    /// </summary>
    public GameObject GhostTetronimo;
    //------------------------------++
    public GameObject RestartButton;
    public GameObject PauseButton;
    GameObject newTetromino0;
    GameObject newTetromino1;
    GameObject newTetromino2;
    GameObject currentTetronimo;
    public GameObject Particles;
    public GameObject Floor; 
    public GameObject FloorUpAlarmPanel;
    /// <summary>
    /// Marks which of the three previews are used: slot i holds i once preview i is in play, and
    /// holds 10 while it is still free, since 10 can never equal a slot index.
    /// </summary>
    public int[] TetronimoSteck = new int[3];
    /// <summary>
    /// How many of the current trio have entered play; when it reaches 3, the next
    /// EnableTetronimoCor run spawns a new trio instead.
    /// </summary>
    public int NewTetronimoTrio = 0;
    /// <summary>
    /// Lets only the first full row of each DeleteRow pass start the particle burst; DeleteRow sets
    /// it back to true.
    /// </summary>
    private bool DelRowFX = true;//CAMSFX
    /// <summary>
    /// Found by tag in Start; its first two children hold the particle systems driven by
    /// DelRowParticleEmitCor.
    /// </summary>
    private Transform DelParticles;
    public GameObject AddAnim;
    public AudioSource SoundTrackSource;
    public AudioSource SourceFX;
    Animator Anim;

    /// <summary>
    /// Set by IsFullRowAt when a row is full; DeleteRow only logs it and clears it.
    /// </summary>
    private bool MinoDeleted;

    void Start()
    {

        Anim = GetComponent<Animator>();
        // This replaces whatever AudioSource was assigned in the Inspector with the one on this
        // object.
        SoundTrackSource = GetComponent<AudioSource>();

        if (Globals.Music == 1)
        {
            // Index 0 makes MusicFadeIn pick the menu clip.
            StartCoroutine("MusicFadeIn", 0);
        }
        else
        {
            SoundTrackSource.Pause();
        }

        DelParticles = GameObject.FindGameObjectWithTag("DelParticles").transform;
        scoreOneLine = Link.Data_.scoreOneLine;
        scoreTwoLine = Link.Data_.scoreTwoLine;
        scoreThreeLine = Link.Data_.scoreThreeLine;
        scoreFourLine = Link.Data_.scoreFourLine;

        //ResetGrid
        for (int y = 0; y < gridHeight; y++)
        {
            // Because the grid is static, cells from an earlier scene would otherwise still point
            // at old objects.
            for (int x = 0; x < gridWidth; x++)
            {
                grid[x, y] = null;

            }
        }
        // Spawns the first trio; SpawnNextTetronimos also starts EnableTetronimoCor, which brings
        // one of the three into play.
        SpawnNextTetronimos();

        // NoAdd 1 sets the chance used by TetronimoStartAdd to 0, so no AddAnim block is attached;
        // values other than 0 or 1 leave the previous chance in place.
        if (Globals.NoAdd == 1)
        {          
            Globals.AddTetrProbability = 0;
        }
        else if (Globals.NoAdd == 0)
        {
            Globals.AddTetrProbability = Link.Data_.AddTetronimoProbability;
        }
    }

    void Awake()
    {
        // Caps the frame rate at 30; Awake runs before Start.
        Application.targetFrameRate = 30;
    }

    void Update()
    {
       

        // While a menu is shown, the pending row count is not turned into score and the score text
        // is not refreshed.
        if (!Globals.OnMenu)
        {
            UpdateScore();
            UpdateUI();
        }

    }

    public void UpdateUI()
    {
        hud_score.text = Globals.currentScore.ToString();
    }

    public void UpdateScore()//считаем линии и запускаем анимацию UI
    {
        // Counts outside 1 to 4 award nothing but are still reset. Example: DeleteRow finds two
        // full rows, the count is 2, and ClearedTwoLines adds scoreTwoLine.
        if (NumberOfRowsThisTurn > 0)
        {
            if (NumberOfRowsThisTurn == 1)
            {
                ClearedOneLine();
            }
            else if (NumberOfRowsThisTurn == 2)
            {
                ClearedTwoLines();
            }
            else if (NumberOfRowsThisTurn == 3)
            {
                ClearedThreeLines();
            }
            else if (NumberOfRowsThisTurn == 4)
            {
                ClearedFourLines();
            }
            NumberOfRowsThisTurn = 0;
        }
    }

    /// <summary>
    /// Every clear handler adds its score unless on the menu, plays the delete sound, shakes the
    /// camera, lowers the floor, buzzes after a delay and shows the combo text; only this one uses
    /// the lighter CameraShake trigger.
    /// </summary>
    public void ClearedOneLine() //очки за линии
    {
        if (!Globals.OnMenu)
            Globals.currentScore += scoreOneLine;

        PlayDeleteSound();
        Anim.SetTrigger("CameraShake");
        // One FloorDown per clearing turn, so the floor drops one row whether one or four rows
        // were cleared.
        StartCoroutine("FloorDown");
        // Vibration length handed to Vibration.Vibrate: 160 for one or two rows, 210 for three or
        // four.
        StartCoroutine("VibrateCor", 160);
        Link.CanvasUI_.ComboTextAnim(1);
    }

    public void ClearedTwoLines()
    {
        Anim.SetTrigger("CameraStrongShake");
        if (!Globals.OnMenu)
            Globals.currentScore += scoreTwoLine;
        PlayDeleteSound();
        StartCoroutine("FloorDown");
        StartCoroutine("VibrateCor", 160);
        Link.CanvasUI_.ComboTextAnim(2);
    }

    public void ClearedThreeLines()
    {
        Anim.SetTrigger("CameraStrongShake");
        if (!Globals.OnMenu)
            Globals.currentScore += scoreThreeLine;
        PlayDeleteSound();
        StartCoroutine("FloorDown");
        StartCoroutine("VibrateCor", 210);
        Link.CanvasUI_.ComboTextAnim(3);
    }

    public void ClearedFourLines()
    {
        Anim.SetTrigger("CameraStrongShake");
        if (!Globals.OnMenu)
            Globals.currentScore += scoreFourLine;
        PlayDeleteSound();
        StartCoroutine("FloorDown");
        StartCoroutine("VibrateCor", 210);
        Link.CanvasUI_.ComboTextAnim(4);
    }

    //проверка тетромино за краем поля
    public bool CheckIsAboveGrid(Tetronimo tetronimo)
    {
        // Returns true when any mino of the piece rounds to a row above 20; for example, a mino at
        // y 20.6 rounds to 21 and counts.
        for (int x = 0; x < gridWidth; x++)
        {
            foreach (Transform mino in tetronimo.transform)
            {
                
                Vector2 pos = Round(mino.position); //округление до инта
               
                if (pos.y > 20)
                {                   
                    return true;
                }
            }
        }
        return false;
    }

    //проверка, все ли заполнены ряды в game field
    public bool IsFullRowAt(int y)
    {
        // This is not a pure query. On a full row it also raises NumberOfRowsThisTurn and sets
        // MinoDeleted. For the first full row of a pass it also starts the particle burst. Testing
        // the same full row twice therefore counts it twice.
        for (int x = 0; x < gridWidth; x++)
        {
            if (grid[x, y] == null)
            {
                return false;
            }
        }
        // The row index is passed as the height at which to place the burst.
        if (DelRowFX)
        {
            StartCoroutine("DelRowParticleEmitCor", y);
            DelRowFX = false; //CAMSFX
        }

        NumberOfRowsThisTurn++;
        MinoDeleted = true;
        return true;
    }

    //удаление блоков
    public void DeleteMinoAt(int y)
    {
        // Called only for rows IsFullRowAt has confirmed, so every cell here is non-null. A mino
        // that carries a child, such as the AddAnim block from TetronimoStartAdd, raises the
        // interstitial request that InterstitialShowCor reads after the pass.
        for (int x = 0; x < gridWidth; x++)
        {
            if (grid[x, y].childCount != 0)
            {
                Globals.AddIsRequested = true;
            }

            // The owning piece is told through its FallStretch before the mino is hidden; the mino
            // is deactivated, not destroyed.
            grid[x, y].parent.GetComponent<FallStretch>().TetronimoSetDesactive();
            grid[x, y].gameObject.SetActive(false);
            grid[x, y] = null;

        }
    }

    //move one row down
    public void MoveRowDown(int y)
    {
        // Moves row y into row y - 1, both in the grid and in world space. Cells of a piece still
        // tagged "Tetronimo", the tag SpawnTetronimo gives each piece, are left where they are.
        for (int x = 0; x < gridWidth; x++)
        {
            if (grid[x, y] != null && grid[x, y].parent.tag != "Tetronimo")
            {


                grid[x, y - 1] = grid[x, y];



                grid[x, y] = null;
                grid[x, y - 1].position += new Vector3(0, -1, 0);
            }
        }
    }

    //move rows down starting from y and nested rows
    public void MoveAllRowsDown(int y)
    {
        // Runs bottom to top so each row lands in the row just emptied below it; after row 3 is
        // deleted, row 4 moves to 3, then row 5 to 4, and so on up to row 27.
        for (int i = y; i < gridHeight; i++)
        {
            MoveRowDown(i);
        }
    }

    //move one row up by two
    public void MoveRowUp(int y)
    {
        // Shifts row y up two rows in the grid and in world space; the target cell is overwritten,
        // not checked.
        for (int x = 0; x < gridWidth; x++)
        {
            if (grid[x, y] != null)
            {
                grid[x, y + 2] = grid[x, y];
                grid[x, y] = null;
                grid[x, y + 2].position += new Vector3(0, 2, 0);
            }
        }
    }

    //move all rows up
    public void MoveAllRowsUp()
    {
        // Walks rows 20 down to 0 so each target row y + 2 has already been moved out; row 20 goes
        // to 22 before row 18 lands on 20. Rows above 20 are not moved.
        for (int i = 20; i >= 0; i--)
        {
            MoveRowUp(i);
        }
    }

    //проверка на заполненность рядов в game field and delete row
    public void DeleteRow()
    {
        // Reopens the particle gate so this pass can show one burst.
        DelRowFX = true;
        for (int y = 0; y < gridHeight; y++)
        {
            if (IsFullRowAt(y))
            {
                DeleteMinoAt(y);//delete row
                MoveAllRowsDown(y + 1); //сдвигаем верхние ряды вниз
                // Once the rows above have fallen one step, the same index is tested again,
                // because the row that dropped into it may also be full.
                --y;
            }

        }
        if (MinoDeleted)
        {
            Debug.Log("OnDeleteRow!");
            MinoDeleted = false;
        }
        

        // Started on every pass, with or without a full row; it shows an interstitial only if
        // DeleteMinoAt set AddIsRequested.
        StartCoroutine("InterstitialShowCor");//реклама
    }

    //создание нового положения tetronimo в grid
    public void UpgradeGrid(Tetronimo tetronimo)
    {
       


        // First pass frees every cell this piece occupied, scanning the whole grid because its old
        // cells are not stored anywhere.
        for (int y = 0; y < gridHeight; ++y)
        {
            for (int x = 0; x < gridWidth; ++x)
            {
                if (grid[x, y] != null)
                {
                    if (grid[x, y].parent == tetronimo.transform)
                    {
                        grid[x, y] = null;
                    }
                }
            }
        }


        foreach (Transform mino in tetronimo.transform)
        {             
            Vector2 pos = Round(mino.position); //округление до инта

            // Minos at row 28 or higher are kept off the grid; the rest are written at their
            // rounded cell.
            if (pos.y < gridHeight)
            {               
                    grid[(int)pos.x, (int)pos.y] = mino; //создание новой позиции для fixed tetronimo 
            }           
        }
    }

    //переход трансформ в позицию grid для вычисления y координаты для GHOST
    public Transform GetTransformAtGridPosition(Vector2 pos)
    {
        // Rows above the top and rows under the raised floor read as empty (null). The column is
        // used as given, so it must lie within 0 to gridWidth - 1.
        if ((int)pos.y > gridHeight - 1 || (int)pos.y < Globals.FloorY)
        {
            return null; //out of world bounds
        }
        else
        {
            return grid[(int)pos.x, (int)pos.y];
        }
    }

    public void SpawnNextTetronimos() //seting new tetronimos
    {
        // Stops any running selection, so the restart at the end leaves a single
        // EnableTetronimoCor.
        StopCoroutine("EnableTetronimoCor");

        if (Globals.GameIsOver)
        {
            return;
        }




        for (int i = 0; i < 3; i++)
        {
            TetronimoSteck[i] = 10; //clear steck перед спавном следующих           
        }

        int Number = 0;
        // Chooses which preview, 0 to 2, may receive an AddAnim block; the other two never do.
        int randAdd = Random.Range(0, 3);

        // Random.Range with ints excludes the upper bound, so the shape index is 1 to 7, matching
        // the cases in GetRandomTetronimo.
        int randTetronimoIndex = Random.Range(1, 8); //Random GameObject
        // Previews sit at y 29, above the 28-row grid, at three fixed x offsets.
        newTetromino0 = SpawnTetronimo(Number, randTetronimoIndex, randAdd, new Vector3(1.25f, 29f, 0));    
        ++Number;

        int randTetronimoIndex1 = Random.Range(1, 8); //Random GameObject
        // Redraws until the second shape differs from the first.
        if (randTetronimoIndex1 == randTetronimoIndex)
        {
            while (randTetronimoIndex1 == randTetronimoIndex)
            {
                randTetronimoIndex1 = Random.Range(1, 8);
            }
        }
        newTetromino1 = SpawnTetronimo(Number, randTetronimoIndex1, randAdd, new Vector3(5.35f, 29f, 0));
        ++Number;

        int randTetronimoIndex2 = Random.Range(1, 8); //Random GameObject
        // Redraws the same way for the third, so a trio always holds three different shapes.
        if (randTetronimoIndex2 == randTetronimoIndex || randTetronimoIndex2 == randTetronimoIndex1)
        {
            while (randTetronimoIndex2 == randTetronimoIndex || randTetronimoIndex2 == randTetronimoIndex1)
            {
                randTetronimoIndex2 = Random.Range(1, 8);
            }
        }
        newTetromino2 = SpawnTetronimo(Number, randTetronimoIndex2, randAdd, new Vector3(7.7f, 29f, 0));

        // Reset before the coroutine starts, so its first run takes the longer first-of-trio wait.
        NewTetronimoTrio = 0;
        StartCoroutine("EnableTetronimoCor"); //вызываем корутину для выбора и включения тетромино  
    }

    /// <summary>
    /// TetronimoStartAngle may delete the children of the minos, so it runs before
    /// TetronimoStartAdd attaches the AddAnim block that has to survive.
    /// </summary>
    GameObject SpawnTetronimo(int tetrNumber, int randTetronimoIndex, int randAdd, Vector3 position)
    {
        GameObject tetronimo = GetRandomTetronimo(randTetronimoIndex, position);

        TetronimoStartSet(tetronimo, randTetronimoIndex);
        TetronimoStartAnim(tetrNumber, tetronimo);

        // Previews keep their colliders off until EnableTetronimo turns them back on.
        offCollider(tetronimo.transform); //выключение коллайдера   
        tetronimo.tag = "Tetronimo";

        TetronimoStartAngle(tetronimo);

        TetronimoStartAdd(tetronimo, randAdd, tetrNumber);               

        return tetronimo;
    }

    void TetronimoStartSet(GameObject tetronimo, int randTetronimoIndex)
    {
        // The colour index is the shape index minus one, so 0 to 6. The Tetronimo component stays
        // off while the piece is a preview, and the 0.7 scale is reset to 1 by EnableTetronimo.
        tetronimo.GetComponent<Tetronimo>().ThisTetronimoIndex = 0;
        tetronimo.GetComponent<Tetronimo>().tetronimoColorIndex = randTetronimoIndex - 1;
        tetronimo.GetComponent<Tetronimo>().enabled = false;
        tetronimo.transform.localScale = new Vector3(0.7f, 0.7f, 0.7f);
        tetronimo.SetActive(true);
        tetronimo.GetComponent<Animator>().enabled = true;
    }

    void TetronimoStartAnim(int tetrNumber, GameObject tetronimo)
    {
        // Each slot plays its own appear trigger; numbers outside 0 to 2 play none.
        switch (tetrNumber)
        {
            case 0:
                tetronimo.GetComponent<Animator>().SetTrigger("Appier0");
                break;
           case 1:
               tetronimo.GetComponent<Animator>().SetTrigger("Appier1");
                break;
            case 2:
                tetronimo.GetComponent<Animator>().SetTrigger("Appier2");
                break;
        }
    }
    void TetronimoStartAngle(GameObject tetronimo)
    {
        //Generate random angle (Rotate only now)
        int Rand = Random.Range(0, 2);

        // Half of the time the piece turns 90 degrees while each mino turns back 90. The piece's
        // shape rotates, but each mino's world rotation stays where it was.
        if (Rand == 1)
        {
            tetronimo.transform.Rotate(new Vector3(0f, 0f, 90));

            foreach (Transform child in tetronimo.transform)
            {
                child.Rotate(new Vector3(0f, 0f, -90));
                if (child.childCount > 0)
                {
                    Destroy(child.GetChild(0).gameObject); //destroy buddle for stable process
                }

            }
        }
    }

    void TetronimoStartAdd(GameObject tetronimo, int randAdd, int tetrNumber)
    {

        GameObject addAnim;//добавочный блок

        // Range(1, 101) gives 1 to 100, so a probability of 100 always passes and 0 never does.
        int rndChance = Random.Range(1, 101);

        // All three conditions must hold: the roll passes, the menu is not shown, and this preview
        // is the one chosen by randAdd. At most one preview per trio gets a block.
        if (rndChance <= Globals.AddTetrProbability && !Globals.OnMenu && randAdd == tetrNumber)
        {

            // Reused as a child index 0 to 3, so the piece needs at least four minos.
            rndChance = Random.Range(0, 4);

            addAnim = Instantiate(AddAnim, tetronimo.transform.GetChild(rndChance).position, Quaternion.identity);
            // Parented to the mino, so DeleteMinoAt finds it as a child when that row clears.
            addAnim.transform.parent = tetronimo.transform.GetChild(rndChance);
            addAnim.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);

        }
    }

    //verifying что тетромино в game field
    public bool CheckIsInsideGrid(Vector2 pos)
    {
        // There is no upper y bound, so cells above the top still count as inside. The casts
        // truncate toward zero, so -0.4 becomes 0 and passes; rounded input avoids that case.
        return ((int)pos.x >= 0 && (int)pos.x <= gridWidth - 1 && (int)pos.y >= 0);
    }

    public Vector2 Round(Vector2 pos)
    {
        // Mathf.Round sends exact halves to the even integer, so 2.5 gives 2 and 3.5 gives 4.
        return new Vector2(Mathf.Round(pos.x), Mathf.Round(pos.y));

    }

    //получение префаба и трансформ сразу через пулинг
    GameObject GetRandomTetronimo(int randomTetronimo, Vector3 pos)
    {
        GameObject randomTetronimoGameObject = null;
        
        // Maps shape indices 1 to 7 to pool keys; any other index returns null.
        switch (randomTetronimo)
        {
            case 1:
                randomTetronimoGameObject = PoolManager.GetObject("TetronimoCube", pos, Quaternion.identity);
                break;
            case 2:
                randomTetronimoGameObject = PoolManager.GetObject("TetronimoLL", pos, Quaternion.identity);
                break;
            case 3:
                randomTetronimoGameObject = PoolManager.GetObject("TetronimoLong", pos, Quaternion.identity);
                break;
            case 4:
                randomTetronimoGameObject = PoolManager.GetObject("TetronimoLR", pos, Quaternion.identity);
                break;
            case 5:
                randomTetronimoGameObject = PoolManager.GetObject("TetronimoSL", pos, Quaternion.identity);
                break;
            case 6:
                randomTetronimoGameObject = PoolManager.GetObject("TetronimoSR", pos, Quaternion.identity);
                break;
            case 7:
                randomTetronimoGameObject = PoolManager.GetObject("TetronimoT", pos, Quaternion.identity);
                break;
        }
        return randomTetronimoGameObject;
    }

    //game over
    public void GameOver()
    {
        // In a real run this stores a new best score, saves settings, sets GameIsOver, silences
        // music, hides the score, shows the game-over panel and stops the rising floor. On the
        // menu, the field is wiped and refilled half a second later instead.
        if (!Globals.OnMenu)
        {
            if (Globals.currentScore > Globals.bestScore)
            {
                Globals.bestScore = Globals.currentScore;
                Globals.NewBest = true;
            }

            // Saved after the best score is updated, so a new record is written out.
            SaveGame();

            Globals.GameIsOver = true;


            SoundTrackSource.Pause();

            hud_score.enabled = false;

            if (Globals.FX == 1)
                SourceFX.PlayOneShot(Link.Data_.loseSound);

            // A direct call, not a coroutine; it sets Globals.OnMenu, after which Update and the
            // clear handlers stop scoring.
            GameOverCor();
            StopCoroutine("FloorUpCor");

        }
        else
        {
            StartCoroutine("ClearFieldCor");
        }

    }

    public void ClearField()
    {
        // Stops every coroutine on this object, such as EnableTetronimoCor and FloorUpCor, and on
        // the three current pieces, before OnClear fires and the grid is wiped.
        StopAllCoroutines();
        
        newTetromino0.GetComponent<Tetronimo>().StopAllCoroutines();
        newTetromino1.GetComponent<Tetronimo>().StopAllCoroutines();
        newTetromino2.GetComponent<Tetronimo>().StopAllCoroutines();

        OnClear();
       
        for (int y = 0; y < gridHeight; y++)
        {
            for (int x = 0; x < gridWidth; x++)
            {
                grid[x, y] = null;

            }
        }

        // The ghost is found by tag because GhostTetronimo.Start gives it that tag.
        if (GameObject.FindGameObjectWithTag("currentGhost") != null)
        {
            Destroy(GameObject.FindGameObjectWithTag("currentGhost"));
        }

        NewTetronimoTrio = 0;

        // Spawns a fresh trio, which also restarts EnableTetronimoCor.
        SpawnNextTetronimos();

       

    }

    //PLAY deleting sounds
    private void PlayDeleteSound()
    {
        // FX 1 means sound effects are on; any other value stays silent.
        if (Globals.FX == 1)
            Link.SourceFX_.PlayOneShot(Link.Data_.deleteSound);

    }

    //spawn ghost tetronimo
    public void SpawnGhostTetronimo(GameObject TetrominoToSpawn)
    {
        // Keeps one ghost at a time; the old one is found by tag and destroyed first.
        if (GameObject.FindGameObjectWithTag("currentGhost") != null)
        {
            Destroy(GameObject.FindGameObjectWithTag("currentGhost"));
        }

        GhostTetronimo = Instantiate(TetrominoToSpawn, TetrominoToSpawn.transform.position, TetrominoToSpawn.transform.rotation);
        // The copy is made at the live piece's current pose; children of its minos, such as an
        // AddAnim block, are removed from it.
        foreach (Transform mino in GhostTetronimo.transform)
        {
            if (mino.childCount > 0)
            {
                Destroy (mino.GetChild (0).gameObject);
            }
        }

        Destroy(GhostTetronimo.GetComponent<Tetronimo>());
        Destroy(GhostTetronimo.GetComponent<FallStretch>());
        Destroy(GhostTetronimo.GetComponent<Rigidbody2D>());
        Destroy(GhostTetronimo.GetComponent<PoolObject>());
        GhostTetronimo.AddComponent<GhostTetronimo>();
        // GhostTetronimo follows this link to the live piece every frame.
        GhostTetronimo.GetComponent<GhostTetronimo>().currentActiveTetronimoTransform = TetrominoToSpawn.transform;
        GhostTetronimo.GetComponent<GhostTetronimo>().enabled = true;


    }

    void offCollider(Transform tetronimo)
    {
        // Each direct child must have a BoxCollider2D, or GetComponent returns null and the access
        // throws; the same holds for onCollider.
        foreach (Transform child in tetronimo)
        {
            child.GetComponent<BoxCollider2D>().enabled = false;
        }
    }

    void onCollider(Transform tetronimo)
    {
        foreach (Transform child in tetronimo)
        {
            child.GetComponent<BoxCollider2D>().enabled = true;
        }
        
    }

    IEnumerator EnableTetronimoCor() //тетромино активируется раз в 3
    {
        // Each run brings one preview into play. The fourth run of a trio finds the count at 3 and
        // spawns a new trio instead, which starts this coroutine again unless the game is over.
        if (NewTetronimoTrio == 3)
        {          
            NewTetronimoTrio = 0;
            SpawnNextTetronimos();
        }
        else
        {
            // The first piece of a trio waits 0.8 s in total (0.5 + 0.3); later pieces wait 0.3 s.
            if (NewTetronimoTrio == 0)
            {
                yield return new WaitForSeconds(0.5f);
            }
            yield return new WaitForSeconds(0.3f);



            //выбираем все tetraox поочереди
            int rand = UnityEngine.Random.Range(0, 3);

            // NewTetronimoTrio and TetronimoSteck must stay in step: with all three slots marked
            // this loop cannot exit, so the count check above has to catch the third use first.
            while (rand == TetronimoSteck[0] || rand == TetronimoSteck[1] || rand == TetronimoSteck[2])
            {
                rand = UnityEngine.Random.Range(0, 3);
            }

            switch (rand)
            {
                case 0: //first tetronimo

                    // Entry columns differ per slot (2, 5 and 7), all at row 27, the top grid row.
                    EnableTetronimo(newTetromino0, new Vector2(2f, 27f)); //включение tetronimo на поле

                    // The ghost is made 0.2 s after activation and copies the piece's pose at that
                    // moment.
                    yield return new WaitForSeconds(0.2f);

                    SpawnGhostTetronimo(newTetromino0);
                    break;



                case 1: //second tetronimo

                    EnableTetronimo(newTetromino1, new Vector2(5f, 27f)); //включение tetronimo на поле

                    yield return new WaitForSeconds(0.2f);

                    SpawnGhostTetronimo(newTetromino1);
                    break;



                case 2: //third tetronimo

                    EnableTetronimo(newTetromino2, new Vector2(7f, 27f)); //включение tetronimo на поле

                    yield return new WaitForSeconds(0.2f);

                    SpawnGhostTetronimo(newTetromino2);
                    break;
            }

            // Marks the slot as used; its value equals its index, so the redraw loop skips it.
            TetronimoSteck[rand] = rand;

            ++NewTetronimoTrio;
            
        }
    }

    void EnableTetronimo(GameObject tetronimo, Vector2 position)
    {
        // The Animator is switched off before position and scale are set; currentTetronimo records
        // this piece for FloorUpCor's sound call.
        tetronimo.GetComponent<Animator>().enabled = false;
        tetronimo.transform.position = position; //тетромино в стартовую позицию в game field
        tetronimo.transform.localScale = new Vector3(1, 1, 1);
        tetronimo.GetComponent<Tetronimo>().enabled = true;
        currentTetronimo = tetronimo;
        onCollider(tetronimo.transform); //включение коллайдера
        tetronimo.GetComponent<Tetronimo>().StartCoroutine("AccelerationCor");
        // Pooled pieces may already carry a Rigidbody2D from earlier use; one is added only when
        // missing, with zero gravity so gravity does not pull it.
        if (tetronimo.GetComponent<Rigidbody2D>() == null)
        {
            tetronimo.AddComponent<Rigidbody2D>();
            tetronimo.GetComponent<Rigidbody2D>().gravityScale = 0; //сила гравитации
        }
    }

    IEnumerator ClearFieldCor()
    {

        // A half-second pause before a menu-mode wipe.
        yield return new WaitForSeconds(0.5f);

        ClearField();
    }

    IEnumerator DelRowParticleEmitCor(float Y)
    {
        // x 4.5 is the middle of columns 0 to 9, and y - 0.5 places the burst at the row's lower
        // edge; both systems emit for 0.2 s, then go quiet.
        DelParticles.position = new Vector3(4.5f, Y - 0.5f, 0f);
        ParticleSystem PS = DelParticles.GetChild(0).GetComponent<ParticleSystem>();
        // EmissionModule is a handle onto the live system, so setting rateOverTime on this local
        // changes the emission directly.
        ParticleSystem.EmissionModule Emiss0 = PS.emission;
        Emiss0.rateOverTime = 80;
        PS = DelParticles.GetChild(1).GetComponent<ParticleSystem>();
        ParticleSystem.EmissionModule Emiss1 = PS.emission;
        Emiss1.rateOverTime = 140;
        yield return new WaitForSeconds(0.2f);
        Emiss0.rateOverTime = 0;
        Emiss1.rateOverTime = 0;
    }

    public void GameOverCor()
    {
        Link.CanvasUI_.GameOverPanel();
        Globals.OnMenu = true;
    }

    

    IEnumerator FloorUpCor()
    {

        Image FloorUpAlarm = FloorUpAlarmPanel.GetComponent<Image>();
        // Seconds between rises: 30 at first, dropping by one after each rise until it reaches 9.
        // A random -1 to 1 s is added to each wait, so the first rise comes after 29 to 31 s.
        int Timer = 30;

        while (true)
        {
            float rand = UnityEngine.Random.Range(-1f, 1f);

            yield return new WaitForSeconds(Timer + rand);

            // After game over the loop keeps waiting but does nothing.
            if (!Globals.GameIsOver)
            {

                // If a fall animation is running, the rise waits a further 3 s; the flag is not
                // checked again after that.
                if (Globals.IsFallAnimation)
                {
                    yield return new WaitForSeconds(3);
                }

                FloorUpAlarmPanel.SetActive(true);

                // Three blinks of the warning panel: alpha rises by 5 × 0.07 = 0.35 over 0.15 s
                // and falls back the same way; the rise sound plays during the second blink.
                for (int x = 0; x < 3; x++)
                {
                    if (Globals.FX == 1)
                        Link.SourceFX_.PlayOneShot(Link.Data_.FloorUpTickSound, 0.8f);

                    for (int i = 0; i < 5; i++)
                    {
                        FloorUpAlarm.color += new Color(0, 0, 0, 0.07f);
                        yield return new WaitForSeconds(0.03f);
                    }

                    for (int i = 0; i < 5; i++)
                    {
                        FloorUpAlarm.color -= new Color(0, 0, 0, 0.07f);
                        yield return new WaitForSeconds(0.03f);
                    }

                    if (x == 1 && Globals.FX == 1)
                        SourceFX.PlayOneShot(Link.Data_.FloorUpSound, 0.4f);
                }

                FloorUpAlarmPanel.SetActive(false);
                // Needs the live piece that EnableTetronimo stored in currentTetronimo.
                currentTetronimo.GetComponent<Tetronimo>().PlayInOutSound(1);


                // FloorY, the grid rows and the floor object all move up two together;
                // GetTransformAtGridPosition and the ghost depend on FloorY matching the floor.
                Globals.FloorY += 2;
                MoveAllRowsUp();
                Floor.transform.position += new Vector3(0, 2, 0);  //поднимаем 


                // Recomputes the ghost's resting row against the shifted stack.
                if (GhostTetronimo != null)
                {
                    GhostTetronimo.GetComponent<GhostTetronimo>().MoveDown(); //фикс check is out of game field
                }

                if (Timer > 9)
                {
                    Timer--;
                }
            }

        }



    }

    IEnumerator FloorDown()
    {
        // Half a second after a clear, lowers the floor one row, but only while FloorY is above 0;
        // rows from 0 upward fall one row with it.
        if (Globals.FloorY > 0)
        {
            yield return new WaitForSeconds(0.5f);
            Globals.FloorY--;
            MoveAllRowsDown(0);
            Floor.transform.position += new Vector3(0, -1, 0); //переносим дно
            if (GhostTetronimo != null)
            {
                GhostTetronimo.GetComponent<GhostTetronimo>().MoveDown(); //фикс check is out of game field
            }
        }

    }

    IEnumerator ReviveFloorDownCor()
    {

        Globals.GameIsOver = true; //срабатывает OnCollision, left or right move();

        // Steps the floor down one row every 0.15 s until FloorY is 0; from 6 this takes six
        // steps, about 0.9 s.
        while (Globals.FloorY > 0)
        {
            yield return new WaitForSeconds(0.15f);
            Globals.FloorY--;
            MoveAllRowsDown(0);
            Floor.transform.position += new Vector3(0, -1, 0); //переносим дно
            if (GhostTetronimo != null)
            {
                GhostTetronimo.GetComponent<GhostTetronimo>().MoveDown(); //фикс check is out of game field
            }
        }

        // Play resumes only once the floor is fully down.
        Globals.GameIsOver = false;
    }

    IEnumerator InterstitialShowCor()
    {
        // Runs 0.2 s after DeleteRow; the request flag is cleared whether or not an interstitial
        // was shown.
        yield return new WaitForSeconds(0.2f);
        if (Globals.AddIsRequested)
        {
            Link.AddManager_.ShowInterstitial();
        }
        Globals.AddIsRequested = false;
    }

    IEnumerator VibrateCor(int time)
    {
        yield return new WaitForSeconds(0.22f);
        // The vibration setting and menu state are read after the 0.22 s delay, not when the clear
        // happened.
        if (Globals.Vibration == 1 && !Globals.OnMenu)
            Vibration.Vibrate(time);
    }

    IEnumerator MusicFadeIn(int index)
    {
        AudioClip Clip;
        float InValue;

        // Index 0 plays the menu clip and any other index the game clip; both fade up to 0.3.
        if (index == 0)
        {
            Clip = Link.Data_.MenuMusic;
            InValue = 0.3f;
        }
        else
        {
            Clip = Link.Data_.GameMusic;
            InValue = 0.3f;
        }

        SoundTrackSource.volume = 0f;
        SoundTrackSource.clip = Clip;
        SoundTrackSource.Play();

        // Five steps of 0.06, one every 0.05 s, take the volume from 0 to 0.3 in 0.25 s.
        for (int i = 0; i < 5; i++)
        {
            SoundTrackSource.volume += InValue / 5;

            yield return new WaitForSeconds(0.05f);
        }




    }
    IEnumerator MusicFadeOut(int index)
    {
        float OutValue;

        if (index == 0)
        {
            OutValue = 0.3f;
        }
        else
        {
            OutValue = 0.3f;
        }

        // Lowers the volume by 0.06 five times from its current level, so from 0.3 it reaches 0,
        // then pauses the track.
        for (int i = 0; i < 5; i++)
        {
            SoundTrackSource.volume -= OutValue / 5;

            yield return new WaitForSeconds(0.05f);
        }

        SoundTrackSource.Pause();




    }
    IEnumerator MusicFadeInOut()
    {

        // Fades down by 0.3 in total, switches to the game clip, then fades back up by the same
        // 0.3.
        for (int i = 0; i < 5; i++)
        {
            SoundTrackSource.volume -= 0.06f;
            yield return new WaitForSeconds(0.05f);
        }

        SoundTrackSource.clip = Link.Data_.GameMusic;
        SoundTrackSource.Play();

        for (int i = 0; i < 5; i++)
        {
            SoundTrackSource.volume += 0.06f;
            yield return new WaitForSeconds(0.05f);
        }


    }

    public void SaveGame()
    {
        // Stores the best score and four settings flags; the current score is not saved.
        PlayerPrefs.SetInt("bestScore", Globals.bestScore);
        PlayerPrefs.SetInt("FX", Globals.FX);
        PlayerPrefs.SetInt("Music", Globals.Music);
        PlayerPrefs.SetInt("Vibration", Globals.Vibration);
        PlayerPrefs.SetInt("NoAdd", Globals.NoAdd);
        
    }
}
