/*
 * Stores a project's architecture data as JSON text in the AutomationJson repository, keyed by the
 * project id, and uses DataContractJsonSerializer to convert it both ways.
 */
using DataManagement.Server;

using System;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;

namespace DataManagement.AutomationData
{
  internal class ArchitectureRecord
  {
    private Guid projectId;
    private IDataRepository<string> architectureRepository;

    public ArchitectureRecord(Guid projectId)
    {
      this.projectId = projectId;
    }

    /// <summary>
    /// Must run before Load or Save, because both read and write through the repository set here.
    /// </summary>
    internal void SetServerContext(DatabaseRepositories repositories)
    {
      architectureRepository = repositories.AutomationJson;
    }

    internal T Load<T>()
    {
      string stringJson = architectureRepository.Get(projectId);
      MemoryStream stream = new MemoryStream();
      using (StreamWriter writer = new StreamWriter(stream))
      {
        writer.Write(stringJson);
        // Flush moves the written text into the stream, and rewinding lets the serializer read it
        // from the start.
        writer.Flush();

        stream.Position = 0;

        DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));
        return (T)serializer.ReadObject(stream);
      }
    }

    internal bool Save<T>(T architectureData)
    {
      string serializedJson = string.Empty;
      using (MemoryStream stream = new MemoryStream())
      {
        // Serializes by the runtime type, so a null architectureData throws here.
        DataContractJsonSerializer serializer = new DataContractJsonSerializer(architectureData.GetType());
        serializer.WriteObject(stream, architectureData);

        serializedJson = Encoding.UTF8.GetString(stream.ToArray());
      }

      return architectureRepository.Save(projectId, serializedJson);
    }
  }
}
