/*
 * Static, process-wide trace facility: every public method ends in one private filter that
 * compares the message level with a shared threshold and, if it passes, writes a time-stamped line
 * through System.Diagnostics.Trace. The format overloads build the string first, and the bool
 * overloads log only when their flag is true.
 */
using System;
using System.Diagnostics;

namespace Dalvelix
{
	// Класс для работы с трассировкой
	public class Tracer
	{
		// Уровни трасировки
		public enum TraceLevel
		{
			/// <summary>
			/// Numeric order matters: the filter compares with &gt;=, so a higher value means a
			/// more severe message.
			/// </summary>
			Detailed = 1,
			Info = 2,
			Debug = 3,
			Error = 4
		}

		// Текущий уровень 
		private static TraceLevel levelOfTrace = TraceLevel.Error;

		// установить уровень трассировки
		public static TraceLevel level
		{
			get { return levelOfTrace; }
			set { levelOfTrace = value; }
		}

		// Записать строку в лог
		private static void log(string message, TraceLevel lev)
		{
			// With the default threshold of Error only error messages pass; setting level to
			// Detailed lets all four through.
			if (lev >= levelOfTrace)
			{
				Trace.WriteLine("[" + lev.ToString() + " - " + DateTime.Now.ToShortTimeString() + "] - " + message);
			}
		}

		// Записать детальное сообщение 
		public static void detail(string message)
		{
			log(message, TraceLevel.Detailed);
		}

		// Записать информационное сообщение
		public static void info(string message)
		{
			log(message, TraceLevel.Info);
		}

		// Записать отладочное сообщение
		public static void debug(string message)
		{
			log(message, TraceLevel.Debug);
		}

		// Записать сообщение об ошибке
		public static void error(string message)
		{
			log(message, TraceLevel.Error);
		}

		// Перегрузка методов со строками формата
		public static void detail(string message, params object[] args)
		{
			// string.Format runs before the level check, so formatting is done even for dropped
			// messages, and a malformed format string throws here.
			detail(string.Format(message, args));
		}

		public static void info(string message, params object[] args)
		{
			info(string.Format(message, args));
		}

		public static void debug(string message, params object[] args)
		{
			debug(string.Format(message, args));
		}

		public static void error(string message, params object[] args)
		{
			error(string.Format(message, args));
		}

		public static void detail(bool f, string message)
		{
			if(f) detail(message);
		}

		public static void info(bool f, string message)
		{
			if(f) info(message);
		}

		public static void debug(bool f, string message)
		{
			if(f) debug(message);
		}
		
		public static void error(bool f, string message)
		{
			if(f) error(message);
		}
	}
}
