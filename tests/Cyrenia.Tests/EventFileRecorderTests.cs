/*
 * Drives EventFileRecorder inside a temporary folder and reads its log files back to check line
 * format, roll-over, filters and call-order errors. Events are written only between StartRecording
 * and StopRecording. Calling either method in the wrong state throws ApplicationException.
 */
using System;
using System.IO;
using OEMFDTContainer.Runtime;
using OEMFDTContainer.Utility;
using Xunit;

namespace Cyrenia.Tests
{
    public class EventFileRecorderTests
    {
        [Fact]
        public void RecordsEventsAndRollsOverAtItsLimit()
        {
            using (var temp = new TempFolder())
            {
                var path = temp.File("events.log");
                // The limit is 2 events per file, so the third event makes the recorder roll over.
                var recorder = new EventFileRecorder(path, 2);
                recorder.StartRecording();
                recorder.LogEvent(new LogEvent(LogEventTypeEnum.Information, "Frame", "first"));
                recorder.LogEvent(new LogEvent(LogEventTypeEnum.Warning, "Dtm", "second", new object[] { "a", 1 }));
                recorder.LogEvent(new LogEvent(LogEventTypeEnum.Error, "Frame", "third"));
                recorder.StopRecording();

                // The first two events end up in events(old).log and the third in a fresh
                // events.log.
                var old = File.ReadAllLines(temp.File("events(old).log"));
                Assert.Equal(2, old.Length);
                Assert.EndsWith(" Information: Frame - first", old[0]);
                // Extra arguments follow a comma and space with nothing between them, so "a" and 1
                // give a1.
                Assert.EndsWith(" Warning: Dtm - second, a1", old[1]);
                Assert.EndsWith(" Error: Frame - third", Assert.Single(File.ReadAllLines(path)));
            }
        }

        [Fact]
        public void FiltersDropEventsAndStateErrorsAreReported()
        {
            using (var temp = new TempFolder())
            {
                var path = temp.File("events.log");
                // Filters lists the types that are kept: Information passes and Trace is dropped.
                var recorder = new EventFileRecorder(path, 10) { Filters = new[] { LogEventTypeEnum.Information } };
                // A limit of zero is refused.
                Assert.Throws<ArgumentOutOfRangeException>(() => recorder.LogFileEventCountLimit = 0);
                Assert.Throws<ApplicationException>(() => recorder.StopRecording());

                // This event passes the filter, but it is not written because it comes before
                // StartRecording.
                recorder.LogEvent(new LogEvent(LogEventTypeEnum.Information, "Frame", "before start"));
                recorder.StartRecording();
                Assert.Throws<ApplicationException>(() => recorder.StartRecording());
                recorder.LogEvent(new LogEvent(LogEventTypeEnum.Trace, "Frame", "filtered"));
                recorder.LogEvent(new LogEvent(LogEventTypeEnum.Information, "Frame", "kept"));
                recorder.StopRecording();

                // Only the event that was both allowed and logged while recording reaches the
                // file.
                Assert.EndsWith("kept", Assert.Single(File.ReadAllLines(path)));
            }
        }
    }
}
