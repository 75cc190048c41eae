/*
 * Prints the size of each named struct, then each field's offset and size in offset order, and
 * reports any gap before a field or after the last one.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using UnityEngine;

public static class InspectPaddingMain
{
	public static void inspectPaddingMain(string[] args)
	{
		foreach (string name in args)
		{
			Type type = Type.GetType(name);
			SUtil.ReleaseAssert(type != null, "InspectPaddingMain: no struct named " + name);

			int size = sizeOf(type);
			Debug.Log(name + ": " + size + " bytes");

			int end = 0;
			void logPadding(int to)
			{
				if (to > end)
					Debug.Log("\tpadding at " + end + ": " + (to - end) + " bytes");
			}

			foreach (FieldInfo field in type.GetFields().OrderBy(f => Marshal.OffsetOf(type, f.Name)))
			{
				int offset = (int)Marshal.OffsetOf(type, field.Name);
				logPadding(offset);
				Debug.Log("\t" + offset + " " + field.Name + ": " + sizeOf(field.FieldType) + " bytes");
				// end is the furthest byte any field reaches; for ConnectionPoint it is 6 after
				// isStaticItemType, so logPadding(8) reports 2 bytes at 6.
				end = Math.Max(end, offset + sizeOf(field.FieldType));
			}
			logPadding(size);
		}
	}

	static int sizeOf(Type type)
	{
		// Unsafe.SizeOf exists only as a generic method, so reflection builds it for the type
		// known at run time.
		return (int)typeof(Unsafe).GetMethod("SizeOf").MakeGenericMethod(type).Invoke(null, null);
	}
}
