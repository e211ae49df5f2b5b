using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Mono.Data.Sqlite;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ElnoDor.Tests
{
    /// <summary>
    /// Each test gets an empty library, a folder of its own for media, and what the forms send to the
    /// page (the browser stand-in's standard output); the forms it opened are closed after it.
    /// </summary>
    public abstract class MediaCenterTest : IDisposable
    {
        protected readonly string dir = Path.Combine(Path.GetTempPath(), "ksmc-" + Guid.NewGuid().ToString("N"));
        private readonly StringWriter output = new StringWriter();
        private readonly TextWriter console = Console.Out;

        protected MediaCenterTest()
        {
            Directory.CreateDirectory(dir);
            Sql("delete from mList");
            Sql("update sys set skin=1, bgImg='', bgMusic=''");
            g.PlayMediaId = g.delMediaId = 0;
            Console.SetOut(output);
        }

        public void Dispose()
        {
            Console.SetOut(console);
            foreach (Form form in Application.OpenForms.Cast<Form>().ToArray()) form.Dispose();
            Directory.Delete(dir, true);
        }

        /// <summary>The home form, created and shown as Main does it.</summary>
        protected static KSMC Home()
        {
            KSMC home = new KSMC();
            home.Show();
            return home;
        }

        /// <summary>What the forms wrote since the last call.</summary>
        protected string Take()
        {
            string text = output.ToString();
            output.GetStringBuilder().Clear();
            return text;
        }

        /// <summary>Runs the message loop until the output holds what is awaited, for 5 s at most.</summary>
        protected string Await(string pattern)
        {
            DateTime end = DateTime.Now.AddSeconds(5);
            while (DateTime.Now < end && !System.Text.RegularExpressions.Regex.IsMatch(output.ToString(), pattern, System.Text.RegularExpressions.RegexOptions.Singleline))
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return Take();
        }

        /// <summary>Makes the folder dir/path with the files named: 0.3 s of silence in WAV for .wav and
        /// .avi, a picture (2 pixels wide, then 3, ...) for .png, and an empty file otherwise.</summary>
        protected string Album(string path, params string[] files)
        {
            string folder = Path.Combine(dir, path);
            Directory.CreateDirectory(folder);
            for (int i = 0; i < files.Length; i++)
            {
                string file = Path.Combine(folder, files[i]);
                if (file.EndsWith(".png"))
                {
                    using (Bitmap picture = new Bitmap(i + 2, 2)) picture.Save(file, ImageFormat.Png);
                }
                else
                {
                    File.WriteAllBytes(file, file.EndsWith(".wav") || file.EndsWith(".avi") ? Wav(2400) : new byte[0]);
                }
            }
            return folder;
        }

        private static byte[] Wav(int samples)
        {
            MemoryStream stream = new MemoryStream();
            BinaryWriter w = new BinaryWriter(stream);
            w.Write(Encoding.ASCII.GetBytes("RIFF"));
            w.Write(36 + samples);
            w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
            w.Write(16);
            w.Write((short)1);
            w.Write((short)1);
            w.Write(8000);
            w.Write(8000);
            w.Write((short)1);
            w.Write((short)8);
            w.Write(Encoding.ASCII.GetBytes("data"));
            w.Write(samples);
            w.Write(Enumerable.Repeat((byte)128, samples).ToArray());
            return stream.ToArray();
        }

        /// <summary>Runs SQL on the program's database with the values as @0, @1, ...; the rows come
        /// back joined by ';', their columns by '|'.</summary>
        protected static string Sql(string sql, params object[] values)
        {
            using (SqliteConnection connection = new SqliteConnection("Data Source=" + g.StartPath.Replace('\\', '/') + "KuShi.mdb"))
            {
                connection.Open();
                SqliteCommand command = new SqliteCommand(sql, connection);
                for (int i = 0; i < values.Length; i++) command.Parameters.AddWithValue("@" + i, values[i]);
                StringBuilder rows = new StringBuilder();
                using (SqliteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        if (rows.Length > 0) rows.Append(';');
                        for (int c = 0; c < reader.FieldCount; c++) rows.Append(c > 0 ? "|" : "").Append(reader[c]);
                    }
                }
                return rows.ToString();
            }
        }
    }
}
