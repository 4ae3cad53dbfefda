/*
 * Sends each log call unchanged to the UnityEngine.Debug method of the same name, with the same
 * overloads with and without a context object. Because the class is global, an unqualified Debug
 * in the game's code refers to it.
 */
using System;

public static class Debug
{
	public static void Log(object message) { UnityEngine.Debug.Log(message); }
	public static void Log(object message, UnityEngine.Object context) { UnityEngine.Debug.Log(message, context); }
	public static void LogWarning(object message) { UnityEngine.Debug.LogWarning(message); }
	public static void LogWarning(object message, UnityEngine.Object context) { UnityEngine.Debug.LogWarning(message, context); }
	public static void LogError(object message) { UnityEngine.Debug.LogError(message); }
	public static void LogError(object message, UnityEngine.Object context) { UnityEngine.Debug.LogError(message, context); }
	public static void LogException(Exception exception) { UnityEngine.Debug.LogException(exception); }
}
