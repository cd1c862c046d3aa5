/*
 * Concatenates the .sql files found beneath the working directory's subdirectories into one
 * timestamped Windows-1251 script, ending each with GO; the shared writer is opened before the
 * recursive walk and flushed after it.
 */
using System;
using System.Text;
using System.IO;

namespace Quarerio.Utils.CollectAllSQL
{
    class Program
    {
        private static StreamWriter sw;
        static void Main(string[] args)
        {
            // Without this registration, GetEncoding("Windows-1251") throws on .NET Core.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            string curDir = Directory.GetCurrentDirectory();
            // The name has minute resolution, so a second run within the same minute replaces the
            // earlier output.
            string cresultName = String.Format("CollectedSQL_{0}.sql", DateTime.Now.ToString("yyyyMMdd_HHmm"));
            if (File.Exists(cresultName))
            {
                File.Delete(cresultName);
            }
            FileStream fsc = new FileStream(cresultName, FileMode.CreateNew);
            sw = new StreamWriter(fsc, Encoding.GetEncoding("Windows-1251"));
            // Only subdirectories are walked, so the output file and other files in the working
            // directory are never collected.
            collectDir(new DirectoryInfo(curDir).GetDirectories());
            // Closing the stream alone would not write out the writer's buffer.
            sw.Flush();
            fsc.Flush();
            fsc.Close();

            Console.WriteLine();
            Console.WriteLine("Файлы .sql успешно собраны. Нажмите Enter");
            Console.ReadLine();
        }

        private static void collectDir(DirectoryInfo[] dirs)
        {
            foreach (DirectoryInfo dir in dirs)
            {
                foreach (FileInfo file in dir.GetFiles("*.sql"))
                {
                    FileStream fs = new FileStream(file.FullName, FileMode.Open, FileAccess.Read);
                    Console.WriteLine(file.Name);
                    StreamReader sr_scripts = new StreamReader(fs, Encoding.GetEncoding("Windows-1251"));
                    while (!sr_scripts.EndOfStream)
                    {
                        sw.WriteLine(sr_scripts.ReadLine());
                    }
                    fs.Close();
                    sw.WriteLine();
                    sw.WriteLine("GO");
                    sw.WriteLine();
                }
                // Files of a directory are written before those of its subdirectories.
                collectDir(dir.GetDirectories());
            }
        }
    }
}
