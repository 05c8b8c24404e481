using System;
using System.Diagnostics;
using System.Security.Cryptography;

namespace Obrotro.Diagnostics.Tracing {
	/// <summary>
	/// Represents a trace record from a CDF file.
	/// </summary>
	public sealed class CdfTraceRecord {
		// fields are internal for the classes which build the trace record
		internal int m_traceNumber;
		/// <summary>
		/// These fields are written by the classes that build the record and are only read through
		/// the properties. A null module name or message shows up as empty text in ToString.
		/// </summary>
		internal CdfClass m_class;
		internal int m_level;
		internal int m_sessionId;
		internal int m_processId;
		internal int m_threadId;
		internal int m_cpu;
		internal DateTime m_time;
		internal String m_moduleName;
		internal String m_message;

		/// <summary>
		/// Gets the trace number of this trace record.
		/// </summary>
		public int TraceNumber {
			get {
				return m_traceNumber;
			}
		}

		/// <summary>
		/// Gets the class of this trace record.
		/// </summary>
		public CdfClass Class {
			get {
				return m_class;
			}
		}

		/// <summary>
		/// Gets the category of this trace record.
		/// </summary>
		public TraceCategoryIds Category {
			get {
				// Only these six classes have a matching category. Any other CdfClass value,
				// including one added later, falls through to None, so a new class needs its own
				// case here.
				switch (m_class) {
					case CdfClass.Error: return TraceCategoryIds.Error;
					case CdfClass.Information: return TraceCategoryIds.Information;
					case CdfClass.Warning: return TraceCategoryIds.Warning;
					case CdfClass.EntryExit: return TraceCategoryIds.EntryExit;
					case CdfClass.Verbose: return TraceCategoryIds.Verbose;
					case CdfClass.Performance: return TraceCategoryIds.Performance;
				}
				return TraceCategoryIds.None;
			}
		}

		/// <summary>
		/// Gets the trace level of this trace record.
		/// </summary>
		public int Level {
			get {
				return m_level;
			}
		}

		/// <summary>
		/// Gets the session identifier of this trace record.
		/// </summary>
		public int SessionId {
			get {
				return m_sessionId;
			}
		}

		/// <summary>
		/// Gets the process identifier of this trace record.
		/// </summary>
		public int ProcessId {
			get {
				return m_processId;
			}
		}

		/// <summary>
		/// Gets the thread identifier of this trace record.
		/// </summary>
		public int ThreadId {
			get {
				return m_threadId;
			}
		}

		/// <summary>
		/// Gets the identifier of the central processing unit (CPU) of this trace record.
		/// </summary>
		public int Cpu {
			get {
				return m_cpu;
			}
		}

		/// <summary>
		/// Gets the time at which this trace record was created.
		/// </summary>
		public DateTime Time {
			get {
				return m_time;
			}
		}

		/// <summary>
		/// Gets the name of the module containing this trace record.
		/// </summary>
		public String ModuleName {
			get {
				return m_moduleName;
			}
		}

		/// <summary>
		/// Gets the text associated with this trace record.
		/// </summary>
		public String Message {
			get {
				return m_message;
			}
		}

		/// <summary>
		/// Returns a string representation of this object.
		/// </summary>
		/// <returns>A string containing the values of this trace record.</returns>
		public override String ToString() {
			// The format string uses the current culture, so the "/" date separator and ":" time
			// separator follow the culture and the line can differ between machines. The seven "f"
			// digits show the full 100-nanosecond tick precision of DateTime. Level and Class come
			// after Module, and the message goes last outside the brackets.
			return String.Format("[Number={0}, Time={1:yyyy/M/d HH:mm:ss.fffffff}, Session={2}, Process={3}, Thread={4}, CPU={5}, Module={6}, Level={7}, Class={8}] {9}",
				m_traceNumber, m_time, m_sessionId, m_processId, m_threadId, m_cpu, m_moduleName, m_level, m_class, m_message);
		}
	}
}
