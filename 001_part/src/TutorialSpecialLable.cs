/*
 * Destroys itself if the tutorial mode was played; otherwise forces itself and all its children
 * active each frame.
 */
using UnityEngine;

public class TutorialSpecialLable : MonoBehaviour
{
    void Start()
    {
        if (SequenceCollection.HasPlayedMode(ModeType.Tutorial))
        {
            Destroy(gameObject);
        }
    }

    void Update()
    {
        gameObject.SetActiveRecursively(true);
    }
}
