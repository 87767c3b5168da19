/*
 * Stores the last awakened instance in main; SetRotationHelperVisible ignores its arguments and
 * does nothing.
 */
using UnityEngine;

public class RotationHelper : MonoBehaviour 
{
    public static RotationHelper main;

    private void Awake()
    {
        main = this;
    }


    public static void SetRotationHelperVisible(bool vis, float angleChange = 0, float opacity = -1)
	{
	}
}
