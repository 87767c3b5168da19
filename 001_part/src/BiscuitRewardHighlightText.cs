/*
 * One second after start, colors the child text mesh once: highlightedColor if the player owns the
 * biscuit baker, otherwise unhighlightedColor.
 */
using System.Collections;
using UnityEngine;

public class BiscuitRewardHighlightText : MonoBehaviour
{
    public Color highlightedColor = Color.red;
    public Color unhighlightedColor = Color.black;

    private void Start ()
    {
        StartCoroutine(ChangeTheColorWithDelay());
    }

    IEnumerator ChangeTheColorWithDelay()
    {
        yield return new WaitForSeconds(1f);
        tk2dTextMesh tm = GetComponentInChildren<tk2dTextMesh>();
        // Without a child text mesh nothing happens, and the color is never updated again.
        if (tm)
        {
            tm.color = Score.hasBiscuitBaker ? highlightedColor : unhighlightedColor;
        }
    }
}
