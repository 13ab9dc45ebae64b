/*
 * Declares the AType enum in SolriVo.Utils, which has no named members.
 */
namespace SolriVo.Utils
{
    public enum AType
    {
    }
}
