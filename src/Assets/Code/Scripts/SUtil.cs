/*
 * Assertions that throw on failure. DebugAssert calls are dropped at compile time unless DEBUG is
 * defined, and ReleaseAssertEqual compares with object.Equals.
 */
using System;
using System.Diagnostics;

public static class SUtil
{
	public static void ReleaseAssert(bool condition, string message)
	{
		if (!condition)
			throw new Exception("Assert failed: " + message);
	}

	[Conditional("DEBUG")]
	public static void DebugAssert(bool condition, string message)
	{
		ReleaseAssert(condition, message);
	}

	public static void ReleaseAssertEqual<T>(T a, T b)
	{
		ReleaseAssert(Equals(a, b), a + " != " + b);
	}
}
