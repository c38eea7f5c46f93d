/*
 * Animates a landed piece with a squash and a recovery, then snaps its minos to the grid. It then
 * hands control back to Game for the above-grid check, row deletion and input. The piece returns
 * to its pool either when Game raises OnClear or when all four minos have been deactivated. On
 * return, rotation is reset and any objects under the minos are destroyed. Mino local positions
 * are captured once in Awake and restored on each OnEnable, so a reused piece starts from its
 * prefab layout.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FallStretch : MonoBehaviour
{
    /// <summary>
    /// Awake writes one entry per direct child, so a piece may have at most four children.
    /// </summary>
    private Vector2[] MinoLocalPos = new Vector2[4];
    public bool DisableCorStarted;

    private void Awake()
    {
        int Iterator = 0;
        foreach (Transform Mino in gameObject.transform)
        {
            MinoLocalPos[Iterator] = Mino.localPosition;
            Iterator++;
        }
    }
    private void OnEnable()
    {
        // Subscribes only while active and unsubscribes in OnDisable, so an inactive pooled piece
        // ignores clears.
        Game.OnClear += ReturnToPool;
        // Обнуляем координаты и сортинг для переиспользования префаба
        int Iterator = 0;
        foreach (Transform Mino in gameObject.transform)
        {
            Mino.localPosition = MinoLocalPos[Iterator];
            Mino.GetComponent<SpriteRenderer>().sortingOrder = 0;
            Iterator++;
        }
    }
    private void OnDisable()
    {
        Game.OnClear -= ReturnToPool;
        DisableCorStarted = false;
    }
    private IEnumerator FallStretchCor()
    {
        // Сжатие
        for (int i = 0; i < 5; i++)
        {
            // Squashes along the local axis that is world-vertical: y at 0 or 180 degrees, x at 90
            // or 270.
            if (Mathf.Round(transform.rotation.eulerAngles.z) % 180 == 0)
            {
                // Five steps of 0.03 shrink the scale by 0.15 in total. Over the same steps
                // FallStretchAnim moves every mino down by 0.3 in total, and the second loop
                // reverses both.
                transform.localScale -= new Vector3(0, 0.03f, 0);
            }
            else
            {
                transform.localScale -= new Vector3(0.03f, 0, 0);
            }
            FallStretchAnim(-1);
            yield return new WaitForSeconds(0.004f);
        }
        // Возврат в обратном порядке
        for (int i = 0; i < 5; i++)
        {
            if(Mathf.Round(transform.rotation.eulerAngles.z) % 180 == 0)
            {
                transform.localScale += new Vector3(0, 0.03f, 0);
            }
            else
            {
                transform.localScale += new Vector3(0.03f, 0, 0);
            }
            FallStretchAnim(1);
            yield return new WaitForSeconds(0.004f);
        }
        
        // Знову нормал
        foreach (Transform Mino in transform)
        {
            // Sorting order -2 puts landed minos behind the order 0 given to pieces on enable.
            // Rounding snaps each mino to a cell before DeleteRow reads the field.
            Mino.GetComponent<SpriteRenderer>().sortingOrder = -2;
            Mino.position = Link.Game_.Round(Mino.position);
        }

        Link.Game_.StartCoroutine("EnableTetronimoCor");
        if (Link.Game_.CheckIsAboveGrid(GetComponent<Tetronimo>()))
        {
            Link.Game_.GameOver();
        }

        Link.Game_.DeleteRow();
        // Input returns only after the row deletion, so no move starts during a clear.
        Globals.CheckInput = true;
        Globals.IsFallAnimation = false;
    }
    private void FallStretchAnim(int Compress)
    {
        foreach (Transform Mino in gameObject.transform)
        {
            Mino.position += new Vector3(0, 0.06f * Compress, 0);
        }
    }
    public void TetronimoSetDesactive() // Выключение после того как все миноцы деактивированны
    {
        // A check that is already pending makes further calls do nothing until the coroutine
        // resets the flag.
        if (DisableCorStarted == false)
        {
            DisableCorStarted = true;
            StartCoroutine("SetDisactiveCor");
        }
    }
    private IEnumerator SetDisactiveCor()
    {
        // After one second, returns the piece to the pool only if none of its first four children
        // is active. Otherwise the flag is cleared so that a later call can check again.
        yield return new WaitForSeconds(1f);
        bool IsEmpty = true;
        for (int i = 0; i < 4; i++)
        {
            if (this.transform.GetChild(i).gameObject.activeSelf == true)
            {
                IsEmpty = false;
            }
        }
        DisableCorStarted = false;
        if (IsEmpty == true)
        {
            Debug.Log("Tetronimo disactive!");
            DisableCorStarted = false;
            ReturnToPool();
        }
    }
    void ReturnToPool()
    {
        // Обнуляем настройки
        transform.rotation = Quaternion.Euler(Vector3.zero);
        foreach (Transform Mino in transform)
        {
            Mino.gameObject.SetActive(true);
            Mino.rotation = Quaternion.Euler(Vector3.zero);

            // Objects attached under a mino are destroyed, so a reused piece starts without them.
            if (Mino.childCount > 0)
            {
                for (int i = 0; i < Mino.childCount; i++)
                {
                    Destroy(Mino.GetChild(i).gameObject);
                }
            }
        }

        GetComponent<PoolObject>().ReturnToPool();
    }
}
