// Stand-in for Unity's immediate-mode drawing and asset lookup: Gizmos, GL and GUILayout draw
// nothing here; Resources finds every loaded object.
using System;
using System.Linq;
using StandIn;

namespace UnityEngine
{
	public static class Gizmos
	{
		public static Color color = Color.white;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}

	public static class GL
	{
		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
	}

	public static class GUILayout
	{
		public static void Label(string text) { }
	}

	public static class Resources
	{
		/// <summary>Loaded objects of the type, inactive ones and prefabs included.</summary>
		public static Object[] FindObjectsOfTypeAll(Type type)
		{
			return Object.Typed(type, Engine.AllObjects().SelectMany(go => type.IsAssignableFrom(typeof(GameObject)) ? new Object[] { go } : go.components.Where(type.IsInstanceOfType).Cast<Object>()));
		}
	}
}
