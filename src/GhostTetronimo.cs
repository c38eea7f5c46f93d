/*
 * Draws a faint copy of the active piece at the lowest row it can drop to.
 * Game.SpawnGhostTetronimo builds it from a copy of the piece and sets
 * currentActiveTetronimoTransform. Update re-runs MoveDown whenever the piece's x or rotation
 * differs, and Game calls MoveDown itself after floor moves. Each Tetronimo.OnRotate angle is
 * applied to every mino of the ghost.
 */
using UnityEngine;

public class GhostTetronimo : MonoBehaviour
{
    public Transform currentActiveTetronimoTransform;

    void Awake()
    {
        Tetronimo.OnRotate += RotateMinos;
    }

    void OnDestroy()
    {
        Tetronimo.OnRotate -= RotateMinos;
    }

    private void OnDisable()
    {
        Tetronimo.OnRotate -= RotateMinos;
    }

    // Start is called before the first frame update
    void Start()
    {
        //удаляем все, кроме SpriteRenderer и делаем полупрозрачным black
        tag = "currentGhost";

        foreach (Transform mino in transform)
        {           
            mino.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 0.2f);
            mino.GetComponent<SpriteRenderer>().sortingOrder = -2;
            mino.GetComponent<BoxCollider2D>().enabled = false;
        }

        MoveDown();
    }

    // Update is called once per frame
    void Update()
    {
        FollowActiveTetronimo();
    }

    void FollowActiveTetronimo()
    {
        if (!Globals.Paused && !Globals.GameIsOver)
        {
            if (transform.position.x != Mathf.Abs(currentActiveTetronimoTransform.position.x))
            {
                MoveDown();
            }

            if (transform.rotation.z!= currentActiveTetronimoTransform.rotation.z)
            {
                MoveDown();
            }
        }

        
    }

    public void MoveDown()
    {
        //устанавливаем position and rotation
        transform.position = Link.Game_.Round(currentActiveTetronimoTransform.position);
        transform.rotation = currentActiveTetronimoTransform.rotation;

        // Steps down until the first blocked row, then up until the position is valid, so the
        // ghost stops one row above the block; if the start is blocked, only the upward loop moves
        // it.
        while (CheckIsValidPosition())
        {
            transform.position += new Vector3(0, -1, 0);
        }

        while (!CheckIsValidPosition())
        {
            transform.position += new Vector3(0, 1, 0);
        }
    }

    bool CheckIsValidPosition()
    {
        foreach (Transform mino in transform)
        {
            Vector2 pos = Link.Game_.Round(mino.position);

            if (pos.y < Globals.FloorY) //ghost out of game field
            {
                return false;
            }

            Transform unit = Link.Game_.GetTransformAtGridPosition(pos);

            if (unit != null && unit.parent != transform)
            {
                // Only landed pieces, tagged "Untagged" or "OldTetronimo", block the ghost; cells
                // of the live piece, tagged "Tetronimo", are ignored.
                if (unit.parent.tag == "Untagged" || unit.parent.tag == "OldTetronimo")
                {
                    return false;
                }
            }
        }
        return true;
    }

    void RotateMinos(int Angle)
    {
        foreach (Transform mino in transform)
        {
            mino.Rotate(new Vector3(0,0,Angle));
        }
    }
}
