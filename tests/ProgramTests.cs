/*
 * Runs the CollectAllSQL entry point in a temporary folder tree and checks the exact bytes of the
 * combined script it writes.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Xunit;

namespace Quarerio.Utils.CollectAllSQL.Tests
{
    public class ProgramTests
    {
        [Fact]
        public void CollectsSubfolderScriptsDepthFirstInWindows1251()
        {
            string dir = Directory.CreateTempSubdirectory().FullName;
            Directory.CreateDirectory(Path.Combine(dir, "a", "b"));
            byte[] first = { 0xCF, 0xF0, 0xE8, 0xE2, 0xE5, 0xF2, 10 };
            byte[] second = Encoding.ASCII.GetBytes("SELECT 2\n");
            File.WriteAllBytes(Path.Combine(dir, "a", "1.sql"), first);
            File.WriteAllBytes(Path.Combine(dir, "a", "b", "2.sql"), second);
            // This is a root-level script, and the expected output below leaves it out.
            File.WriteAllText(Path.Combine(dir, "top.sql"), "TOP");
            // Pre-creates a file whose name fits the output pattern for the current minute.
            File.WriteAllText(Path.Combine(dir, String.Format("CollectedSQL_{0}.sql", DateTime.Now.ToString("yyyyMMdd_HHmm"))), "STALE");
            Directory.SetCurrentDirectory(dir);
            // Supplies one empty line so that a console read inside the program returns at once.
            Console.SetIn(new StringReader("\n"));

            Assembly.Load("CollectAllSQL").EntryPoint.Invoke(null, new object[] { new string[0] });

            byte[] go = Encoding.ASCII.GetBytes("\nGO\n\n");
            // Max picks the last matching name in string order.
            string result = Directory.GetFiles(dir, "CollectedSQL_*.sql").Max();
            // Each subfolder script's raw bytes come first, with the parent folder's before the
            // nested one, and each is followed by the GO block.
            Assert.Equal(first.Concat(go).Concat(second).Concat(go), File.ReadAllBytes(result));
        }
    }
}
