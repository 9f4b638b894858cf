/*
 * Wraps Unity's Debug logging so that every message and assertion exists only in builds that
 * define GARLETOR_DEBUG_BUILD. Each overload forwards unchanged to UnityEngine.Debug, and the
 * context variants let the console link the message to an object.
 */
using UnityEngine;
using System.Diagnostics;

/// <summary>
/// Without GARLETOR_DEBUG_BUILD, calls to these methods and their argument expressions are removed
/// at compile time. Arguments must not carry needed side effects.
/// </summary>
public class GARLETORDebug  {
	
	[Conditional("GARLETOR_DEBUG_BUILD" )]
	static public void Log( object message )
	{
		UnityEngine.Debug.Log( message );
	}
	
	[Conditional("GARLETOR_DEBUG_BUILD" )]
	static public void Log( object message, UnityEngine.Object context )
	{
		UnityEngine.Debug.Log( message, context );
	}	
	
	[Conditional("GARLETOR_DEBUG_BUILD" )]
	static public void LogWarning( object message )
	{
		UnityEngine.Debug.LogWarning( message );
	}
	
	[Conditional("GARLETOR_DEBUG_BUILD" )]
	static public void LogWarning( object message, UnityEngine.Object context )
	{
		UnityEngine.Debug.LogWarning( message, context );
	}
	
	[Conditional("GARLETOR_DEBUG_BUILD" )]
	static public void LogError( object message )
	{
		UnityEngine.Debug.LogError( message );
	}

	[Conditional("GARLETOR_DEBUG_BUILD" )]
	static public void LogError( object message, UnityEngine.Object context )
	{
		UnityEngine.Debug.LogError( message, context );
	}	
	
	/// <summary>
	/// A false condition logs an error with the current stack trace and then calls Debug.Break,
	/// which pauses play in the editor. A true condition does nothing.
	/// </summary>
	[Conditional("GARLETOR_DEBUG_BUILD" )]
	static public void Assert( bool condition )
	{
		if ( !condition )
		{
			UnityEngine.Debug.LogError( "ASSERT FAILED\n" + StackTraceUtility.ExtractStackTrace() );
			UnityEngine.Debug.Break();
		}
	}
	
	/// <summary>
	/// Works like the overload above, with the message placed after "ASSERT FAILED:" and before the
	/// stack trace.
	/// </summary>
	[Conditional("GARLETOR_DEBUG_BUILD" )]
	static public void Assert( bool condition, string message )
	{
		if (!condition)
		{
			UnityEngine.Debug.LogError( "ASSERT FAILED: " + message + "\n" + StackTraceUtility.ExtractStackTrace() );
			UnityEngine.Debug.Break();
		}
	}
}
