/*
 * LogEntry.cs
 * Defines a "work unit" (item) of logging.  These entries are stored (and accessed) one-by-one in the system log.
 */
 
using System;

namespace ClearTerminal {
	
	//
	// LogEntry is a storage location for one message recorded in the system log,
	// together with the module that logged it, its severity and its time.
	//
	public class LogEntry {
	
		public string moduleName;
		public string message;
		public DateTime when;
		public Logger.LogLevelType severity;

		/// <summary>
		/// 24-hour time to the millisecond, for example 14:05:09.123; the date is dropped.
		/// </summary>
		public string GetStringTime() {
			return when.ToString("HH:mm:ss.fff");
		}
	}
	
}	// end namespace
