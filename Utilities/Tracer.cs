using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace ElreVan.Utilities
{
	/// <summary>
	/// Traces entry, exit, messages and exceptions through System.Diagnostics.Trace, each line
	/// naming the calling method as Class.Method. Callers marked NoInlining keep their own stack
	/// frame, so the name is theirs.
	/// </summary>
	public class Tracer
	{
		#region Public Methods

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void LogEntrace(params object[] parameters)
		{
			Trace.WriteLine(string.Format("Enter {0}({1})", GetCaller(), Join(parameters)));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void LogExit(params object[] results)
		{
			Trace.WriteLine(string.Format("Exit {0}: {1}", GetCaller(), Join(results)));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Log(string format, params object[] args)
		{
			Trace.WriteLine(GetCaller() + ": " + string.Format(format, args));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void LogException(Exception exception)
		{
			Trace.WriteLine(GetCaller() + ": " + exception);
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Frame 0 is this method and frame 1 the Tracer method that called it, so frame 2 is the
		/// traced caller.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string GetCaller()
		{
			var method = new StackFrame(2).GetMethod();
			return method == null ? "?" : method.DeclaringType.Name + "." + method.Name;
		}

		private static string Join(object[] values)
		{
			return values == null ? string.Empty : string.Join(", ", values);
		}

		#endregion
	}
}
