using System.Collections.Generic;
using System.Linq;

using FdtCore.Project;

namespace FdtCore.Commands
{
    /// <summary>
    /// Builds the topology menu with one command per TopologyOperation value, in declaration order.
    /// </summary>
    internal static class TopologyCommands
    {
        /// <summary>
        /// Load command objects into a <see cref="CommandsGroup"/>.
        /// </summary>
        /// <param name="networkTopology">Network topology whose commands shall be loaded</param>
        /// <returns>Menu command that holds the network topology commands</returns>
        internal static CommandsGroup Load(NetworkTopology networkTopology)
        {
            var commandGroup = new CommandsGroup("CommandsGroup_TopologyName", string.Empty);

            commandGroup.Commands.AddRange(CreateTopologyCommands(networkTopology));

            return commandGroup;
        }

        internal static IEnumerable<TopologyCommand> CreateTopologyCommands(NetworkTopology networkTopology)
        {
            // A value added to TopologyOperation appears in the menu automatically.
            foreach (var operation in typeof(TopologyOperation).GetEnumValues().Cast<TopologyOperation>())
            {
                yield return new TopologyCommand(operation, networkTopology);
            }
        }
    }
}
