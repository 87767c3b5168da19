/*
 * A static, string-keyed store of settings that lasts for the whole run. GetConfig unboxes with a
 * cast, so asking for a different type than the one stored throws.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameConfig : MonoBehaviour
{
	static Dictionary<string, object> config = new Dictionary<string, object>();
	
	void Start ()
	{
		DontDestroyOnLoad(gameObject);
	}
	
	public static T GetConfig<T>(string key, T defaultValue)
	{
		if (config.ContainsKey(key)) {
			return (T)config[key];
		}
		return defaultValue;
	}
	
	public static void SetConfig<T>(string key, T value)
	{
		config[key] = value;
	}
}
