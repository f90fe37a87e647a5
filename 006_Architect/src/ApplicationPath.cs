namespace Architect
{
    /// <summary> Defines a structure for applications' names and paths to be stored on the application configuration. </summary>
    public class ApplicationPath
    {
        /// <summary> The preferred name of the application. </summary>
        public string Name { get; set; }

        /// <summary> The path of the application. </summary>
        public string Path { get; set; }
    }
}
