using System;
using System.Drawing;
using System.Windows.Forms;

namespace ElnoDor
{
    /// <summary>
    /// Shows the pictures of album g.PlayMediaId full screen, one after another, wrapping at the end.
    /// </summary>
    public partial class PhotoPlayer : Form
    {
        /// <summary>
        /// Full paths of the album's pictures. NowFileId indexes into this array.
        /// </summary>
        private string[] mlArr = new string[] { };
        private int NowFileId = 0;

        public PhotoPlayer()
        {
            InitializeComponent();
        }
        private void PhotoPlayer_Load(object sender, EventArgs e)
        {
            this.SetVisibleCore(false);
            this.FormBorderStyle = FormBorderStyle.None;
            this.WindowState = FormWindowState.Maximized;
            this.SetVisibleCore(true);
            g.mouse_event(1, -this.Width, this.Height, 0, 0);
            mlArr = new Media().GetAlbumFiles(g.PlayMediaId, new string[] { ".jpg", ".jpeg", ".bmp", ".png", ".gif" });
            if (mlArr.Length == 0)
            {
                // Going back waits until the form that opens this one has finished showing it.
                this.BeginInvoke(new MethodInvoker(closeForm));
                return;
            }
            ShowFile(0);
            timer1.Start();
        }
        //显示第 id 张图片，前后循环
        private void ShowFile(int id)
        {
            NowFileId = (id + mlArr.Length) % mlArr.Length;
            Image old = pictureBox1.Image;
            pictureBox1.Image = Image.FromFile(mlArr[NowFileId]);
            if (old != null) old.Dispose();
        }
        private void timer1_Tick(object sender, EventArgs e)
        {
            ShowFile(NowFileId + 1);
        }
        //快捷键支持
        private void PhotoPlayer_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Back:
                case Keys.Escape:
                    closeForm();
                    break;
                case Keys.Up:
                    ShowFile(NowFileId - 1);
                    break;
                case Keys.Down:
                    ShowFile(NowFileId + 1);
                    break;
            }
        }
        private void closeForm()
        {
            FormCollection Forms = Application.OpenForms;
            Forms["KSMC"].Show();
            Forms["KSMC"].TopMost = true;
            this.Dispose();
        }
        private void PhotoPlayer_FormClosed(object sender, FormClosedEventArgs e)
        {
            Application.Exit();
        }
    }
}
