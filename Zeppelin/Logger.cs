/*
 * Passes application messages through to LogLib's Logger under a short static name.
 */
using System;

namespace Zeppelin
{
	public static class Logger
	{
		public static void Log(String input)
		{
			LogLib.Logger.LogApplicationMessage(input);
		}
	}
}
