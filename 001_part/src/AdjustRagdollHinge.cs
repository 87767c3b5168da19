/*
 * Switches a hinge joint between preset spring, limit and break-force settings for named poses.
 * Each public setter returns early if the component is destroyed, fetches the joint if none is
 * cached yet, and passes it to the matching HingeProperties. ApplyToJoint builds a new spring,
 * replaces the angle limits only when overrideLimits is set, and draws a new break force.
 */
using UnityEngine;

[RequireComponent(typeof(HingeJoint))]
public class AdjustRagdollHinge : MonoBehaviour {
	
	public HingeProperties defaultProperties;
	public HingeProperties defaultCrouchedProperties;
	public HingeProperties contractedProperties;
	public HingeProperties openedProperties;
	public HingeProperties crashedProperties;
	public HingeProperties victoryProperties;
	public HingeProperties failureProperties;

	private HingeJoint myJoint;
	private bool showDebugs=false;

	private void Reset()
	{
		myJoint = hingeJoint;
	}
	void Start () 
	{
		myJoint = hingeJoint;
	}
	public void SetContracted()
	{
		// Unity's overloaded comparison makes this true for a destroyed component that is still
		// referenced, such as after StumpGraphics destroys this script.
		if(!this)
			return;
		if(showDebugs)
			Debug.Log ("Contracted");
		// Covers calls that arrive before Start has cached the joint.
		if(!myJoint)
			myJoint = hingeJoint;
		contractedProperties.ApplyToJoint(myJoint);
	}
	public void SetOpened()
	{
		
		if(!this)
			return;
		if(showDebugs)
			Debug.Log ("Opened");
		if(!myJoint)
			myJoint = hingeJoint;
		openedProperties.ApplyToJoint(myJoint);
	}
	public void SetDefault()
	{
		if(!this)
			return;
		if(showDebugs)
			Debug.Log ("Default  at"+Time.time);
		if(!myJoint)
			myJoint = hingeJoint;
		defaultProperties.ApplyToJoint(myJoint);
	
	}
	public void SetCrouched()
	{
		if(!this)
			return;
		if(showDebugs)
			Debug.Log ("Crouched  at"+Time.time);
		if(!myJoint)
			myJoint = hingeJoint;
		defaultCrouchedProperties.ApplyToJoint(myJoint);
	}
	public void SetCrashed()
	{
		if(!this)
			return;
		if(showDebugs)
			Debug.Log ("Crashed");
		if(!myJoint)
			myJoint = hingeJoint;
		crashedProperties.ApplyToJoint(myJoint);
	}

	public void SetVictory()
	{
		if(!this)
			return;
		if(showDebugs)
			Debug.Log ("Victory");
		if(!myJoint)
			myJoint = hingeJoint;
		victoryProperties.ApplyToJoint(myJoint);
	}
	public void SetFailure()
	{
		if(!this)
			return;
		if(showDebugs)
			Debug.Log ("Failure");
		if(!myJoint)
			myJoint = hingeJoint;
		failureProperties.ApplyToJoint(myJoint);
	}


}

[System.Serializable]
public class HingeProperties
{
	public float springTargetPosition;
	public float spring=10;
	public float damper=0;

	public bool overrideLimits = false;
	public float minLimit = -180;
	public float maxLimit = 180;
	public float breakForceMinimum=Mathf.Infinity;
	public float breakForceMaximum=Mathf.Infinity;
	public void ApplyToJoint(HingeJoint hj)
	{
		if(hj==null)
			return;
		JointSpring js = new JointSpring();
		js.damper = damper;
		js.spring = spring;
		js.targetPosition = springTargetPosition;
		hj.spring = js;

		// With overrideLimits false the joint keeps the limits it already has.
		if(overrideLimits)
		{
			JointLimits jl = new JointLimits();
			jl.max = maxLimit;
			jl.min = minLimit;
			// Bounce values are copied from the current limits, so only min and max change.
			jl.maxBounce = hj.limits.maxBounce;
			jl.minBounce = hj.limits.minBounce;
			hj.limits = jl;
		}

		// Drawn again on every apply; equal bounds give a fixed force, while bounds of 100 and 300
		// give any value between them each time a pose is set.
		hj.breakForce = Random.Range(breakForceMinimum, breakForceMaximum);
	}
}
