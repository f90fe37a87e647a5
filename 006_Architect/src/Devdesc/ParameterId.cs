namespace Architect.Devdesc
{
    /// <summary>
    /// Identifiers (the ParameterId attribute) of the connector parameters that the device description reader looks for.
    /// </summary>
    public enum ParameterId : long
    {
        /// <summary>
        /// The modules a Profibus head accepts: one default element per module order number, with its
        /// SlotSize and CurrentConsumption.
        /// </summary>
        AvailableInternalModules = DevdescManipulator.ProfibusSlaveModulesInformationParameterId
    }
}
