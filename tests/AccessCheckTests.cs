using System.Collections.Generic;
using System.IO;
using DLPCommon;
using Xunit;

namespace DLP.Tests
{
    public class AccessCheckTests
    {
        [Fact]
        public void MissingFolderIsNotAccessible()
        {
            var path = Path.Combine(Path.GetTempPath(), "dlp-missing-" + System.Guid.NewGuid());
            var e = Assert.Throws<PathNotAccessibleException>(() =>
                AccessCheck.CheckAccessDenied(new List<string> { path }, "localhost", null, null, 5000));
            Assert.Equal(path, e.Path);
            AccessCheck.CheckAccessDenied(new List<string> { Path.GetTempPath() }, "localhost", null, null, 5000);
        }
    }
}
