/*
 * Hosts the media center's HTML interface in a full-screen WebBrowser and exposes this form's
 * public methods to page script through window.external. The page drives the work. It asks for
 * drive and folder lists, which come back as calls into script functions such as adddirlist and
 * creatDirList. It also adds or clears media and pages through the mList table, whose rows are
 * built into HTML and handed to showMediaList. Fields such as p, psize, ap, PlayMediaType and
 * AddMediaDir carry state between those calls. Navigation handlers withdraw the scripting object
 * from non-file pages and send net or game pages back to goHome.html.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Data.OleDb;
using System.IO;
using System.Net;


namespace ElnoDor
{
    /// <summary>
    /// COM visibility is what lets the WebBrowser accept this form as ObjectForScripting, so page
    /// script can call its public members.
    /// </summary>
    [ComVisible(true)]
    public class KSMC : Form
    {
        private IContainer components = null;
        private WebBrowser webBrowser1;

        public KSMC()
        {
            InitializeComponent();
        }
        /// <summary>
        /// These four values are copied from g once, when the form is built, so later changes to g
        /// reach them only where a method copies them again, as changeSkin does for homePage.
        /// </summary>
        public string UIDir = g.UIDir;
        public string jscss = g.jscss;
        public string homePage = g.homePage;
        public int skinId = g.skinId;
        /// <summary>
        /// Fragments of the net and game page URLs, read from KuShi.ini by getNetMC; they stay
        /// empty when the ini file is missing.
        /// </summary>
        public string netMC_net = "";
        public string netMC_game = "";
        /// <summary>
        /// Folder name looked for at the root of every drive by AutoAddMedia; getMediaDir may
        /// replace it with the ini value.
        /// </summary>
        public string mediaDir = "酷视资源";
        public string[] aDiskList = new string[] { };
        /// <summary>
        /// One connection and one command are shared by ClearMedia and getMediaList, and each of
        /// those opens the connection and closes it again before returning.
        /// </summary>
        protected OleDbConnection conn = new OleDbConnection();
        protected OleDbCommand comm = new OleDbCommand();
        private String strConn = g.strConn;

        /// <summary>
        /// mzs holds the row count for the current media type, as last counted by getMediaList.
        /// </summary>
        public int flashFocus = 0, mzs = 0, AddDiskNmb = 0;
        /// <summary>
        /// p is the 1-based page shown, psize the items per page, and ap the page count that
        /// getMediaList derives from mzs and psize.
        /// </summary>
        public int p = 1,psize=8, ap = 1, actMtype = 1, actId = 1;
        /// <summary>
        /// PlayMediaType selects which mType rows the list shows and also lets net and game pages
        /// stay open when it is 4 or 5.
        /// </summary>
        public int PlayMediaType = 1, AddMediaType = 1;

        /// <summary>
        /// AddMediaDisk is the drive root that add_returnDir treats as the top, and AddMediaDir is
        /// the folder currently listed in the add-media browser.
        /// </summary>
        public string AddMediaDisk = "";
        public string AddMediaDir = "";
        
        private void KSMC_Load(object sender, EventArgs e)
        {
            // The net and game fragments are read before the first navigation so the Navigated
            // handler already has them.
            getNetMC();
            // The form is hidden while its border is removed and it is maximized, then shown
            // again.
            this.SetVisibleCore(false); 
            this.FormBorderStyle = FormBorderStyle.None;     
            this.WindowState = FormWindowState.Maximized; 
            this.SetVisibleCore(true);
            this.webBrowser1.Url = new Uri(homePage);
            this.webBrowser1.IsWebBrowserContextMenuEnabled = false;
            this.webBrowser1.ScrollBarsEnabled = false;
            this.webBrowser1.ObjectForScripting = this;
            // Each page loaded gets a window of its own, so the error handler goes on each page's
            // window once that page is there.
            webBrowser1.DocumentCompleted += delegate { webBrowser1.Document.Window.Error += new HtmlElementErrorEventHandler(Window_Error); };
            g.mouse_event(1, -this.Width, this.Height, 0, 0);
        }
        //系统错误处理 
        private void Window_Error(object sender, HtmlElementErrorEventArgs e)
        {
            // Marking every script error handled keeps the browser from showing its error dialog.
            e.Handled = true;//错误忽略
        }
        public String getMediaDir()
        {
            // The ini value overwrites the field, so later calls return it even without rereading;
            // an empty value keeps the current folder name.
            iniFile kushi = new iniFile(g.StartPath + "KuShi.ini");
            if(kushi.ExistINIFile())
            {
                string m_dir = kushi.IniReadValue("KuShi","mediaDir");
                if (m_dir != "")
                {
                    mediaDir = m_dir;
                }
            }
            return mediaDir;
        }
        //dir:目录路径，mt:媒体类型(0为全部)，路径格式为：C:\Doc
        public bool AddMedia(string dir, int mt)
        {
            // The media type reaches Media through g.AddMediaType rather than as an argument, so
            // it is set before Media is created.
            g.AddMediaType = mt;
            bool flag = false;
            try
            {
                Media m = new Media();
                if (m.Add(new string[] { dir }) == true)
                {
                    flag = true;
                }
            }
            catch
            {
                flag = false;
            }
            return flag;
        }
        //自动添加各磁盘媒体目录下的媒体
        public bool AutoAddMedia()
        {
            // Each drive root is joined with the media folder name, e.g. "D:\" + "酷视资源" gives
            // "D:\酷视资源". Type 0 is passed, and each AddMedia result is ignored, so this always
            // returns true.
            string m_dir = getMediaDir();
            if (getDiskList() == true)
            {
                foreach (string item in aDiskList)
                {
                    if (Directory.Exists(item + m_dir) == true)
                    {
                        AddMedia(item + m_dir, 0);
                    }
                }
            }
            return true;
        }
        //获取磁盘目录列表
        public bool getDiskList()
        {
            // Builds a "|"-joined string such as "C:\|D:\|", trims the last "|" and splits it.
            // With no ready drive the array holds one empty string, so AutoAddMedia then tests the
            // media folder as a relative path.
            DriveInfo[] drives = DriveInfo.GetDrives();
            string driveList = "";
            foreach (DriveInfo drive in drives)
            {
                //剔除光驱
                if (drive.IsReady && drive.DriveType != DriveType.CDRom)
                {
                    driveList += drive.Name + "|";
                }
            }
            aDiskList = driveList.TrimEnd('|').Split('|');
            return true;
        }
        //清空媒体数据库
        public bool ClearMedia(int type)
        {
            // Type 0 deletes every row, while any other type limits the delete to that mType,
            // compared as text.
            string sql = "delete from mList";
            bool flag = true;
            conn.ConnectionString = strConn;
            comm.Connection = conn;
            conn.Open();

            if (type != 0)
            {
                sql = sql + "  where  mType='" + type + "'";
            }
            try
            {
                comm.CommandText = sql;
                comm.ExecuteScalar();
                // Type 0 also clears both background fields, type 2 (music) clears bgMusic and type 3
                // (pictures) clears bgImg. For any other type the command text is unchanged, so the
                // delete runs a second time.
                switch (type)
                {
                    case 0:
                        comm.CommandText = "update sys set  bgImg='', bgMusic=''  where ID=1";
                        break;
                    case 2:
                    case 3:
                        string sqlSys = type == 2 ? "bgMusic=''" : "bgImg=''";
                        comm.CommandText = "update sys set " + sqlSys + " where ID=1";
                        break;
                }
                comm.ExecuteScalar();
            }
            catch (OleDbException)
            {
                flag = false;
            }
            finally
            {
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }
            return flag;
        }
        public void add_getDiskList()
        {
            DriveInfo[] drives = DriveInfo.GetDrives();
            foreach (DriveInfo drive in drives)
            {
                //剔除光驱
                if (drive.IsReady && drive.DriveType != DriveType.CDRom)
                {
                    // Total size is sent in whole GiB by integer division, e.g. 500,107,862,016
                    // bytes gives 465.
                    webBrowser1.Document.InvokeScript("addDiskList", new string[] {drive.Name, System.Convert.ToString(drive.TotalSize / 1024 / 1024 / 1024)});
                }
            }
            // Called once every drive has been added, so the page can build its list.
            webBrowser1.Document.InvokeScript("creatDiskList");
        }

        //获取目录列表  
        public void add_getDirList()
        {
            // Listing is skipped when the current folder has no visible subfolder, leaving the
            // page's list as it was.
            if (childDir(AddMediaDir) == true)
            {
                searchFindDir(AddMediaDir);
            }
        }
        //查找选中目录有无子目录
        public bool childDir(string dir)
        {
            // Counts only subfolders that are neither System nor Hidden. If the folder can't be
            // read, the message is shown and the result is false.
            bool flag = false;
            DirectoryInfo directory = new DirectoryInfo(dir);
            try
            {
                int i = 0;
                foreach (DirectoryInfo subD in directory.GetDirectories())
                {
                    if ((subD.Attributes & FileAttributes.System) != FileAttributes.System && (subD.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden)
                    {
                        i++;
                    }
                }
                if (i > 0)
                {
                    flag = true;
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message);
            }
            return flag;
        }
        //查找目录函数
        public void searchFindDir(string dir)
        {
            DirectoryInfo directory = new DirectoryInfo(dir);
            try
            {
                int k = 0;
                // Each visible subfolder name is sent to the page first, and creatDirList follows.
                // AddMediaDir moves to dir only when at least one name was sent.
                foreach (DirectoryInfo d in directory.GetDirectories())
                {
                    if ((d.Attributes & FileAttributes.System) != FileAttributes.System && (d.Attributes & FileAttributes.Hidden) != FileAttributes.Hidden)
                    {
                        webBrowser1.Document.InvokeScript("adddirlist", new string[] { d.Name });
                        k++;
                    }
                }
                if (k > 0)
                {
                    webBrowser1.Document.InvokeScript("creatDirList", new string[] { dir });
                    AddMediaDir = dir;
                }
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message);
            }
        }
        //打开目录函数
        public void add_openDir(string dirName)
        {
            // The new folder is only entered when it has visible subfolders. Otherwise AddMediaDir
            // and the page list stay as they were.
            string dir = AddMediaDir + "\\" + dirName;
            // Joining onto a drive root such as "C:\" gives "C:\\X" (and "/" gives "/\X"), so the
            // doubled separator is collapsed to one backslash.
            dir = dir.Replace(Path.DirectorySeparatorChar + "\\", "\\");
            if (childDir(dir) == true)
            {
                AddMediaDir = dir;
                webBrowser1.Document.InvokeScript("clearDirList");
                searchFindDir(AddMediaDir);
            }
        }
        //返回上级目录函数
        public void add_returnDir()
        {
            // When the parent is the drive root the browser goes back to the drive level, e.g.
            // AddMediaDisk "D:\" and AddMediaDir "D:\Movies" give "D:\" on both sides.
            if (AddMediaDir.Substring(0, AddMediaDir.LastIndexOf("\\") + 1) == AddMediaDisk.TrimEnd(Path.DirectorySeparatorChar) + "\\")
            {
                AddMediaDir = AddMediaDisk;
                webBrowser1.Refresh();
                return;
            }
            // Otherwise the folder moves up two levels and reopens the middle one so the list is
            // rebuilt. For example, "D:\Movies\Kids\Cartoons" becomes "D:\Movies" with dirName
            // "Kids", and add_openDir returns to "D:\Movies\Kids".
            AddMediaDir = AddMediaDir.Substring(0, AddMediaDir.LastIndexOf("\\"));
            string dirName = AddMediaDir.Substring(AddMediaDir.LastIndexOf("\\") + 1);
            AddMediaDir = AddMediaDir.Substring(0, AddMediaDir.LastIndexOf("\\"));
            add_openDir(dirName);
        }
        //切换皮肤
        public bool changeSkin(int sID)
        {
            Media m = new Media();
            if (m.setSkin(sID))
            {
                // Both g and this form take the new id, and homePage is rebuilt from it. Nothing
                // is navigated here; GoHome uses the new page.
                g.skinId = skinId=sID;
                g.homePage = g.UIDir + g.skin + "\\" + g.screenSize + "\\default" + g.skinId + ".html";
                homePage = g.homePage;
                PlayMediaType =1;
                return true;
            }
            return false;
        }
        //获取媒体列表
        public void getMediaList()
        {
          conn.ConnectionString = strConn;
              // The first query only counts rows of the current type; with none, the page is sent
              // to setting.html and no list is built.
              String sql = "select count(*) from mList where mType='" + PlayMediaType +"'";
            comm.CommandText = sql;
            comm.Connection = conn;
              // 打开连接
              conn.Open();
            try
            {
                mzs = Convert.ToInt32(comm.ExecuteScalar());
            }
              catch (OleDbException)
              {
              }
              finally
              {
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }
              if (mzs == 0)
              {
                  webBrowser1.Document.InvokeScript("replaceUrl", new string[] { "setting.html" });
                  return;
              }
              // Page count rounds up, e.g. 17 rows with psize 8 give ap = 3.
              ap = (int)System.Math.Ceiling((double)mzs / psize);
              conn.Open();
            try
            {
                if (mzs != 0)
                {
                    // Access-style paging: a later page takes the top psize rows whose IDs are not
                    // among the first psize*(p-1) in descending ID order. With p = 3 and psize =
                    // 8, the first 16 are skipped and row 17 alone is shown.
                    if (p == 1)
                    {
                        comm.CommandText = "select top " + psize + " ID,mName,mCover,mPath from mList  where  mType='" + this.PlayMediaType + "' order by ID DESC ";
                        }
                      else
                      {
                          comm.CommandText = "select top " + psize + " ID,mName,mCover,mPath from mList  where mType='"+ this.PlayMediaType + "' and ID not in (select top " + psize * (p - 1) + " ID from mList  where mType='" + this.PlayMediaType + "' order by ID DESC )  order by ID DESC ";
                    }
                    OleDbDataReader reader = comm.ExecuteReader();
                    int m = 0; string thisHtml = ""; StringBuilder allHtml = new StringBuilder(); string mTitle = "";
                    // The page's ID array is cleared before refilling, so its entries line up with
                    // the mBox1..mBoxN elements built below.
                    webBrowser1.Document.InvokeScript("clearMidArr");
                    string defaultMCover = g.getCover(PlayMediaType);
                    while (reader.Read())
                    {
                        webBrowser1.Document.InvokeScript("addMidArr", new string[] { reader[0].ToString() });
                        m++;
                        mTitle = reader[1].ToString();
                        mTitle = g.BitSubString(mTitle, 0, 20);
                        // A stored cover name is joined to the media path; an empty one falls back
                        // to g.getCover for the current type. Title and src are HTML-encoded
                        // before they go into the markup.
                        string mSrc = reader[2].ToString() != "" ? reader[3].ToString() + "\\" + reader[2].ToString() : defaultMCover;
                        thisHtml = "<div id=\"mBox" + m + "\" class=\"mBox\"><div class=\"imgBox\"><img class=\"mImg\" alt=\"\" onload=\"if(this.height<this.width)this.height=this.width;\" src=\"" + WebUtility.HtmlEncode(mSrc) + "\"></div><label id=\"mtit" + m + "\" class=\"mtit" + this.PlayMediaType + "\">" + WebUtility.HtmlEncode(mTitle) + "</label></div>";
                        allHtml.Append(thisHtml);
                      }
                      reader.Close();
                      // The page gets the markup together with the total, the current page and the
                      // page count.
                      webBrowser1.Document.InvokeScript("showMediaList", new string[] { allHtml.ToString(), mzs.ToString(), p.ToString(), ap.ToString()});
                }
            }
            catch (OleDbException e)
            {
                MessageBox.Show(e.ToString());
            }
            finally
            {
                if (conn.State == ConnectionState.Open)
                {
                    conn.Close();
                }
            }
        }
        //上一页
        public void mListPageUp()
        {
            // Each paging call moves p by one and rebuilds the list with the same type and page
            // size.
            this.p--;
            getMediaList();
        }

        //下一页
        public void mListPageDown()
        {
            this.p++;
            getMediaList();
        }

        //打开媒体信息窗口
        public void OpenMediaInfoForm(int mtype,int mid)
        {
            // An id equal to g.delMediaId opens no player; the list is reloaded and the marker
            // reset to 0. Types other than 1, 2 or 3 do nothing beyond setting g.PlayMediaId.
            g.PlayMediaId = mid;
            if (g.PlayMediaId != g.delMediaId)
            {
                switch (mtype)
                {
                    case 1:
                        VideoPlayer playVideoForm = new VideoPlayer();
                        playVideoForm.Show();
                        // The player is made topmost and this form hidden, so only the player is
                        // on screen.
                        playVideoForm.TopMost = true;
                        this.Hide();
                        break;
                    case 2:
                        MusicPlayer playMusicForm = new MusicPlayer();
                        playMusicForm.Show();
                        playMusicForm.TopMost = true;
                        this.Hide();
                        break;
                    case 3:
                        PhotoPlayer playPhotoForm = new PhotoPlayer();
                        playPhotoForm.Show();
                        playPhotoForm.TopMost = true;
                        this.Hide();
                        break;
                }
            }
            else
            {
                getMediaList();
                g.delMediaId = 0;
            }
            
        }
        public void getNetMC()
        {
            iniFile kushi = new iniFile(g.StartPath + "KuShi.ini");
            if (kushi.ExistINIFile())
            {
                netMC_net = kushi.IniReadValue("KuShi", "net");
                netMC_game = kushi.IniReadValue("KuShi", "game");
            }
        }
        private void KSMC_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Closing this form ends the whole application, player forms included.
            Application.Exit();
        }

        //退出程序
        public void ExitKSMC()
        {
            Application.Exit();
        }
        //重启
        public void DoRestart()
        {
            // Application.Restart closes the application and starts a new instance of it.
            Application.Restart();
        }
        //返回首页
        public void GoHome()
        {
            // homePage may have been rebuilt by changeSkin, so this goes to the current skin's
            // page.
            webBrowser1.Document.InvokeScript("replaceUrl", new string[] { homePage });
        }
        private void webBrowser1_PreviewKeyDown(object sender, PreviewKeyDownEventArgs e)
        {
            // Only plain Esc or Backspace, with no modifier, are checked.
            if ((e.KeyData == Keys.Escape)||(e.KeyData == Keys.Back))
            {
                string urlFor = webBrowser1.Url.ToString().ToLower();
                // Esc and Backspace only act on the net or game pages. Quotes are stripped from
                // the ini values before matching; an empty value matches no page.
                if ((netMC_net.Replace("\"", "") != "" && urlFor.IndexOf(netMC_net.ToLower().Replace("\"", "")) > -1) || (netMC_game.Replace("\"", "") != "" && urlFor.IndexOf(netMC_game.ToLower().Replace("\"", "")) > -1))
                {
                    // goHome.html is taken from the current skin and screen size, as in the
                    // Navigated handler.
                    webBrowser1.Navigate(g.UIDir + g.skin + "\\" + g.screenSize + "\\goHome.html");
                }
            }
        }

        private void webBrowser1_Navigated(object sender, WebBrowserNavigatedEventArgs e)
        {
            // Only the program's own pages, which are local files, may call this form from their
            // script; a net or game page from outside gets no window.external.
            webBrowser1.ObjectForScripting = e.Url.IsFile ? this : null;
            // If the browser lands on one of its own error pages, it is sent to goHome.html.
            if (webBrowser1.DocumentTitle == "无法找到该页" || webBrowser1.DocumentTitle == "无法找到资源。" || webBrowser1.DocumentTitle == "找不到服务器")
            {
                webBrowser1.Navigate(g.UIDir + g.skin + "\\" + g.screenSize + "\\goHome.html");
            }
            string urlFor = webBrowser1.Url.ToString().ToLower();
            // Net and game pages are only allowed while PlayMediaType is 4 or 5; otherwise the
            // browser is sent home.
            if (((netMC_net.Replace("\"", "") != "" && urlFor.IndexOf(netMC_net.ToLower().Replace("\"", "")) > -1) || (netMC_game.Replace("\"", "") != "" && urlFor.IndexOf(netMC_game.ToLower().Replace("\"", "")) > -1)) && (PlayMediaType != 4 && PlayMediaType != 5))
            {
                webBrowser1.Navigate(g.UIDir + g.skin + "\\" + g.screenSize + "\\goHome.html");
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the browser so it fills the form, hooks its key and navigation handlers, and
        /// wires Load and FormClosed.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(KSMC));
            this.webBrowser1 = new WebBrowser();
            this.SuspendLayout();
            // 
            // webBrowser1
            // 
            this.webBrowser1.Dock = DockStyle.Fill;
            this.webBrowser1.Location = new Point(0, 0);
            this.webBrowser1.MinimumSize = new Size(20, 20);
            this.webBrowser1.Name = "webBrowser1";
            this.webBrowser1.Size = new Size(1280, 720);
            this.webBrowser1.TabIndex = 0;
            this.webBrowser1.PreviewKeyDown += new PreviewKeyDownEventHandler(this.webBrowser1_PreviewKeyDown);
            this.webBrowser1.Navigated += new WebBrowserNavigatedEventHandler(this.webBrowser1_Navigated);
            // 
            // KSMC
            // 
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.Black;
            this.ClientSize = new Size(1280, 720);
            this.Controls.Add(this.webBrowser1);
            this.FormBorderStyle = FormBorderStyle.None;
            // Shown maximized from the start: Mono waits forever when Load maximizes a form that it shows normal.
            this.WindowState = FormWindowState.Maximized;
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.Name = "KSMC";
            this.Text = "酷视家庭媒体中心";
            this.Load += new EventHandler(this.KSMC_Load);
            this.FormClosed += new FormClosedEventHandler(this.KSMC_FormClosed);
            this.ResumeLayout(false);
        }
    }
}
