/*
 * Checks that FileUtils.MoveDir moves a folder holding a nested subfolder and file to a new path,
 * leaving nothing at the old path and the file's content unchanged.
 */
using SolriVo.Utils;
using System;
using System.IO;
using Xunit;

namespace SolriVo.Tests
{
    public class FileUtilsTests
    {
        [Fact]
        public void MoveDirMovesTheWholeTree()
        {
            var from = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            var to = from + "_moved";
            Directory.CreateDirectory(Path.Combine(from, "sub"));
            File.WriteAllText(Path.Combine(from, "sub", "a.txt"), "a");
            FileUtils.MoveDir(from, to);
            Assert.False(Directory.Exists(from));
            Assert.Equal("a", File.ReadAllText(Path.Combine(to, "sub", "a.txt")));
            Directory.Delete(to, true);
        }
    }
}
