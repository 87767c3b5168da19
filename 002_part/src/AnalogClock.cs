/*
 * Every frame, sets the hour, minute and second hand pivots' Z rotations from the local clock,
 * negated so the hands turn clockwise.
 */
using UnityEngine;
using System;

[Serializable]
public class AnalogClock : MonoBehaviour
{
	public Transform hourHandBase;
	public Transform minuteHandBase;
	public Transform secondHandBase;
	public void Update()
	{ 
		var time = DateTime.Now;
		Debug.Log (time.ToString("hh:mm:ss"));
		// The "%h" format gives the 12-hour value 1 to 12, so 3 PM gives -90 degrees.
		hourHandBase.eulerAngles = new Vector3(0, 0, int.Parse(time.ToString("%h")) * 30 *-1);
		minuteHandBase.eulerAngles = new Vector3(0, 0, time.Minute * 6f * -1);
		secondHandBase.eulerAngles = new Vector3(0, 0, time.Second * 6f * -1);
	}
}
