/*
 * Logger.cs
 * Primitive global logging + event-fired-on-new-log-entry framework
 */
 
using System;
using System.Collections;
using System.Threading;

namespace ClearTerminal {
	
	//
	// This singleton holds all logging entries for all modules in a single big circular array.
	//
	public class Logger {

		protected const int maxLogEntries = 5000;
		
		public enum LogLevelType {
			Error,
			Warning,
			Info,
			Debug
		}

		public delegate void NewLoggerItemEventHandler(LogEntry entry);
	
		public static event NewLoggerItemEventHandler NewLoggerItem_Event;
		
		/// <summary>
		/// One lock guards the shared ring and its counters for every Logger instance, since all
		/// modules write to the same static array.
		/// </summary>
		protected static object systemLock = new object();
		internal static Logger sysLog = new Logger("ClearTerminal");
		
		protected string moduleName;
		
		protected static LogEntry[] entry;
		protected static bool initializedYet;
		protected static int nextEntrySlot;
		protected static int numEntries;
		
		protected void Initialize() {
			// Every slot is filled up front so Log can assign fields without null checks; the ring
			// never holds null entries.
			entry = new LogEntry[maxLogEntries];
			for(int i=0; i < maxLogEntries; i++)
				entry[i] = new LogEntry();
			
			initializedYet = true;
			Log(LogLevelType.Info, "Initialized the system log with " + maxLogEntries + " entries.");
		}
		
		
		//
		// Constructor.
		//
		public Logger(string name) {
			moduleName = name;
			lock(systemLock) {
				// Only the first Logger built fills the ring; later instances share it and just
				// log their arrival.
				if(!initializedYet)
					Initialize();
			
				Log(LogLevelType.Info, "Adding module '" + moduleName + "' to the system logger.");
			}
		}
		
		
		//
		// Thread-safe logging operation.
		//
		protected void Log(LogLevelType logLevel, string message) {
			lock(systemLock) {
				entry[nextEntrySlot].when = DateTime.Now;
				entry[nextEntrySlot].message = message;
				entry[nextEntrySlot].severity = logLevel;
				entry[nextEntrySlot].moduleName = moduleName;
				
				// Fire an event informing listeners that a new log entry exists
				NewLoggerItemEventHandler handler = NewLoggerItem_Event;
				if(handler != null)
					handler(entry[nextEntrySlot]);

				// With 5000 slots, slot 4999 wraps to 0, where the next entry overwrites the
				// oldest.
				nextEntrySlot = (nextEntrySlot + 1) % maxLogEntries;
				if(numEntries < maxLogEntries)
					numEntries++;
			}
		}
	
		
		//
		// Convenience functions to make this thing easier to call from the main line.
		//
		public void LogError(string message) {
			// The captured trace includes frames from this method and Log as well as the caller.
			Log(LogLevelType.Error, message + Environment.NewLine + "Stack trace: " + Environment.StackTrace);
		}
		public void LogWarning(string message) {
			Log(LogLevelType.Warning, message);
		}
		public void LogInfo(string message) {
			Log(LogLevelType.Info, message);
		}
		public void LogDebug(string message) {
			Log(LogLevelType.Debug, message);
		}

		//
		// locker functions to allow external 
		// locking of this object This allows other threads to lock out the system logger while they get a 
		// snapshot of its contents.  Use Lock() followed immediately with the enumerator LogEntries(), to 
		// get back all log info in a well-ordered and consistent fashion.
		//
		public static void Lock() {
			Monitor.Enter(systemLock);
		}
		public static void Unlock() {
			Monitor.Exit(systemLock);
		}

		
		//
		// Enumerator, giving users the option to retrieve all entries in sequence
		// from oldest to newest or vice versa.
		//
		public enum LogIteratorType {
			NewestFirst,
			OldestFirst
		}
		
		/// <summary>
		/// Reads the shared ring without taking the lock, so callers should hold Lock() while
		/// enumerating.
		/// </summary>
		public static IEnumerable LogEntries(LogIteratorType iterType) {
			int index;
			int step;
			
			// Select the most recent log
			if(iterType == LogIteratorType.NewestFirst) {
				index = (nextEntrySlot - 1);
				if(index == -1)
					index = maxLogEntries - 1;
				step = -1;	// we're going backwards
			}
			else {
				// Until the ring fills, entries sit in slots 0 to numEntries - 1, so the oldest is
				// slot 0.
				if(numEntries == maxLogEntries)	// circular log is FULL, oldest entry is the next slot
					index = nextEntrySlot;
				else	// we're still filling up the log
					index = 0;
				
				step = 1;	// we're going forwards
			}
		
			// start iterating
			for(int i = 0; i < numEntries; i++) {
				yield return entry[index];
				index += step;
				if(index == -1)
					index = maxLogEntries - 1;
				
				if(index == maxLogEntries)
					index = 0;
			}
		}
	}	// end singleton

}	// end namespace
