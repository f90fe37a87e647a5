/*
 * Callback that yields a byte array only when it is invoked, which defers the read.
 */
namespace DataManagement.FdtData
{
  internal delegate byte[] LazyReadDtmData();
}
