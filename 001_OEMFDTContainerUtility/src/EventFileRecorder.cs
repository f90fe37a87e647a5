namespace OEMFDTContainer.Utility
{
	#region Using Directives
	using System;
	using System.Collections;
	using System.IO;
	using System.Diagnostics;
	using System.Resources;
	using System.Text;

	using OEMFDTContainer.Runtime;
	using OEMFDTContainer.Runtime.Callbacks;
	#endregion

	/// <summary>
	/// This class records a copy of the events to a text file.
	/// </summary>
	public class EventFileRecorder 
		: ILogEventListener, IDisposable
	{
		#region Constants
		private const string OldFileNameSuffix = "(old)";
		#endregion

		#region Instance Variables
		private readonly object _streamWriterLock = new object();
		private IList _filters;
		private int _logEventCountLimit;
		private int _numberEvents;
		private StreamWriter _streamWriter;
		private string _logFilePath;
		private System.Resources.ResourceManager _stringTable;
		#endregion

		#region Ctors
		/// <summary>
		/// Initiailizes a new instance of the EventFileRecorder class.
		/// </summary>
		/// <param name="logFilePath">
		/// The name of the log file to which events will be recorded.
		/// </param>
		/// <param name="logEventCountLimit">
		/// The maximum number of events that will be logged
		/// into a log file.  When that number has been reached,
		/// recording stops, and then starts over (back to the beginning
		/// of the file).
		/// </param>
		public EventFileRecorder(string logFilePath, int logEventCountLimit)
		{
			_logFilePath = logFilePath;
			_logEventCountLimit = logEventCountLimit;

			_filters = null; // by default, log EVERY event

			// This goes through the property setter so that a limit of zero or less throws from
			// the constructor.
			this.LogFileEventCountLimit = logEventCountLimit;
		}
		#endregion

		#region Dtor
		// necessary for this class so that the IDisposable
		// implementation works properly
		~EventFileRecorder()
		{
            // The finalizer calls the explicit interface implementation through a cast, because
            // Dispose is not public on this class.
            IDisposable disposable = this;
			disposable.Dispose();
		}
		#endregion

		#region Properties
		/// <summary>
		/// Gets or sets the list of LogEventTypeEnums whose events
		/// WILL be recorded to the log file.
		/// </summary>
		/// <remarks> 
		/// If you don't specify any filters (i.e. specify null or
		/// set this property to null) then all events will be
		/// recorded to the log file.  If you do specify filters, 
		/// then only those events of the types specified will be
		/// recorded.
		/// </remarks>
		public LogEventTypeEnum[] Filters
		{
			get { return _filters as LogEventTypeEnum[]; }
			set { _filters = value; }
		}

		/// <summary>
		/// Gets or sets the filepath of the log file to which
		/// events are recorded.
		/// </summary>
		public string LogFileName
		{
			get { return _logFilePath; }
			set
			{
				// in case we're called on a different thread
				// from that which may be using this EventFileRecorder
				// to log events
				lock(_streamWriterLock)
				{
					// check for currently logging
					if(_streamWriter != null)
					{
						// Changing the path while recording closes the current file and opens the
						// new path at once. An existing file at the new path is moved to its
						// "(old)" name first.
						StopRecording();
						_logFilePath = value;
						StartRecording();
					}
					else
						_logFilePath = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the number of events that will be recorded
		/// before logging starts over (again) at the beginning
		/// of the current log file.
		/// </summary>
		public int LogFileEventCountLimit
		{
			get { return _logEventCountLimit; }
			set
			{
				// Zero and negative limits are rejected, since the rollover check compares the
				// count against this value.
				if(value > 0)
					_logEventCountLimit = value;
				else
					throw new ArgumentOutOfRangeException(LoadString("EventFileRecorder006"));
			}
		}
		#endregion

		#region IDisposable Members
		void IDisposable.Dispose()
		{
			lock(_streamWriterLock)
			{
				// The writer is closed only while its stream is still writable. The lock keeps
				// this from racing with LogEvent or StopRecording.
				if(_streamWriter != null && 
					_streamWriter.BaseStream.CanWrite)
				{
					_streamWriter.Close();
					_streamWriter = null;
				}
			}
		}


		#endregion

		#region Instance Methods
		/// <summary>
		/// Receives a log event from the Runtime at startup and then
		/// continously during runtime operation.
		/// </summary>
		/// <param name="eventData">
		/// The data of the event being logged.
		/// </param>
		public void LogEvent(LogEvent eventData)
		{
			// in case we're called on a different thread
			// from that which chgs the stream writer properties
			lock(_streamWriterLock)
			{
				// bail if not currently recording
				if(_streamWriter == null)
				{
					// Events that arrive before StartRecording or after StopRecording are dropped.
					// Only a trace line records that they came.
					Trace.WriteLine(Event_File_Recorder.EventFileRecorder001);
					return;
				}

				try
				{
					bool filtered;

					filtered = IsEventFiltered(eventData.Type);

					// if event is to be recorded...
					if(filtered == false)
					{
						// see if we've reached the max event count
						// for the current log file
						if(_numberEvents >= _logEventCountLimit)
						{
							// if so, then stop recording, then
							// start recording (i.e. to the beginning
							// of the current log file)
							StopRecording();
							// StartRecording renames the full file to the "(old)" name, replacing
							// any earlier one, and resets the count to zero. So only one previous
							// generation of the log is kept.
							StartRecording();
						}

						// build the parameters string
						string parms = (eventData.Data != null)? string.Concat((object[])eventData.Data): string.Empty;

						// write the event to the file
						WriteLogEntry(eventData.Type,
							eventData.Source,
							eventData.Message,
							parms);

						// The count grows only after a successful write, so a limit of N gives N
						// lines per file.
						_numberEvents++;
					}
				}
				catch (Exception)
				{
					// Any failure while writing is only traced and never reaches the caller. The
					// event is then not counted.
					Trace.WriteLine(Event_File_Recorder.EventFileRecorder002);
				}
			}
		}
		/// <summary>
		/// Receives Audit Trail entries from the Runtime at runtime. Not used for Event file recorders.
		/// </summary>
		/// <param name="eventData"></param>
		public void NotifyAuditTrail(AuditTrailEvent eventData)
		{ }

		/// <summary>
		/// Tells the EventFileRecorder to start recording events.
		/// </summary>
		/// <remarks>
		/// This method is called the first time explicitly by the Container.  LogEvent
		/// is then used to tell the EventFileRecorder to log the events it receives to
		/// the file.
		/// </remarks>
		public virtual void StartRecording()
		{
			lock(_streamWriterLock)
			{
				try
				{
					// check to make sure we're not already recording
					if(_streamWriter != null)
						throw new ApplicationException(LoadString("EventFileRecorder005"));
				
					// check for existence of log file
					if(File.Exists(_logFilePath))
					{
						// if so, rename the old, then create the new
						RenameOldLogFile();
					}

					// and create the new one!
					_streamWriter = new StreamWriter(_logFilePath, false);
					// Flushing after every line means entries reach the file even if the process
					// ends without Dispose.
					_streamWriter.AutoFlush = true;		// flush stream after every write
					_numberEvents = 0;
				}
				catch (Exception e)
				{
					// Every failure is wrapped, including the "already recording" check above, so
					// callers see only ApplicationException.
					throw new ApplicationException(LoadString("EventFileRecorder004"), e);
				}
			}
		}

		/// <summary>
		/// Tells the EventFileRecorder to stop recording events.
		/// </summary>
		/// <remarks>
		/// This method is called internally by EventFileRecorder, when
		/// it has logged the maximum number of events it may log in a
		/// log file.  It is also called by the Container explicitly.
		/// </remarks>
		public virtual void StopRecording()
		{
			lock(_streamWriterLock)
			{
				try
				{
					if(_streamWriter == null)
						throw new ApplicationException(LoadString("EventFileRecorder001"));

					_streamWriter.Close();
				}
				catch (Exception e)
				{
					throw new ApplicationException(LoadString("EventFileRecorder003"), e);
				}
				finally
				{
					// The writer is cleared even if Close throws. Otherwise a later StartRecording
					// would refuse to run, because it would see a writer still present.
					_streamWriter = null;
				}
			}
		}
		#endregion

		#region Helper Methods
		private bool IsEventFiltered(LogEventTypeEnum eventType)
		{
			bool isEventFiltered = false;

			if(_filters != null)
			{
				// Contains compares the boxed enum values with Equals, so a listed type matches by
				// value.
				isEventFiltered = !_filters.Contains(eventType);
			}

			return isEventFiltered;
		}

		// load a string from the resources manifest (on demand)
		private string LoadString(string resId)
		{
			// The resource manager is fetched on first use and reused for every later lookup.
			if (_stringTable == null)
				_stringTable = Event_File_Recorder.ResourceManager;

			return _stringTable.GetString(resId);
		}

		private void RenameOldLogFile()
		{
			// build the old log file path from the current one
            int dotPos = _logFilePath.LastIndexOf('.');
            // A dot that comes before the last path separator belongs to a directory name, so the
            // suffix goes at the end instead. For example, "C:\logs\events.txt" becomes
            // "C:\logs\events(old).txt", while "logs.d/events" becomes "logs.d/events(old)".
            if (dotPos < 0 || dotPos < _logFilePath.LastIndexOfAny(new char[] { '\\', '/' }))
                dotPos = _logFilePath.Length;
            string sOldFilePath = _logFilePath.Insert(dotPos, OldFileNameSuffix);

			// delete any existing copy of the old file so we don't
			// get any "cannot move over existing file" exceptions
			File.Delete(sOldFilePath);

			// rename the old file
			Directory.Move(_logFilePath, sOldFilePath);
		}

		private void WriteLogEntry(LogEventTypeEnum eventType,
			string eventSource, string message, string parameters)
		{
			// don't let another instance alter the time
			DateTime dt = DateTime.Now;

			// An entry looks like "9:05:03:042 Type: Source - Message, params". Hours are not
			// zero-padded, and milliseconds come after a colon.
			StringBuilder sb = new StringBuilder();

			// start with the time
			sb.Append(dt.ToString("H:mm:ss:fff"));

			// then the event type
			sb.AppendFormat(" {0}: ", eventType);

			// then the event source
			sb.AppendFormat("{0} - ", eventSource);

			// then the message
			sb.Append(message);

			// then the parameters
			if(!string.IsNullOrEmpty(parameters))
				sb.AppendFormat(", {0}", parameters);
				
			_streamWriter.WriteLine(sb.ToString());
		}
		#endregion
	}
}
