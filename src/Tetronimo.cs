/*
 * Drives one falling piece of four child blocks that falls a fixed step per frame, follows a
 * dragged finger, rotates on a short tap and settles onto the board grid. Awake gathers the blocks
 * and shared scene objects; Start and OnEnable reset fall state and call Borders, whose extreme
 * blocks and offsets feed the clamping, wall-border and landing math. Update passes touch to
 * CheckUserInput while Globals.CheckInput is set. Landing goes through MoveDownEnd, which snaps
 * and lifts the piece, hands it to Link.Game_.UpgradeGrid, scores it and disables the component.
 * Static Globals flags and the Link.Data_ and Link.Game_ objects carry shared state.
 */
using System.Collections;
using UnityEngine;

public class Tetronimo : MonoBehaviour
{
	/// <summary>
	/// World units moved down on each frame while IsMoveDown is set; Update does not scale it by
	/// frame time.
	/// </summary>
	private float FallSpeed;
	/// <summary>
	/// Read from Link.Data_ in Start; AccelerationCor adds it to FallSpeed every 0.1 s while the
	/// piece is falling.
	/// </summary>
	private float Acceleration;
    public bool allowRotation = true;
	public bool limitRotation = true;
	/// <summary>
	/// True for touchRotateIntervalTime after RotateWaitCor starts, and tap rotation is refused
	/// during that window.
	/// </summary>
	private bool rotateTimerEnd;
	/// <summary>
	/// Seconds the touch has stayed stationary; once this exceeds RotateMaxTime, the next move
	/// re-anchors the drag.
	/// </summary>
	private float RotateTimer;
	private float touchRotateIntervalTime = 0.3f;
	private float RotateMaxTime = 0.2f;
    /// <summary>
    /// Colored and UnColored record full versus 0.45 alpha, so the fade and its sound run once per
    /// change rather than every frame.
    /// </summary>
    private bool Colored = true;
	private bool UnColored;
	/// <summary>
	/// Set when a released piece snaps to the ghost; FallParticleEmitCor then skips the landing
	/// burst once and clears the flag.
	/// </summary>
	private bool DownWithoutFX;
	/// <summary>
	/// True until a touch begins, and Moved events are ignored while it is set; MoveDownEnd sets it
	/// again on landing.
	/// </summary>
	private bool newFigure = true;
	private int individualScore;
	/// <summary>
	/// Set when a touch begins and cleared after any rotation attempt, so one touch rotates the
	/// piece at most once.
	/// </summary>
	private bool CanRotate;
	private bool NewDelta;
	/// <summary>
	/// Gates the per-frame fall in Update, tap rotation on release, and landing on trigger contact.
	/// </summary>
	private bool IsMoveDown;
    public Transform GhostTetrominoObj;
    public delegate void Method_int(int index);
    /// <summary>
    /// Raised with the angle applied to the blocks, and with its negation when a rotation is
    /// undone, only while a currentGhost-tagged object exists.
    /// </summary>
    public static event Method_int OnRotate;
	private Transform FallParticles;
	private Transform Walls;
	private SpriteRenderer BorderR;
	private SpriteRenderer BorderL;
	/// <summary>
	/// Extreme blocks found by Borders; left and right also drive the wall vibration and the border
	/// fade in Update.
	/// </summary>
	private Transform left;
	private Transform right;
	public Transform down;
	private Transform up;
	private Transform BordL;
	private Transform BordR;
	/// <summary>
	/// Trail holders, one per block, taken from the children of the Particles-tagged object.
	/// </summary>
	private Transform[] Particles = new Transform[4];
	public Transform[] Minos = new Transform[4];
	/// <summary>
	/// Set while a trigger overlap is active; it blocks tap rotation and makes Rotate undo the
	/// turn.
	/// </summary>
	private bool IsOnTrigger;
	public int ThisTetronimoIndex;
	/// <summary>
	/// Offsets of the extreme blocks from the piece pivot, set by Borders and used for clamping and
	/// wall placement.
	/// </summary>
	public float maxRight;
	public float maxLeft;
	public float maxDown;
	public float maxUp;
	public int tetronimoColorIndex;
	public float Speed;
	/// <summary>
	/// Edge latches, so a wall vibration fires once per contact and re-arms after the block leaves
	/// the edge.
	/// </summary>
	private bool WallVibratedLeft;
	private bool WallVibratedRight;
	/// <summary>
	/// True for 0.5 s after a land sound request, suppressing further land sounds during that time.
	/// </summary>
	private bool IsPlayingFloorSound;
	/// <summary>
	/// Drag anchor in world space, reset when a touch begins and when re-anchoring after a pause.
	/// </summary>
	private Vector2 startTouchPos = Vector3.zero;
    private Vector2 thisTouchPos = Vector3.zero;
    /// <summary>
    /// Pivot minus finger at the anchor, so the piece keeps its offset from the finger while
    /// dragged.
    /// </summary>
    private Vector2 deltaToTouch = Vector3.zero;
	private Vector2 tetronimoMustPos = Vector3.zero;
	private Vector2 tetronimoWay = Vector3.zero;
	/// <summary>
	/// Touch start that is never re-anchored; on release it measures total travel to tell a tap
	/// from a drag.
	/// </summary>
	private Vector2 firstStartPosition = Vector3.zero;
	/// <summary>
	/// Blocks on the lowest row, stored at their child index with the other slots null; filled by
	/// Borders.
	/// </summary>
	private Transform[] downs = new Transform[4];

	/// <summary>
	/// Fills Minos in child order, so more than four children would index past the array. Walls
	/// child 0 is the left border and child 1 the right.
	/// </summary>
	private void Awake()
	{
		int index = 0;
		foreach (Transform mino in transform)
		{
			Minos[index] = mino;
			index++;
		}
		for (int i = 0; i < Minos.Length; i++)
		{
			Particles[i] = GameObject.FindGameObjectWithTag("Particles").transform.GetChild(i);
		}
        FallParticles = GameObject.FindGameObjectWithTag("FallParticles").transform;
        Walls = GameObject.FindGameObjectWithTag("Walls").transform;
        BorderL = Walls.GetChild(0).GetComponent<SpriteRenderer>();
        BorderR = Walls.GetChild(1).GetComponent<SpriteRenderer>();
        BordL = Walls.GetChild(0).transform;
        BordR = Walls.GetChild(1).transform;
	}

    private void Start()
	{
		// The extremes must exist before Update reads left, right and down.
		Borders();
		individualScore = Link.Data_.individualScore;
		Acceleration = Link.Data_.Acceleration;
		IsMoveDown = true;
		for (int i = 0; i < Minos.Length; i++)
		{
			Particles[i] = GameObject.FindGameObjectWithTag("Particles").transform.GetChild(i);
			Particles[i].position = Minos[i].position;
		}
        var PS = FallParticles.GetChild(0).GetComponent<ParticleSystem>();
        var Emiss0 = PS.emission;
        // Both landing-burst systems start silent, so nothing is emitted until FallParticleEmitCor
        // runs.
        Emiss0.rateOverTime = 0;
        PS = FallParticles.GetChild(1).GetComponent<ParticleSystem>();
        var Emiss1 = PS.emission;
        Emiss1.rateOverTime = 0;
	}

    private void OnEnable()
	{
		// Unity calls OnEnable after Awake but before Start, so Particles is already filled here
		// on the first enable.
		FallSpeed = Link.Data_.FallSpeed;
        Borders();
        IsMoveDown = true;
        for (int i = 0; i < Minos.Length; i++)
        {
            Particles[i].position = Minos[i].position;
        }

        var PS = FallParticles.GetChild(0).GetComponent<ParticleSystem>();
        var Emiss0 = PS.emission;
        Emiss0.rateOverTime = 0;
        PS = FallParticles.GetChild(1).GetComponent<ParticleSystem>();
        var Emiss1 = PS.emission;
        Emiss1.rateOverTime = 0;

        rotateTimerEnd = false;
		IsOnTrigger = false;
		Globals.IsFallAnimation = false;
		// Border sprites are picked from Link.Data_.Borders by tetronimoColorIndex.
		BorderL.sprite = Link.Data_.Borders[tetronimoColorIndex];
		BorderR.sprite = Link.Data_.Borders[tetronimoColorIndex];
		// Trail emission is switched on 0.2 s later by ParticleDelayCor.
		StartCoroutine("ParticleDelayCor");
	}

    private void OnDisable()
	{
		Globals.IsFallAnimation = false;
		IsMoveDown = false;
		// Untagged is one of the two parent tags that OnOtherTetronimo and OnTriggerEnter2D treat
		// as landed blocks.
		tag = "Untagged";
		enabled = false;
	}

	private void Update()
	{
		// Pause or game-over freezes input, trails and the fall alike.
		if (Globals.Paused || Globals.GameIsOver)
		{
			return;
		}
		if (!Globals.OnMenu)
		{
            if (Globals.CheckInput)
			{
				CheckUserInput();
                // Centers the walls vertically on the piece: bottom block y plus half the height.
                // Blocks spanning y 5 to 8, with maxDown -1 and maxUp 2, put the walls at 6.5.
                Walls.position = new Vector3(Walls.position.x, down.position.y + (maxUp - maxDown) / 2f, 0f);
				// The board spans x 0 to 9, so thresholds of 0.05 and 8.95 mean a block is
				// touching an edge.
				if (left.position.x <= 0.05f)
				{
					if (!WallVibratedLeft)
					{
						if (Globals.Vibration == 1 && !Globals.OnMenu)
						{
							Vibration.Vibrate(25);
						}
						WallVibratedLeft = true;
					}
				}
				else if (WallVibratedLeft)
				{
					WallVibratedLeft = false;
				}
				if (right.position.x >= 8.95f)
				{
					if (!WallVibratedRight)
					{
						if (Globals.Vibration == 1 && !Globals.OnMenu)
						{
							Vibration.Vibrate(25);
						}
						WallVibratedRight = true;
					}
				}
				else if (WallVibratedRight)
				{
					WallVibratedRight = false;
				}
                // Border alpha falls by 0.52 per unit of distance from the edge: a left block at x
                // 1 gives 0.48, and at x 0 gives 1.
                BorderL.color = new Color(1f, 1f, 1f, 1f - left.position.x * 0.52f);
                BorderR.color = new Color(1f, 1f, 1f, 1f - (9f - right.position.x) * 0.52f);
                // The two scales mirror each other: 2 at the edge and 1 one unit in (left block at
                // x 1, or right block at x 8).
                BordL.localScale = new Vector3(2f - left.position.x, 2f - left.position.x, 1f);
                BordR.localScale = new Vector3(-7f + right.position.x, -7f + right.position.x, 1f);
			}
			else
			{
                // The borders stay hidden while input is off, such as after landing.
                BorderL.color = new Color(1f, 1f, 1f, 0f);
                BorderR.color = new Color(1f, 1f, 1f, 0f);
            }
        }
		for (int j = 0; j < Minos.Length; j++)
		{
			// Skips slots whose block has been destroyed.
			if (Minos[j] != null)
			{
				Particles[j].position = Minos[j].position;
			}
		}
		if (IsMoveDown)
		{
			// Moves in world space, so the piece falls straight down whatever its rotation.
			transform.Translate(Vector3.down * FallSpeed, Space.World);
		}
	}

	/// <summary>
	/// Dims all blocks to 0.45 alpha and plays the in sound, marking the piece as overlapping.
	/// </summary>
	private void offCurrentTetronimoColor()
	{
		foreach (Transform mino in transform)
		{
			Color color = mino.GetComponent<SpriteRenderer>().color;
			mino.GetComponent<SpriteRenderer>().color = new Color(color.r, color.g, color.b, 0.45f);
		}
		PlayInOutSound(0);
		Colored = false;
		UnColored = true;
	}

	/// <summary>
	/// Restores full alpha and plays the out sound.
	/// </summary>
	public void onCurrentTetronimoColor()
	{
		foreach (Transform mino in transform)
		{
			Color color = mino.GetComponent<SpriteRenderer>().color;
			mino.GetComponent<SpriteRenderer>().color = new Color(color.r, color.g, color.b, 1f);
		}
		PlayInOutSound(1);
		Colored = true;
		UnColored = false;
	}

    private void CheckUserInput()
    {
        // Only the first touch is read.
        if (Input.touchCount <= 0) return;

        Touch touch = Input.GetTouch(0);

        if (touch.phase == TouchPhase.Began)
        {
            Globals.IsFallAnimation = true;
            newFigure = false;
            CanRotate = true;
            startTouchPos = Camera.main.ScreenToWorldPoint(touch.position);
            firstStartPosition = Camera.main.ScreenToWorldPoint(touch.position);
            // Stores the pivot's offset from the finger, so the piece does not jump to the touch
            // point.
            deltaToTouch = new Vector2(transform.position.x - startTouchPos.x, transform.position.y - startTouchPos.y);
            RotateTimer = 0f;
        }

        if (touch.phase == TouchPhase.Stationary)
        {
            RotateTimer += Time.deltaTime;
            if (!NewDelta)
            {
                NewDelta = true;
            }
        }

        if (touch.phase == TouchPhase.Moved && !newFigure)
        {
            // After a pause longer than RotateMaxTime, the anchor moves to the current finger
            // position, so the next drag starts from there.
            if (RotateTimer > RotateMaxTime && NewDelta)
            {
                startTouchPos = Camera.main.ScreenToWorldPoint(touch.position);
                deltaToTouch = new Vector2(transform.position.x - startTouchPos.x, transform.position.y - startTouchPos.y);
                StopCoroutine("NewDeltaWaitCor");
                NewDelta = false;
                RotateTimer = 0f;
            }

            thisTouchPos = Camera.main.ScreenToWorldPoint(touch.position);
            tetronimoMustPos = new Vector3(thisTouchPos.x + deltaToTouch.x, thisTouchPos.y + deltaToTouch.y, 3f);
            // Distance from the anchor; the piece follows only once this exceeds 0.65 units, so
            // small jitters during a tap do not move it.
            tetronimoWay = new Vector2(startTouchPos.x - Camera.main.ScreenToWorldPoint(touch.position).x,
                                       startTouchPos.y - Camera.main.ScreenToWorldPoint(touch.position).y);

            if (Mathf.Abs(tetronimoWay.magnitude) > 0.65f)
            {
                // Dragging stops the fall, and CheckIsOutOfGrid then clamps the new position.
                IsMoveDown = false;
                transform.position = tetronimoMustPos;
                CheckIsOutOfGrid();

                // The fade tracks overlap: it dims on entering occupied cells and restores on
                // leaving them.
                if (OnOtherTetronimo() && Colored)
                {
                    offCurrentTetronimoColor();
                }
                if (!OnOtherTetronimo() && UnColored)
                {
                    onCurrentTetronimoColor();
                }
            }
        }

        if (touch.phase == TouchPhase.Ended)
        {
            Globals.IsFallAnimation = false;
            // Travel from the original touch start, unaffected by re-anchoring.
            tetronimoWay = new Vector2(firstStartPosition.x - Camera.main.ScreenToWorldPoint(touch.position).x,
                                       firstStartPosition.y - Camera.main.ScreenToWorldPoint(touch.position).y);

            // Released over occupied cells: the piece jumps to the ghost's position and lands
            // without a burst.
            if (OnOtherTetronimo())
            {
                transform.position = GameObject.FindGameObjectWithTag("currentGhost").transform.position;
                onCurrentTetronimoColor();
                DownWithoutFX = true;
                MoveDownEnd();
            }
            else if (Mathf.Abs(tetronimoWay.magnitude) <= 0.25 && IsMoveDown)
            {
                // A tap of 0.25 units or less rotates the piece only while it is falling, outside
                // the cooldown and any trigger, and not resting on something.
                if (!rotateTimerEnd && allowRotation && CanRotate && !IsOnTrigger && !Globals.IsFallAnimation && !CheckUnder())
                {
                    Rotate(true);
                }
            }
            else
            {
                // Dropped elsewhere or after a drag: it snaps to the grid, then lands if resting or
                // resumes falling at base speed.
                transform.position = Link.Game_.Round(transform.position);
                if (CheckUnder())
                {
                    MoveDownEnd();
                }
                else
                {
                    IsMoveDown = true;
                    FallSpeed = Link.Data_.FallSpeed;
                }
            }
        }
    }


    /// <summary>
    /// Probes the cell under each block: a 0.4-unit ray starting 0.8 below the block center covers
    /// 0.8 to 1.2 below it. Hits on blocks whose parent is tagged Tetronimo are ignored, so only
    /// the floor and landed pieces count; returns true at the first hit.
    /// </summary>
    public bool CheckUnder()
	{
		foreach (Transform mino in transform)
		{
			RaycastHit2D hit = Physics2D.Raycast(mino.transform.position + new Vector3(0f, -0.8f, 0f), new Vector2(0f, -1f), 0.4f);
			if (hit.collider && hit.collider.transform.parent.tag != "Tetronimo")
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Rotates the piece by 90 degrees with a wall kick, undoing the turn if it ends below the
	/// floor, in overlap, inside a trigger or resting on something.
	/// </summary>
	private void Rotate(bool touch)
	{
		int angle = 0;
		// Starts the tap-rotation cooldown whether or not the rotation is kept.
		StartCoroutine("RotateWaitCor");
		Vector2 startPosition = transform.position;
		Quaternion rotation = transform.rotation;
		// With limitRotation the piece toggles between two orientations: z 0 turns to 90, and z 90
		// turns back to 0.
		if (limitRotation)
		{
			if (transform.rotation.eulerAngles.z >= 90f)
			{
				transform.Rotate(0f, 0f, -90f);
				// The blocks turn the opposite way, so each block's sprite keeps its screen
				// orientation.
				RotateMinos(90);
				angle = 90;
				if (GameObject.FindGameObjectWithTag("currentGhost") != null)
				{
					OnRotate(90);
				}
			}
			else
			{
				transform.Rotate(0f, 0f, 90f);
				RotateMinos(-90);
				angle = -90;
				if (GameObject.FindGameObjectWithTag("currentGhost") != null)
				{
					OnRotate(-90);
				}
			}
		}
		else
		{
			transform.Rotate(0f, 0f, 90f);
			RotateMinos(-90);
			angle = -90;
			if (GameObject.FindGameObjectWithTag("currentGhost") != null)
			{
				OnRotate(-90);
			}
		}
		// Two kick passes: each block left of x 0 shifts the piece one unit right, and each block
		// right of x 9 shifts it one unit left.
		for (int i = 0; i < 2; i++)
		{
			foreach (Transform mino in transform)
			{
				Vector2 minoPosition = mino.position;
				if (minoPosition.x < 0f)
				{
					transform.position += new Vector3(1f, 0f, 0f);
				}
				if (minoPosition.x > 9f)
				{
					transform.position += new Vector3(-1f, 0f, 0f);
				}
                // A block below the floor restores the pivot and rotation, re-syncs the blocks and
                // the ghost, then lands the piece at once.
                if (minoPosition.y < Globals.FloorY)
				{
					transform.position = startPosition;
					transform.rotation = rotation;
					RotateMinos(-angle);
					if (GameObject.FindGameObjectWithTag("currentGhost") != null)
					{
						OnRotate(-angle);
					}
					MoveDownEnd();
					return;
				}
			}
		}
		// Any blocked result undoes the turn; only a kept turn plays the sound and recomputes the
		// extremes.
		if (OnOtherTetronimo() || IsOnTrigger || CheckUnder())
		{
			transform.position = startPosition;
			transform.rotation = rotation;
			RotateMinos(-angle);
			if (GameObject.FindGameObjectWithTag("currentGhost") != null)
			{
				OnRotate(-angle);
			}
		}
		else
		{
			PlayRotateSound("down");
			Borders();
		}
		CanRotate = false;
	}

	/// <summary>
	/// Rounds each block to its grid cell and asks Link.Game_ what occupies it. Empty cells, this
	/// piece's own blocks, and blocks whose parent tag is neither Untagged nor OldTetronimo are
	/// skipped; any other occupant counts as an overlap.
	/// </summary>
	public bool OnOtherTetronimo()
	{
		foreach (Transform mino in transform)
		{
			Vector2 cell = Link.Game_.Round(mino.position);
			if (Link.Game_.GetTransformAtGridPosition(cell) == null || Link.Game_.GetTransformAtGridPosition(cell).parent == transform || (Link.Game_.GetTransformAtGridPosition(cell).parent.tag != "Untagged" && Link.Game_.GetTransformAtGridPosition(cell).parent.tag != "OldTetronimo"))
			{
				continue;
			}
			return true;
		}
		return false;
	}

    private void OnTriggerEnter2D(Collider2D col)
    {
        // Landed pieces are tagged Untagged or OldTetronimo; contact with one lands the piece only
        // while it is falling and CheckUnder finds support.
        if (col.tag == "Untagged" || col.tag == "OldTetronimo")
        {
            if (IsMoveDown && CheckUnder())
            {
                MoveDownEnd();
            }
        }

        // Any trigger contact stops the trail and blocks rotation until exit.
        ParticleEmission(0, 0);
        IsOnTrigger = true;
    }

    private void OnTriggerExit2D(Collider2D col)
	{
		IsOnTrigger = false;
		// Exit restarts the rotation cooldown and turns the trail back on.
		StartCoroutine("RotateWaitCor");
		ParticleEmission(3, 30);
	}

    /// <summary>
    /// Settles the piece; afterwards input is off globally and this component is disabled.
    /// </summary>
    private void MoveDownEnd()
    {
        Globals.CheckInput = false;
        Globals.IsFallAnimation = true;
        ParticleEmission(0, 0);
        IsMoveDown = false;
        // Snaps to the grid first, so the lifts below move whole cells.
        transform.position = Link.Game_.Round(transform.position);

        if (transform.position.y < Globals.FloorY)
        {
            while (transform.position.y < Globals.FloorY)
            {
                transform.position += new Vector3(0f, 1f, 0f);
            }
        }

        // Lifts the piece one cell at a time until no block overlaps a landed block.
        if (GetComponent<Tetronimo>().OnOtherTetronimo())
        {
            while (GetComponent<Tetronimo>().OnOtherTetronimo())
            {
                transform.position += new Vector3(0f, 1f, 0f);
            }
        }

        Destroy(GetComponent<Rigidbody2D>());
        // Keeps the bottom block at or above FloorY.
        if (transform.position.y < Globals.FloorY - maxDown)
        {
            transform.position = new Vector3(transform.position.x, Globals.FloorY - maxDown);
        }

        // If the probe finds nothing beneath, the piece moves down one cell.
        if (!GetComponent<Tetronimo>().CheckUnder())
        {
            transform.position += new Vector3(0f, -1f, 0f);
        }

        // Grid registration comes after all position adjustments.
        Link.Game_.UpgradeGrid(GetComponent<Tetronimo>());
        StartCoroutine("FallParticleEmitCor");
        Link.Game_.StartCoroutine("VibrateCor", 25);

        // The ghost is removed once the piece lands.
        if (GameObject.FindGameObjectWithTag("currentGhost") != null)
        {
            Destroy(GameObject.FindGameObjectWithTag("currentGhost"));
        }

        if (!Globals.OnMenu)
        {
            Globals.currentScore += individualScore;
        }

        // Both tags are recognized as landed by OnOtherTetronimo and OnTriggerEnter2D.
        if (Globals.OnMenu)
        {
            tag = "OldTetronimo";
        }
        else
        {
            tag = "Untagged";
        }

        FallSpeed = Link.Data_.FallSpeed;
        newFigure = true;
        GetComponent<FallStretch>().StartCoroutine("FallStretchCor");

        BorderL.color = new Color(1f, 1f, 1f, 0f);
        BorderR.color = new Color(1f, 1f, 1f, 0f);

        if (down.position.y < 0.7f)
        {
            PlayLandSound("floor");
        }
        else
        {
            PlayLandSound("tetronimo");
        }

        // Disabling triggers OnDisable, which clears IsMoveDown and sets the tag to Untagged.
        enabled = false;
    }


    /// <summary>
    /// The loop leaves pitch at 0.8 + 0.04 times the largest whole number below x + 1, so pivot x 4
    /// gives 0.96. Direction "down" then forces pitch 1 at volume 0.7; any other direction keeps
    /// the column pitch at volume 0.3.
    /// </summary>
    private void PlayRotateSound(string Direction)
    {
        float volume = 0.7f;

        for (int i = 0; i < transform.position.x + 1f; i++)
        {
            Link.SourceTap_.pitch = 0.8f + 0.04f * i;
        }

        if (Direction == "down")
        {
            Link.SourceTap_.pitch = 1f;
        }
        else
        {
            volume = 0.3f;
        }

        if (Globals.FX == 1)
        {
            Link.SourceTap_.PlayOneShot(Link.Data_.rotateSound, volume);
        }
    }



    /// <summary>
    /// Plays the landing clip unless on the menu, with FX off, or within 0.5 s of the previous
    /// call; the 0.5 s wait restarts on every call, even when no clip plays.
    /// </summary>
    private void PlayLandSound(string surface)
    {
        if (!Globals.OnMenu && Globals.FX == 1 && !IsPlayingFloorSound)
        {
            Link.SourceFX_.PlayOneShot(Link.Data_.landingSound);
        }
        StartCoroutine("LandSoundWaitCor");
    }


    /// <summary>
    /// Index 0 plays the in clip and 1 the out clip; any other index plays nothing, and both clips
    /// require Globals.FX to be 1.
    /// </summary>
    public void PlayInOutSound(int index)
    {
        float volume = 1f;

        if (index == 0 && Globals.FX == 1)
        {
            Link.SourceFX_.PlayOneShot(Link.Data_.inSound, volume);
        }

        if (index == 1 && Globals.FX == 1)
        {
            Link.SourceFX_.PlayOneShot(Link.Data_.outSound, volume);
        }
    }


    /// <summary>
    /// Clamps the pivot so the extreme blocks stay within x 0 to 9 and at or above FloorY, and caps
    /// pivot y at 22. With maxLeft -1, pivot x cannot go below 1. Each clamp rebuilds the position
    /// with z 0.
    /// </summary>
    private void CheckIsOutOfGrid()
	{
		if (transform.position.x < -maxLeft)
		{
			transform.position = new Vector3(-maxLeft, transform.position.y);
		}
		if (transform.position.x > 9f - maxRight)
		{
			transform.position = new Vector3(9f - maxRight, transform.position.y);
		}
        if (transform.position.y < Globals.FloorY - maxDown)
        {
            transform.position = new Vector3(transform.position.x, Globals.FloorY - maxDown);
        }
        if (transform.position.y >= 22f)
        {
            transform.position = new Vector3(transform.position.x, 22f);
        }
	}

	/// <summary>
	/// Finds the extreme blocks by comparing each block's rounded position with the current
	/// extreme's raw position, starting from child 0. It then stores their offsets from the pivot.
	/// </summary>
	private void Borders()
	{
		left = transform.GetChild(0);
		right = transform.GetChild(0);
		down = transform.GetChild(0);
		up = transform.GetChild(0);
		int index = 0;
		for (int i = 0; i < 4; i++)
		{
			downs[i] = null;
		}
		foreach (Transform mino in transform)
		{
			Vector2 rounded = Link.Game_.Round(mino.position);
			if (rounded.x < left.position.x)
			{
				left = mino;
			}
			if (rounded.x > right.position.x)
			{
				right = mino;
			}
			if (rounded.y < down.position.y)
			{
				down = mino;
			}
			if (rounded.y > up.position.y)
			{
				up = mino;
			}
		}
		foreach (Transform mino in transform)
		{
			// Uses exact float equality with the bottom block; downs keeps child indexes, so gaps
			// stay null.
			if (mino.position.y == down.position.y)
			{
				downs[index] = mino;
			}
			index++;
		}
		maxLeft = left.position.x - transform.position.x;
		maxRight = right.position.x - transform.position.x;
		maxDown = down.position.y - transform.position.y;
		maxUp = up.position.y - transform.position.y;
	}

	/// <summary>
	/// Spins each block about its own center.
	/// </summary>
	public void RotateMinos(int Angle)
	{
		foreach (Transform mino in transform)
		{
			mino.Rotate(new Vector3(0f, 0f, Angle));
		}
	}

	private IEnumerator RotateWaitCor()
	{
		rotateTimerEnd = true;
		yield return new WaitForSeconds(touchRotateIntervalTime);
		rotateTimerEnd = false;
	}

	private IEnumerator LandSoundWaitCor()
	{
		IsPlayingFloorSound = true;
		yield return new WaitForSeconds(0.5f);
		IsPlayingFloorSound = false;
	}

	private IEnumerator NewDeltaWaitCor()
	{
		NewDelta = true;
		yield return new WaitForSeconds(0.2f);
		NewDelta = false;
	}

	/// <summary>
	/// Starts from the base speed and adds Acceleration every 0.1 s while the piece is falling and
	/// the game is neither paused nor over; whenever the fall stops, it resets to the base speed.
	/// </summary>
	private IEnumerator AccelerationCor()
	{
		FallSpeed = Link.Data_.FallSpeed;
		while (true)
		{
			yield return new WaitForSeconds(0.1f);
			if (!Globals.Paused && !Globals.GameIsOver && IsMoveDown)
			{
				FallSpeed += Acceleration;
			}
			if (!IsMoveDown)
			{
				FallSpeed = Link.Data_.FallSpeed;
			}
		}
	}

	private IEnumerator ParticleDelayCor()
	{
		yield return new WaitForSeconds(0.2f);
		ParticleEmission(3, 30);
	}

	private IEnumerator FallParticleEmitCor()
	{
        if (!DownWithoutFX) { 
            // The burst sits 0.6 below the bottom block's center; systems 0 and 1 emit at rates 15
            // and 40 for 0.2 s.
            FallParticles.position = transform.position + new Vector3(0f, maxDown - 0.6f, 0f);

            var PS = FallParticles.GetChild(0).GetComponent<ParticleSystem>();
            var Emiss0 = PS.emission;
            Emiss0.rateOverTime = 15;
            PS = FallParticles.GetChild(1).GetComponent<ParticleSystem>();
            var Emiss1 = PS.emission;
            Emiss1.rateOverTime = 40;
            yield return new WaitForSeconds(0.2f);
            Emiss0.rateOverTime = 0;
            Emiss1.rateOverTime = 0;
        }
        else
        {
            DownWithoutFX = false;
        }
	}

	/// <summary>
	/// Colors both trail systems of each of the four holders with the piece color and sets their
	/// rate over distance; 0, 0 stops the trails and 3, 30 restarts them.
	/// </summary>
	public void ParticleEmission(int Rate0, int Rate1)
	{
		for (int i = 0; i < 4; i++)
        {
            var PS = Particles[i].GetComponentsInChildren<ParticleSystem>()[0];
            var Main = PS.main;               
            var Emiss = PS.emission;
            Main.startColor = Link.Data_.tetronimoColor[tetronimoColorIndex];
            Emiss.rateOverDistance = Rate0;

            // Activated first because GetComponentsInChildren without arguments skips inactive
            // objects, so index 1 would otherwise be missing.
            Particles[i].GetChild(1).gameObject.SetActive(true);
            PS = Particles[i].GetComponentsInChildren<ParticleSystem>()[1];
            Main = PS.main;
            Emiss = PS.emission;
            Main.startColor = Link.Data_.tetronimoColor[tetronimoColorIndex];
            Emiss.rateOverDistance = Rate1;
        }
	}
}
