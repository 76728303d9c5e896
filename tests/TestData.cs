using System.IO;

namespace Tests
{
    static class TestData
    {
        public static string NewFolder()
        {
            var dir = Path.Combine(Path.GetTempPath(), "golddigger-tests", Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            return dir;
        }
    }
}
