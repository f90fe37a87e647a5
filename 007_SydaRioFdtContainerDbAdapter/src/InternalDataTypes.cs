/*
 * Declares a ProjectRecord2 disposal callback and a byte array reader.
 */
namespace SydaRio.FdtContainer.DbAdapter
{
    internal delegate void ProjectRecord2Disposing(ProjectRecord2 record);
    internal delegate byte[] DtmInstanceDataReader();
}
