/*
 * Logs each analytics event to the Unity console, then forwards it unchanged to FuseAPI, returning
 * FuseAPI's result where there is one.
 */
using System.Collections;

public class StatisticsManager {
	
	public static void RegisterEvent(string message) {
		
		UnityEngine.Debug.Log("Register Event: " + message);
		
		FuseAPI.RegisterEvent(message);
	}
	
	public static void RegisterEvent(string message, Hashtable values) {

		string valuesText = string.Empty;
		// Builds key=value pairs, each followed by a comma, so a table holding a=1 logs as a=1,; a
		// null table throws before the event is sent.
		foreach(object key in values.Keys){
			valuesText = valuesText + key + "=" + values[key] + ",";
		}
		UnityEngine.Debug.Log("Register Event: " + message + " Values: " + valuesText);
		
		FuseAPI.RegisterEvent(message, values);
	}
	
	public static int RegisterEvent(string name, string paramName,string paramValue, Hashtable variables) {
		string variablesText = string.Empty;
		foreach(object key in variables.Keys){
			variablesText = variablesText + key + "=" + variables[key] + ",";
		}
		
		UnityEngine.Debug.Log("Register Event: " + name + " ParamName:" + paramName + " ParamValue:" + paramValue + " Variables:" +variablesText);
		// The int result comes straight from FuseAPI.
		return FuseAPI.RegisterEvent(name, paramName, paramValue, variables);
	}
	
	public static int RegisterEvent(string name, string paramName,string paramValue,string variableName, double variableValue) {
		
		UnityEngine.Debug.Log("Register Event: " + name + " ParamName:" + paramName + " ParamValue:" + paramValue + " VariableName:" + variableName +"VariableValue:" + variableValue);
		return FuseAPI.RegisterEvent(name, paramName, paramValue, variableName, variableValue);
	}
	
}
