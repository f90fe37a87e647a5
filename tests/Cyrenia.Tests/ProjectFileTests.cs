using System;
using System.IO;
using System.Runtime.Serialization.Json;
using Architect.ArchitectureLevels.DeviceComponents;
using Xunit;

namespace Cyrenia.Tests
{
    /// <summary>
    /// Cyrenia (006): what the saved architecture file brings back when a project is reopened.
    /// </summary>
    public class ProjectFileTests
    {
        [Fact]
        public void AReopenedControllerProjectStillExplainsAFailingExitCode()
        {
            var saved = new NextoDeviceProject("Plc", Guid.NewGuid());

            NextoDeviceProject opened = Reopened(saved);

            var exitCode = (int)NextoDeviceProjectErrorCode.InvalidCpuForLicense;
            Assert.Equal(saved.ProjectName, opened.ProjectName);
            Assert.NotNull(saved.GetErrorDetails(exitCode));
            Assert.Equal(saved.GetErrorDetails(exitCode), opened.GetErrorDetails(exitCode));
        }

        /// <summary>
        /// The architecture is saved and read with a DataContractJsonSerializer, each part under its
        /// own contract.
        /// </summary>
        internal static T Reopened<T>(T saved)
        {
            var serializer = new DataContractJsonSerializer(typeof(T));
            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, saved);
                stream.Position = 0;
                return (T)serializer.ReadObject(stream);
            }
        }
    }
}
