/*
 * Plays the music of one library entry in a full-screen form that hosts a skin HTML page, with a
 * hidden Windows Media Player control doing the audio. Because the form is the page's
 * ObjectForScripting, page script calls its public methods: GetMusicInfo reads the entry's row,
 * lists the folder's audio files into mlArr and starts the first one, and DoPlay and the Mp*
 * methods move NowFileId through that list. Progress and track data go back to the page through
 * InvokeScript. The database methods share one connection and command, opening and closing them
 * per call, so those calls must not overlap. A missing folder deletes the entry and hands control
 * back to the form named "KSMC".
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Data.OleDb;
using System.Runtime.InteropServices;
using System.IO;
using AxWMPLib;
using WMPLib;
namespace ElnoDor
{
    [ComVisibleAttribute(true)]
    public partial class MusicPlayer : Form
    {
        public string UIDir = g.UIDir;
        public string jscss = g.jscss;
        /// <summary>
        /// Index into mlArr of the current track; 0 matches the first file that GetMusicInfo
        /// starts.
        /// </summary>
        public int NowFileId = 0;
        /// <summary>
        /// Full paths of the playable files, in folder order. Empty until GetMusicInfo finds at
        /// least one file.
        /// </summary>
        public string[] mlArr = new string[] { };
        /// <summary>
        /// Shared by every database method. Each sets the connection string, opens it and closes it
        /// in a finally, so a second Open while one is still open would throw.
        /// </summary>
        protected OleDbConnection conn = new OleDbConnection();
        protected OleDbCommand comm = new OleDbCommand();
        string strConn = g.strConn;

        public MusicPlayer()
        {
            InitializeComponent();
        }
        private void MusicPlayer_Load(object sender, EventArgs e)
        {
            // The form is hidden while the borderless, maximized state is applied again, then
            // shown.
            this.SetVisibleCore(false);
            this.FormBorderStyle = FormBorderStyle.None;
            this.WindowState = FormWindowState.Maximized;
            this.SetVisibleCore(true);
            string uri = g.UIDir + g.skin + "\\" + g.screenSize + "\\music.html";
            webBrowser1.Url = new System.Uri(uri);
            webBrowser1.IsWebBrowserContextMenuEnabled = false;
            webBrowser1.ScrollBarsEnabled = false;
            // Lets the page's script call this form's public methods; the class-level ComVisible
            // attribute is needed for that.
            webBrowser1.ObjectForScripting = this;
            // Script errors raised by the skin page are marked handled so no error dialog appears
            // over the full-screen view. The handler goes on the page's window once the page is
            // there.
            webBrowser1.DocumentCompleted += delegate { webBrowser1.Document.Window.Error += new HtmlElementErrorEventHandler(Window_Error); };
            g.mouse_event(1, -this.Width, this.Height, 0, 0);

        }
        void Window_Error(object sender, HtmlElementErrorEventArgs e)
        {
            e.Handled = true;
        }
        /// <summary>
        /// Entry point the page calls to load the album for g.PlayMediaId and start playback.
        /// </summary>
        public void GetMusicInfo()
        {
            // Deletion is deferred to the outer finally, after the shared connection is closed,
            // because DelNowMedia opens that same connection again.
            bool runMedia_del = false;
            conn.ConnectionString = strConn;
            comm.Connection = conn;
            conn.Open();
            try
            {

                comm.CommandText = @"select mName,mCover,mPath from mList  where  ID=" + g.PlayMediaId + " ";
                OleDbDataReader dr = comm.ExecuteReader();
                string defaultMCover = g.getCover(2);
                string title = "";
                string picsrc = "";
                string path = "";
                // Should several rows match, the last one read supplies title, cover and folder.
                while (dr.Read())
                {
                    title = g.BitSubString(dr[0].ToString(), 0, 45);
                    // A cover name is joined to the folder, e.g. mPath "D:\m\a" and mCover "c.jpg"
                    // give "D:\m\a\c.jpg". An empty cover uses the default from g.getCover(2).
                    picsrc = dr[1].ToString() != "" ? dr[2].ToString() + @"\" + dr[1].ToString() : defaultMCover;
                    path = dr[2].ToString();
                }
                dr.Close();
                string files = "";
                string filesname = "";
                DirectoryInfo theFolder = new DirectoryInfo(path);
                if (theFolder.Exists == true)
                {
                    try
                    {
                        // 遍历文件  
                        foreach (FileInfo NextFile in theFolder.GetFiles("*.*"))
                        {
                            // System and hidden files are skipped.
                            if ((NextFile.Attributes & FileAttributes.System) != FileAttributes.System && (NextFile.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden)
                            {
                                // The extension is lower-cased so ".MP3" matches. Listed types
                                // break out of the switch to the code below; any other type hits
                                // continue and moves to the next file.
                                switch (NextFile.Extension.ToLower())
                                {
                                    case ".ape":
                                        break;
                                    case ".flac":
                                        break;
                                    case ".mp3":
                                        break;
                                    case ".mpc":
                                        break;
                                    case ".wma":
                                        break;
                                    case ".wav":
                                        break;
                                    case ".ogg":
                                        break;
                                    case ".vob":
                                        break;
                                    default:
                                        continue;
                                }
                                string name = NextFile.Name;
                                // When the folder path already ends with a backslash, the join
                                // doubles it and the Replace collapses it, e.g. "D:\m\" gives
                                // "D:\m\\a.mp3" and then "D:\m\a.mp3".
                                string fileAll = theFolder + @"\" + name;
                                fileAll = fileAll.Replace("\\\\", "\\");
                                files = files + fileAll + "*";
                                // Names without extensions are kept in the same order as the
                                // paths, so name i on the page matches mlArr[i].
                                filesname = filesname + name.Substring(0, name.LastIndexOf(".")) + "*";
                            }
                        }
                    }
                    catch (Exception error)
                    {
                        // A listing error is shown, but any files gathered before it are still
                        // played.
                        MessageBox.Show(error.Message);
                    }
                    // This removes the trailing '*' so Split gives no empty last entry, e.g.
                    // "a.mp3*b.mp3*" gives two paths. A folder with no music left plays nothing.
                    if (files != "")
                    {
                        files = files.Substring(0, files.LastIndexOf("*"));
                        mlArr = files.Split('*');
                        axWindowsMediaPlayer1.URL = mlArr[0];
                        axWindowsMediaPlayer1.Ctlcontrols.play();
                    }
                    // The page gets title, cover, track count and "*"-joined names. With no music
                    // found on a first call, the count is "0".
                    webBrowser1.Document.InvokeScript("showMediaInfo", new String[] { title, picsrc, mlArr.Length.ToString(), filesname.TrimEnd('*') });

                }
                else
                {
                    // The folder is gone, so the entry is marked for deletion.
                    runMedia_del = true;
                }
            }
            finally
            {
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close(); //关闭连接对象  
                }
                if (runMedia_del == true)
                {
                    // The form closes only when a row was actually deleted.
                    if (DelNowMedia() == true)
                    {
                        closeForm();
                    }
                }
            }
        }
        /// <summary>
        /// Chooses a folder for the background: the entry stored in sys.bgImg, or the newest mList
        /// row of type '3' when that is empty. Its images are then sent to the page.
        /// </summary>
        public void GetBgImg()
        {
            conn.ConnectionString = strConn;
            comm.Connection = conn;
            conn.Open();
            string path = "";
            try
            {
                try
                {
                    comm.CommandText = @"select bgImg from sys  where  ID=1 ";
                    string bgPicId = comm.ExecuteScalar().ToString();
                    if (bgPicId != "")
                    {
                        comm.CommandText = @"select mPath from mList  where  ID=" + Convert.ToInt32(bgPicId);
                        path = comm.ExecuteScalar().ToString();
                    }
                    else
                    {
                        // The highest ID is taken as the newest entry.
                        comm.CommandText = @"select top 1 mPath from mList where mType='3' order by ID DESC  ";
                        path = comm.ExecuteScalar().ToString();
                    }
                }
                finally
                {
                    if (path != "")
                    {
                        string files = "";
                        DirectoryInfo theFolder = new DirectoryInfo(path);
                        if (theFolder.Exists == true)
                        {
                            try
                            {
                                // 遍历文件  
                                foreach (FileInfo NextFile in theFolder.GetFiles("*.*"))
                                {
                                    if ((NextFile.Attributes & FileAttributes.System) != FileAttributes.System && (NextFile.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden)
                                    {
                                        // The five image types share one body; break leaves the
                                        // switch and the loop goes on, while other types hit
                                        // continue.
                                        switch (NextFile.Extension.ToLower())
                                        {
                                            case ".jpg":
                                            case ".jpeg":
                                            case ".png":
                                            case ".bmp":
                                            case ".gif":
                                                string name = NextFile.Name;
                                                string fileAll = theFolder + @"\" + name;
                                                fileAll = fileAll.Replace("\\\\", "\\");

                                                files = files + fileAll + "*";
                                                break;
                                            default:
                                                continue;
                                        }
                                    }
                                }
                            }
                            catch (Exception error)
                            {
                                MessageBox.Show(error.Message);
                            }
                            if (files != "")
                            {
                                // Drops the trailing "*", e.g. "x.jpg*y.png*" becomes
                                // "x.jpg*y.png"; setBgImg gets that one string, not an array.
                                files = files.Substring(0, files.LastIndexOf("*"));
                                webBrowser1.Document.InvokeScript("setBgImg", new String[] { files });
                            }
                        }
                    }
                }

            }
            finally
            {
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close(); //关闭连接对象  
                }
            }
        }
        /// <summary>
        /// Removes the current entry. It first clears sys.bgMusic if that points at the entry, so
        /// no dangling reference is left. Returns true only when the delete affected at least one
        /// row.
        /// </summary>
        public bool DelNowMedia()
        {
            bool isSuccess = false;
            // g.delMediaId is set before any query runs, so it holds the id even if a query
            // throws.
            g.delMediaId = g.PlayMediaId;
            conn.ConnectionString = strConn;
            comm.Connection = conn;
            conn.Open();
            try
            {
                try
                {
                    comm.CommandText = @"select bgMusic from sys  where  ID=1 ";
                    string bgMusicId = comm.ExecuteScalar().ToString();
                    // The stored value is compared as text, e.g. "12" matches id 12 rendered as
                    // "12".
                    if (bgMusicId == g.delMediaId.ToString())
                    {
                        comm.CommandText = @"update sys set bgMusic=''  where  ID=1";
                        comm.ExecuteNonQuery();
                    }
                }
                finally
                {
                    // In a finally, so the row is deleted even if the bgMusic check throws.
                    comm.CommandText = @"delete * from mList  where  ID=" + g.delMediaId + " ";
                    if (comm.ExecuteNonQuery() > 0)
                    {
                        isSuccess = true;
                    }
                }
            }
            finally
            {
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close(); //关闭连接对象  
                }
            }
            return isSuccess;
        }

        /// <summary>
        /// Stores the current entry as background music in sys row 1. The early return still runs
        /// the finally, so the connection is closed; the result is false when no such row exists.
        /// </summary>
        public bool setBgMusic()
        {
            bool isSuccess = false;
            conn.ConnectionString = strConn;
            comm.Connection = conn;
            conn.Open();
            try
            {
                comm.CommandText = @"update sys set bgMusic=" + g.PlayMediaId + "  where  ID=1";
                if (comm.ExecuteNonQuery() > 0)
                {
                    return (isSuccess = true);
                }
            }
            finally
            {
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close(); //关闭连接对象  
                }
            }
            return isSuccess;
        }
        /// <summary>
        /// The page picks a track by index. Choosing the one already playing does not restart it;
        /// e.g. id 0 right after loading keeps the first track going.
        /// </summary>
        public void DoPlay(int id)
        {
            try
            {
                if (NowFileId != id)
                {
                    NowFileId = id;
                    axWindowsMediaPlayer1.URL = mlArr[id];
                    this.MpDoPlay();
                }
            }
            finally
            {
                // The slide show is restarted even when the track is unchanged.
                webBrowser1.Document.InvokeScript("startSlide", new String[] { });
            }
        }
        //快捷键支持
        private void axWindowsMediaPlayer1_KeyUpEvent(object sender, _WMPOCXEvents_KeyUpEvent e)
        {
            // Back/Escape leave the player, Enter/Space toggle pause, Left/Right seek 10 seconds,
            // and Up/Down change track. Paging keys are listed only to do nothing.
            switch ((Keys)e.nKeyCode)
            {
                case Keys.Back:
                case Keys.Escape:
                    MpDoStop();
                    break;
                case Keys.Enter:
                case Keys.Space:
                    MpDoPause();
                    break;
                case Keys.Left:
                    MpDoBack();
                    break;
                case Keys.Right:
                    MpDoForward();
                    break;
                case Keys.Up:
                    MpDoPrev();
                    break;
                case Keys.Down:
                    MpDoNext();
                    break;
                case Keys.PageUp:
                case Keys.PageDown:
                case Keys.End:
                case Keys.Home:
                    break;
            }
        }
        /// <summary>
        /// 播放器下一首
        /// </summary>
        public void MpDoNext()
        {
            // Wraps past the end, e.g. with 3 files index 2 goes to 0.
            if (NowFileId < mlArr.Length - 1)
            {
                NowFileId++;
            }
            else
            {
                NowFileId = 0;
            }
            // The state is reported before the URL changes, so the percentage is taken from the
            // track being left.
            PlayState("Next");
            axWindowsMediaPlayer1.URL = mlArr[NowFileId];
            this.MpDoPlay();
        }
        /// <summary>
        /// 播放器上一首
        /// </summary>
        public void MpDoPrev()
        {
            // Does not wrap: at index 0 it stays there, and the first track restarts.
            if (NowFileId > 0)
            {
                NowFileId--;
            }
            else
            {
                NowFileId = 0;
            }
            PlayState("Prev");
            axWindowsMediaPlayer1.URL = mlArr[NowFileId];
            this.MpDoPlay();
        }
        /// <summary>
        /// 播放器前进10s
        /// </summary>
        public void MpDoForward()
        {
            axWindowsMediaPlayer1.Ctlcontrols.pause();
            // Near the end a jump would overshoot, so it moves to the next track instead, e.g.
            // duration 200 and position 195 fails 195 < 190.
            if (axWindowsMediaPlayer1.Ctlcontrols.currentPosition < axWindowsMediaPlayer1.currentMedia.duration - 10)
            {
                PlayState("Forward");
                axWindowsMediaPlayer1.Ctlcontrols.currentPosition = axWindowsMediaPlayer1.Ctlcontrols.currentPosition + 10;
                axWindowsMediaPlayer1.Ctlcontrols.play();
            }
            else
            {
                MpDoNext();
            }
        }
        /// <summary>
        /// 播放器后退10s
        /// </summary>
        public void MpDoBack()
        {

            axWindowsMediaPlayer1.Ctlcontrols.pause();
            // Within the first 10 seconds it goes to the previous track instead, e.g. position 8
            // calls MpDoPrev.
            if (axWindowsMediaPlayer1.Ctlcontrols.currentPosition > 10)
            {
                PlayState("Back");
                axWindowsMediaPlayer1.Ctlcontrols.currentPosition = axWindowsMediaPlayer1.Ctlcontrols.currentPosition - 10;
                axWindowsMediaPlayer1.Ctlcontrols.play();
            }
            else
            {
                MpDoPrev();
            }
        }
        /// <summary>
        /// 播放器停止
        /// </summary>
        public void MpDoStop()
        {
            axWindowsMediaPlayer1.Ctlcontrols.stop();
            // Focus goes back to the browser so later keys reach the page, and playRetun tells the
            // page playback has ended.
            axWindowsMediaPlayer1.Visible = false;
            webBrowser1.Select();
            webBrowser1.Focus();
            webBrowser1.Document.InvokeScript("playRetun");
        }
        /// <summary>
        /// 播放器暂停
        /// </summary>
        public void MpDoPause()
        {
            // Toggles: playing pauses; any other state reports "Play" and resumes.
            if (axWindowsMediaPlayer1.playState == WMPPlayState.wmppsPlaying)
            {
                PlayState("Pause");
                axWindowsMediaPlayer1.Ctlcontrols.pause();
            }
            else
            {
                PlayState("Play");
                axWindowsMediaPlayer1.Ctlcontrols.pause();
                axWindowsMediaPlayer1.Ctlcontrols.play();
            }
        }
        /// <summary>
        /// 播放器播放
        /// </summary>
        public void MpDoPlay()
        {
            axWindowsMediaPlayer1.Ctlcontrols.pause();
            axWindowsMediaPlayer1.Ctlcontrols.play();
        }
        /// <summary>
        /// Sends a label and the action name to the page. Forward and Back show progress as a
        /// rounded percent, e.g. 30 s of 120 s is 0.25, giving "25%". Pause shows a fixed pause
        /// label, and Next, Prev and Play clear it.
        /// </summary>
        private void PlayState(string act)
        {
            string btxt = "";
            // A 0/0 share is NaN; when its text equals the string tested below, the label is "0"
            // with no percent sign.
            double share = axWindowsMediaPlayer1.Ctlcontrols.currentPosition / axWindowsMediaPlayer1.currentMedia.duration;
            string strData = Convert.ToString(Math.Round(share * 100));
            btxt = strData == "非数字" ? "0" : strData + "%";
            switch (act)
            {
                case "Pause":
                    btxt = "暂停";
                    break;
                case "Next":
                case "Prev":
                case "Play":
                    btxt = "";
                    break;
            }
            webBrowser1.Document.InvokeScript("setPlayState", new String[] { btxt, act });
        }
        /// <summary>
        /// URL of the track that just ended, recorded before moving on.
        /// </summary>
        public string wmpUrl = "";
        private void axWindowsMediaPlayer1_PlayStateChange(object sender, _WMPOCXEvents_PlayStateChangeEvent e)
        {
            // A player that becomes ready on a new URL starts playing; one still on the ended URL
            // does not.
            if (axWindowsMediaPlayer1.playState == WMPPlayState.wmppsReady && wmpUrl != axWindowsMediaPlayer1.URL)
            {
                this.MpDoPlay();
            }
            if (axWindowsMediaPlayer1.playState == WMPPlayState.wmppsMediaEnded)
            {
                // At the end of a track it advances, or after the last one goes back to the first
                // without sending a play state to the page.
                if (NowFileId < mlArr.Length - 1)
                {
                    wmpUrl = axWindowsMediaPlayer1.URL;
                    this.MpDoNext();
                }
                else
                {
                    NowFileId = 0;
                    wmpUrl = axWindowsMediaPlayer1.URL;
                    axWindowsMediaPlayer1.URL = mlArr[NowFileId];
                    axWindowsMediaPlayer1.Ctlcontrols.play();
                }
            }
        }
        /// <summary>
        /// Shows the form named "KSMC" on top, then disposes this one.
        /// </summary>
        public void closeForm()
        {
            FormCollection Forms = Application.OpenForms;
            Forms["KSMC"].Show();
            Forms["KSMC"].TopMost = true;
            this.Dispose();
        }

        private void MusicPlayer_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Closing this form ends the whole application.
            Application.Exit();
        }


    }
}
