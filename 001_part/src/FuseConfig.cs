/*
 * Reads game configuration values by key from FuseAPI and converts them to int, string or float.
 * Each getter returns the caller's default while fuseAvailable is false, and also when the value
 * is null or empty.
 */
using UnityEngine;

public class FuseConfig : MonoBehaviour
{
	public static bool fuseAvailable = false;
	
	public static int GetInt(string key, int defaultValue)
	{
		if (!fuseAvailable) 
		{
			return defaultValue;
		}
		
		string stringValue = GetConfig (key);			
		if (IsNullOrEmpty(stringValue)) 
		{
			return defaultValue;
		}
		// int.Parse uses the device culture and throws on text that is not a whole number, so no
		// default is returned in that case.
		return int.Parse(stringValue);
	}
	
	public static string GetString(string key, string defaultValue)
	{
		if (!fuseAvailable) 
		{
			return defaultValue;
		}
		
		string stringValue = GetConfig (key);	
		if (IsNullOrEmpty(stringValue)) 
		{
			return defaultValue;
		}
		return stringValue;
	}
	
	public static float GetFloat(string key, float defaultValue)
	{
		if (!fuseAvailable) 
		{
			return defaultValue;
		}
		
		string stringValue = GetConfig (key);
		if (IsNullOrEmpty(stringValue)) 
		{
			return defaultValue;
		}
		// The config writes a dot, so the value is read the same on every device locale.
		return float.Parse(stringValue, System.Globalization.CultureInfo.InvariantCulture);
	}
	
	private static string GetConfig(string key)
	{
		return FuseAPI.GetGameConfigurationValue(key);
	}
	
	/// <summary>
	/// Gives the same result as string.IsNullOrEmpty.
	/// </summary>
	private static bool IsNullOrEmpty(string str)
	{
		if (str == null) 
		{
			return true;
		}
		if (str == string.Empty)
		{
			return true;
		}
		return false;
	}
}
