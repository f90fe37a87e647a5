/*
 * Names the two connection modes, local or server, that error reports carry.
 */
namespace DataManagement
{
  public enum ConnectionStrategy
  {
    Local,
    Server
  }
}
