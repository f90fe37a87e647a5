namespace Architect.Enums
{
    /// <summary>
    /// Defines how a library device is built and drawn.
    /// </summary>
    public enum LibraryDeviceType : int
    {
        /// <summary>A Nexto CPU.</summary>
        NextoCpu = 0,

        /// <summary>A Nexto CPU with its own power supply.</summary>
        NextoCpuWithPowerSupply,

        /// <summary>The head of a Nexto remote.</summary>
        NextoRemoteHead,

        /// <summary>A two-slot Nexto module with a small display.</summary>
        NextoModuleTwoSlotsSmallDisplay,

        /// <summary>A one-slot virtual Nexto module.</summary>
        NextoModuleOneSlotVirtual,

        /// <summary>A two-slot virtual Nexto module.</summary>
        NextoModuleTwoSlotsVirtual,

        /// <summary>A Nexto Jet module.</summary>
        NextoJetModule,

        /// <summary>The head of a Ponto remote.</summary>
        PontoRemoteHead,

        /// <summary>A Ponto I/O module.</summary>
        PontoIO,

        /// <summary>A virtual device.</summary>
        VirtualDevice,

        /// <summary>A generic supervisory station.</summary>
        BluePlantGenericStation
    }
}
