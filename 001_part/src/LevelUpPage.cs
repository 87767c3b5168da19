/*
 * Plays the level-up sequence. The star is hidden and the progress bar is collapsed to zero
 * height. After 1 s the filling sound plays and the bar tweens back over 3 s. After another 1 s
 * the star appears, either elastically from zero or bouncing down from 8x with a poof sound.
 * Particles then play, an optional 1 s pause follows, and NewMenuController increments the level.
 */
using UnityEngine;
using System.Collections;

public class LevelUpPage : MonoBehaviour 
{
	public Transform levelStar;
	public Transform levelUpProgressBar;
	public ParticleSystem particleEffect;
	public bool elasticScale = false;
	public bool delayUpperStarUpdating = true;
	
	public AudioClip starPoofSound;
	public AudioClip starFillingSound;
	
	public void PlayLevelUpEffect () 
	{
        StartCoroutine(_PlayLevelUpEffect());
	}

    private IEnumerator _PlayLevelUpEffect()
    {
        this.levelStar.gameObject.SetActiveRecursively(false);
        // The original scale is kept so the bar grows back to exactly its starting size.
        Vector3 oldScale = this.levelUpProgressBar.localScale;
        Vector3 newScale = oldScale;
        newScale.y = 0;
        this.levelUpProgressBar.localScale = newScale;
        yield return new WaitForSeconds(1f);

        this.audio.clip = this.starFillingSound;
        this.audio.Play();

        iTween.ScaleTo(this.levelUpProgressBar.gameObject, oldScale, 3.0f);

        yield return new WaitForSeconds(1f);

        if (this.elasticScale)
        {

            this.levelStar.localScale = Vector3.zero;
            this.levelStar.gameObject.SetActiveRecursively(true);
            iTween.ScaleTo(this.levelStar.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.08f, "easetype", "easeOutElastic"));
        }
        else
        {
            this.levelStar.localScale = new Vector3(8, 8, 8);
            this.levelStar.gameObject.SetActiveRecursively(true);
            iTween.ScaleTo(this.levelStar.gameObject, iTween.Hash("scale", Vector3.one, "time", 0.3f, "easetype", "easeOutBounce"));

            this.audio.clip = this.starPoofSound;
            this.audio.Play();

            yield return new WaitForSeconds(0.1f);
        }
        this.particleEffect.Play();

        // When enabled, this delay lets the particles play before the upper star count changes.
        if (this.delayUpperStarUpdating)
            yield return new WaitForSeconds(1f);

        StartCoroutine(NewMenuController.main.IncrementLevel());
    }
}
