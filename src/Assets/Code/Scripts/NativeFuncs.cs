using System;

// kernel32 is not here: Environment.Exit ends the process with the exit code just as well
public static class NativeFuncs
{
	public static IntPtr GetCurrentProcess()
	{
		return IntPtr.Zero;
	}

	public static void TerminateProcess(IntPtr process, uint exitCode)
	{
		// An exit code above int.MaxValue wraps to a negative number, so 0xFFFFFFFF is passed on
		// as -1.
		Environment.Exit((int)exitCode);
	}
}
