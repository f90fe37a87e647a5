namespace Architect.Interfaces
{
    /// <summary>
    /// Positions a component on a rack bus: rack number, first slot, and how many slots it
    /// occupies.
    /// </summary>
    public interface IBusPositionable
    {
        /// <summary>
        /// Gets or sets the backpack number.
        /// </summary>
        int RackNumber { get; set; }

        /// <summary>
        /// Gets or sets the slot.
        /// </summary>
        int RackSlot { get; set; }

        /// <summary>
        /// Gets or sets the number of slots.
        /// </summary>
        int NumberOfSlots { get; set; }
    }
}
