/*
 * Declares the ImgItem class, which has no members of its own.
 */
namespace SolriVo.Utils
{
    public class ImgItem
    {
    }
}
