/*
 * Shows or hides an info label and a bouncing arrow built from the object's children. Awake hides
 * everything and records the local position of the first child carrying a tk2dTextMesh. Text and
 * arrow are toggled independently: the text methods touch every child except the arrow object, and
 * the arrow methods set showingArrow, which RepositionText reads to place the label.
 */
using UnityEngine;

public class MapInfoBox : MonoBehaviour
{
    public GameObject arrowBounceAnimation;
    public bool showingArrow;
    public Vector3 textWithArrowPosition;
    
    private tk2dTextMesh textmesh;
    
    void Awake()
    {
        HideText();
        HideArrow();
        // The first child with a text mesh wins; if none has one, textmesh stays null.
        foreach(Transform child in transform)
        {
            textmesh = child.GetComponent<tk2dTextMesh>();
            if(textmesh != null)
            {
                textWithArrowPosition = textmesh.transform.localPosition;
                break;
            }
        }
    }
    
    public void PlayArrow()
    {
        showingArrow = true;
        arrowBounceAnimation.gameObject.SetActiveRecursively(true);
        arrowBounceAnimation.GetComponentInChildren<Animation>().Play();
        RepositionText();
    }
    
    public void ShowText(string infoText)
    {
        foreach(Transform child in transform)
        {
            if(child.gameObject == arrowBounceAnimation.gameObject)
            {
                continue;
            }
            child.gameObject.active = true;
        }
        // The text is assigned only when it differs, so repeated calls with the same string leave
        // the mesh alone.
        if(textmesh != null && textmesh.text != infoText)
        {
            textmesh.text = infoText;
        }
        RepositionText();
    }
    
    public void HideText()
    {
        foreach(Transform child in transform)
        {
            if(child.gameObject == arrowBounceAnimation.gameObject)
            {
                continue;
            }
            child.gameObject.active = false;
        }
    }
    
    public void HideArrow()
    {
        showingArrow = false;
        arrowBounceAnimation.gameObject.SetActiveRecursively(false);
    }
    
    
    public void RepositionText()
    {
        if(showingArrow)
        {
            textmesh.transform.localPosition = textWithArrowPosition;
        }
        else // center it a bit
        {
            // Without the arrow the label moves 0.17 units left of the recorded spot, for example
            // x = 1.0 becomes 0.83.
            textmesh.transform.localPosition = textWithArrowPosition + new Vector3(-0.17f,0,0);
        }
    }
}
