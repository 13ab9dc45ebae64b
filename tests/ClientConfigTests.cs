/*
 * Round-trips settings through a temporary file: it overwrites an existing key, adds a key in a
 * new section, reads both back with a fresh ClientConfig to show they were saved, and checks that
 * a missing key or a missing section yields the given default.
 */
using HttpState;
using System.IO;
using Xunit;

namespace SolriVo.Tests
{
    public class ClientConfigTests
    {
        [Fact]
        public void WrittenValuesAreReadBackAndMissingKeysGiveTheDefault()
        {
            var path = Path.GetTempFileName();
            File.WriteAllText(path, "<configuration><cbeAppSetting><add key=\"SendPath\" value=\"send\" /></cbeAppSetting></configuration>");
            var config = new ClientConfig(path);
            Assert.True(config.WriteConfig("cbeAppSetting", "SendPath", "outbox"));
            Assert.True(config.WriteConfig("other", "SubjectID", "abc"));

            var reread = new ClientConfig(path);
            Assert.Equal("outbox", reread.GetConfig("cbeAppSetting", "SendPath", ""));
            Assert.Equal("abc", reread.GetConfig("other", "SubjectID", ""));
            Assert.Equal("fallback", reread.GetConfig("cbeAppSetting", "SubjectID", "fallback"));
            Assert.Equal("fallback", reread.GetConfig("missing", "SendPath", "fallback"));
            File.Delete(path);
        }
    }
}
