/*
 * Sends every query 0x3F00 above the base ID, so 0xFF00001 becomes 0xFF03F01.
 */
namespace BmsUpgrade
{
    public class ProtocolSBmu : ProtocolMBmu
    {
        #region Virtual Method

        protected override string Query(uint id, byte[] data)
        {
            return base.Query(id + 0x3F00, data);
        }
        #endregion
    }
}
