/*
 * Draws a dotted path by revealing the sprites in pathPoints one after another. Start hides every
 * child. Play restarts the named _RunAnimation coroutine, which orients all points, hides them,
 * then activates one per interval; DisplayWithoutAnimating shows every child at once with fresh
 * orientations. isPlaying is the state shared between Play and the coroutine.
 */
using UnityEngine;
using System.Collections;

public class MapPathTracer : MonoBehaviour {
    
    public tk2dSprite[] pathPoints;
    public float timeBetweenPathPoints = 0.5f;
    public float randomizeAngleOfDottedLine = 15f;
    public bool isPlaying;
    
    void Start () {
        foreach(Transform child in transform)
        {
            child.gameObject.active = false;
        }
    }
    
    public void Play () {
        // A run still going is stopped and the path drawn again from the start; the stopped run
        // never reaches its end, so isPlaying is cleared here.
        StopCoroutine("_RunAnimation");
        isPlaying = false;
        // Starting by name is what lets StopCoroutine with the same string halt a run.
        StartCoroutine("_RunAnimation");
    }

    public void DisplayWithoutAnimating () {
        foreach(Transform child in transform)
        {
            child.gameObject.active = true;
        }

        OrientPoints();
    }

    
    IEnumerator _RunAnimation ()
    {
        // Guard against overlapping runs; isPlaying is cleared after the last point appears, or by
        // Play when it stops a run.
        if(isPlaying)
        {
            yield break;
        }
        isPlaying = true;
        
        
        OrientPoints();
        foreach (tk2dSprite point in pathPoints)
        {
            point.gameObject.active = false;
        }
        foreach (tk2dSprite point in pathPoints)
        {
            // The wait comes before each point, so the first dot appears after one interval; 10
            // points at 0.5 s take 5 s.
            yield return new WaitForSeconds(timeBetweenPathPoints);
            point.gameObject.active = true;
        }
        
        isPlaying = false;
    }
    
    /// <summary>
    /// Turns each sprite's up axis along the path: the first point faces its successor, the last
    /// faces away from its predecessor, and the rest use the sum of incoming and outgoing segments.
    /// The end cases read a neighbour, so this needs at least two points.
    /// </summary>
    private void OrientPoints()
    {
        for(int i = 0; i < pathPoints.Length; i++)
        {
            Vector3 orientation = Vector3.up;
            if(i == 0)
            {
                orientation = pathPoints[i+1].transform.position - pathPoints[i].transform.position;
            }
            else if(i == pathPoints.Length - 1)
            {
                orientation =   pathPoints[i].transform.position - pathPoints[i-1].transform.position;
            }
            else
            {
                // For example, previous (0,0), current (1,0) and next (1,1) give (1,0) + (0,1) =
                // (1,1), a 45° diagonal.
                orientation =   (pathPoints[i+1].transform.position - pathPoints[i].transform.position) +
                                (pathPoints[i].transform.position - pathPoints[i-1].transform.position);
            }
            
            // A random tilt about the z axis within plus or minus randomizeAngleOfDottedLine
            // degrees makes each dot sit slightly off the line; each call picks new tilts.
            orientation = Quaternion.AngleAxis(Random.Range(-randomizeAngleOfDottedLine, randomizeAngleOfDottedLine), Vector3.forward) * orientation;
            pathPoints[i].transform.rotation = Quaternion.FromToRotation(Vector3.up, orientation);
        }
    }
}
