namespace Architect
{
    /// <summary> Defines the development's global variables for this application. </summary>
    public class ApplicationIdentification
    {
        /// <summary> Retrieves the application's developer company full name. </summary>
        public string CompanyName { get; } = "Veltebex S.A.";

        /// <summary> Retrieves the application's developer company acronym. </summary>
        public string CompanyShortName { get; } = "Veltebex";

        /// <summary> Retrieves the application's full name. </summary>
        public string Name { get; } = "Cyrenia";

        /// <summary> Retrieves this application's version model. </summary>
        public ApplicationVersion ApplicationVersion { get; } = new ApplicationVersion();
    }
}
