using System;
using System.Windows.Forms;
using AxWMPLib;
using WMPLib;

namespace ElnoDor
{
    /// <summary>
    /// Plays the videos of album g.PlayMediaId full screen, one after another, and goes back to
    /// KSMC after the last one.
    /// </summary>
    public partial class VideoPlayer : Form
    {
        /// <summary>
        /// Full paths of the album's videos. NowFileId indexes into this array.
        /// </summary>
        private string[] mlArr = new string[] { };
        private int NowFileId = 0;

        public VideoPlayer()
        {
            InitializeComponent();
        }
        private void VideoPlayer_Load(object sender, EventArgs e)
        {
            this.SetVisibleCore(false);
            this.FormBorderStyle = FormBorderStyle.None;
            this.WindowState = FormWindowState.Maximized;
            this.SetVisibleCore(true);
            g.mouse_event(1, -this.Width, this.Height, 0, 0);
            mlArr = new Media().GetAlbumFiles(g.PlayMediaId, new string[] { ".avi", ".ts", ".tp", ".mkv", ".rmvb", ".rm", ".mov", ".mpg", ".mpeg", ".wmv", ".asf", ".flv", ".vob", ".mp4" });
            if (mlArr.Length == 0)
            {
                // Going back waits until the form that opens this one has finished showing it.
                this.BeginInvoke(new MethodInvoker(closeForm));
                return;
            }
            PlayFile(0);
        }
        private void PlayFile(int id)
        {
            NowFileId = id;
            axWindowsMediaPlayer1.URL = mlArr[NowFileId];
            axWindowsMediaPlayer1.Ctlcontrols.play();
        }
        //下一个视频，最后一个之后返回
        private void PlayNext()
        {
            if (NowFileId < mlArr.Length - 1)
            {
                PlayFile(NowFileId + 1);
            }
            else
            {
                closeForm();
            }
        }
        //快捷键支持
        private void axWindowsMediaPlayer1_KeyUpEvent(object sender, _WMPOCXEvents_KeyUpEvent e)
        {
            switch ((Keys)e.nKeyCode)
            {
                case Keys.Back:
                case Keys.Escape:
                    axWindowsMediaPlayer1.Ctlcontrols.stop();
                    closeForm();
                    break;
                case Keys.Enter:
                case Keys.Space:
                    if (axWindowsMediaPlayer1.playState == WMPPlayState.wmppsPlaying)
                    {
                        axWindowsMediaPlayer1.Ctlcontrols.pause();
                    }
                    else
                    {
                        axWindowsMediaPlayer1.Ctlcontrols.play();
                    }
                    break;
                case Keys.Up:
                    PlayFile(NowFileId > 0 ? NowFileId - 1 : 0);
                    break;
                case Keys.Down:
                    PlayNext();
                    break;
            }
        }
        private void axWindowsMediaPlayer1_PlayStateChange(object sender, _WMPOCXEvents_PlayStateChangeEvent e)
        {
            if (e.newState == (int)WMPPlayState.wmppsMediaEnded)
            {
                PlayNext();
            }
        }
        private void closeForm()
        {
            FormCollection Forms = Application.OpenForms;
            Forms["KSMC"].Show();
            Forms["KSMC"].TopMost = true;
            this.Dispose();
        }
        private void VideoPlayer_FormClosed(object sender, FormClosedEventArgs e)
        {
            Application.Exit();
        }
    }
}
