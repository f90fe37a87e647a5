namespace Architect.Interfaces
{
    using System;
    using System.Windows.Media;
    using Architect.Networks;

    /// <summary>
    /// Defines a component that can be connected.
    /// </summary>
    public interface IConnectingInstance
    {
        /// <summary>
        /// Gets or sets the connection identifier.
        /// </summary>
        Guid ConnectionId { get; set; }

        /// <summary>
        /// Gets or sets the linking point.
        /// </summary>
        LinkingPoint LinkingPoint { get; set; }

        /// <summary>
        /// Gets the linking point size.
        /// </summary>
        /// <returns>The size of the connection point.</returns>
        double LinkingPointSize { get; }

        /// <summary>
        /// Gets the linking point brush for the left title color.
        /// </summary>
        /// <returns>The brush used to paint the connection point.</returns>
        Brush LinkingPointBrush { get; }

        /// <summary>
        /// Gets the short object identifier.
        /// </summary>
        string ShortDescription { get; }
    }
}
