using System.Collections;

public class StatisticsManager {
	
	public static void RegisterEvent(string message) {
		
		UnityEngine.Debug.Log("Register Event: " + message);
		
		FuseAPI.RegisterEvent(message);
	}
	
	public static void RegisterEvent(string message, Hashtable values) {

		// The values are joined as key=value pairs, each followed by a comma, in Hashtable
		// enumeration order, which is not defined.
		string s = string.Empty;
		foreach(object key in values.Keys){
			s = s + key + "=" + values[key] + ",";
		}
		UnityEngine.Debug.Log("Register Event: " + message + " Values: " + s);
		
		FuseAPI.RegisterEvent(message, values);
	}
	
	/// <summary>
	/// The int comes straight from FuseAPI and is passed back to the caller.
	/// </summary>
	public static int RegisterEvent(string name, string paramName,string paramValue, Hashtable variables) {
		string s = string.Empty;
		foreach(object key in variables.Keys){
			s = s + key + "=" + variables[key] + ",";
		}
		
		UnityEngine.Debug.Log("Register Event: " + name + " ParamName:" + paramName + " ParamValue:" + paramValue + " Variables:" +s);
		return FuseAPI.RegisterEvent(name, paramName, paramValue, variables);
	}
	
	public static int RegisterEvent(string name, string paramName,string paramValue,string variableName, double variableValue) {
		
		// There is no separator before "VariableValue:", so it runs into the variable name in the
		// log.
		UnityEngine.Debug.Log("Register Event: " + name + " ParamName:" + paramName + " ParamValue:" + paramValue + " VariableName:" + variableName +"VariableValue:" + variableValue);
		return FuseAPI.RegisterEvent(name, paramName, paramValue, variableName, variableValue);
	}
	
}
