/*
 * Declares the ZipUtils class, which has no members of its own.
 */
namespace SolriVo.Utils
{
    public class ZipUtils
    {
    }
}
