using System;
using System.Data.OleDb;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace ElnoDor
{
    /// <summary>
    /// Paths, settings and helpers shared by every form.
    /// </summary>
    static class g
    {
        // The folder of KSMC.exe; the base folder, not the start-up path, so that the program's files
        // are found also when a test host runs its code.
        public static string StartPath = AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar) + "\\";
        public static string UIDir = StartPath + "UI\\";
        public static string jscss = UIDir + "jscss\\";
        public static string skin = "default";
        public static string screenSize = "1280x720";
        public static string strConn = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + StartPath + "KuShi.mdb";
        public static int skinId = readSkinId();
        public static string homePage = UIDir + skin + "\\" + screenSize + "\\default" + skinId + ".html";
        public static int AddMediaType, PlayMediaId, delMediaId;

        //读取保存的皮肤
        private static int readSkinId()
        {
            OleDbConnection conn = new OleDbConnection();
            OleDbCommand comm = new OleDbCommand();
            conn.ConnectionString = strConn;
            comm.Connection = conn;
            conn.Open();
            try
            {
                comm.CommandText = "select skin from sys where ID=1";
                return Convert.ToInt32(comm.ExecuteScalar());
            }
            finally
            {
                conn.Close();
            }
        }
        //媒体类型的默认封面
        public static string getCover(int mType)
        {
            return UIDir + skin + "\\" + screenSize + "\\images\\cover" + mType + ".png";
        }
        //按字节截取，中文字符计两个字节
        public static string BitSubString(string str, int start, int len)
        {
            int bytes = 0, i = start;
            for (; i < str.Length; i++)
            {
                bytes += str[i] > 127 ? 2 : 1;
                if (bytes > len) break;
            }
            return str.Substring(start, i - start);
        }
        //移动鼠标（标志 1 为移动）
        public static void mouse_event(int dwFlags, int dx, int dy, int cButtons, int dwExtraInfo)
        {
            if ((dwFlags & 1) == 1)
            {
                Cursor.Position = new Point(Cursor.Position.X + dx, Cursor.Position.Y + dy);
            }
        }
    }
}
