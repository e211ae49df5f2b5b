/*
 * Drives the music, video and photo forms the way a user would and checks what they write to the
 * captured output, what they leave in the database and which file they hold. Open adds an album
 * through a home form and opens the newest library row, so each test builds on the library the
 * base class emptied. Press calls a control's protected key handler by reflection in place of a
 * real key press.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Xunit;

namespace ElnoDor.Tests
{
    public class PlayerTests : MediaCenterTest
    {
        /// <summary>Adds the album at dir/path and opens it from the home form, as a click on it does.</summary>
        private Form Open(int type, string path)
        {
            KSMC home = Home();
            home.AddMedia(Path.Combine(dir, path), type);
            // max(ID) is taken to be the row AddMedia just inserted, so the form opens the album
            // added one line above.
            home.OpenMediaInfoForm(type, int.Parse(Sql("select max(ID) from mList")));
            // The form that OpenMediaInfoForm opened is expected to be the last one in the
            // open-forms list.
            return Application.OpenForms.Cast<Form>().Last();
        }

        private static void Press(Control control, string handler, Keys key)
        {
            // MethodInfo.Invoke dispatches virtually, so an override of OnKeyUp or OnKeyDown in
            // the form or player still runs.
            typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { new KeyEventArgs(key) });
        }

        [Fact]
        public void Music_PlaysTheTracks_MovesAndWraps_AndGoesOnAtTheEnd_OrShowsNoneLeft()
        {
            Album("Songs", "a.wav", "b.wav");
            MusicPlayer player = (MusicPlayer)Open(2, "Songs");
            player.GetMusicInfo();
            string sent = Take();
            Assert.Matches(@"showMediaInfo\(""Songs"", "".*cover2\.png"", ""2"", ""(a\*b|b\*a)""\)", sent);
            Assert.Contains("player: wmppsPlaying " + player.mlArr[0], sent);

            // On the first of two tracks, Prev stays at 0, while Next goes 0 to 1 and then wraps
            // from 1 back to 0.
            player.MpDoPrev();
            Assert.Equal(0, player.NowFileId);
            player.MpDoNext();
            Assert.Equal(1, player.NowFileId);
            player.MpDoNext();
            Assert.Equal(0, player.NowFileId);
            // Down on the embedded player acts like Next: 0 becomes 1.
            Press(player.Controls.OfType<AxWMPLib.AxWindowsMediaPlayer>().Single(), "OnKeyUp", Keys.Down);
            Assert.Equal(1, player.NowFileId);

            string first = Regex.Escape(player.mlArr[0]), second = Regex.Escape(player.mlArr[1]);
            // The 0.3 s tracks end quickly, so Await pumps messages until both tracks have ended
            // and started in turn and play has wrapped back to the first.
            string pattern = "wmppsMediaEnded " + first + ".*wmppsPlaying " + second + ".*wmppsMediaEnded " + second + ".*wmppsPlaying " + first;
            Assert.Matches(new Regex(pattern, RegexOptions.Singleline), Await(pattern));

            string empty = Album("Empty", "a.wav", "c.png");
            player = (MusicPlayer)Open(2, "Empty");
            // Deleting the only track after opening leaves zero tracks, so the count is "0" and
            // the list is empty, while c.png still serves as the cover.
            File.Delete(Path.Combine(empty, "a.wav"));
            Take();
            player.GetMusicInfo();
            Assert.Matches(@"^script: showMediaInfo\(""Empty"", "".*c\.png"", ""0"", """"\)$", Take().Trim());
        }

        [Fact]
        public void BackgroundPictures_AreTheChosenAlbum_OrElseTheNewestPhotoAlbum()
        {
            Album("Old", "o.png");
            Album("New", "n.png");
            Album("Songs", "a.wav");
            KSMC home = Home();
            home.AddMedia(Path.Combine(dir, "Old"), 3);
            home.AddMedia(Path.Combine(dir, "New"), 3);
            MusicPlayer player = (MusicPlayer)Open(2, "Songs");
            Take();

            player.GetBgImg();
            // With no bgImg chosen, the newest photo album, New, supplies its picture as mPath
            // plus "\n.png".
            Assert.Equal(@"script: setBgImg(""" + Sql("select mPath from mList where mName='New'") + @"\n.png"")", Take().Trim());
            // A chosen album's ID in sys.bgImg takes precedence over the newest album.
            Sql("update sys set bgImg=(select ID from mList where mName='Old')");
            player.GetBgImg();
            Assert.Equal(@"script: setBgImg(""" + Sql("select mPath from mList where mName='Old'") + @"\o.png"")", Take().Trim());
        }

        [Fact]
        public void BackgroundMusic_IsStored_AndADeletedOrMissingAlbumIsRemoved()
        {
            Album("Songs", "a.wav");
            string gone = Album("Gone", "a.wav");
            MusicPlayer player = (MusicPlayer)Open(2, "Songs");
            string id = g.PlayMediaId.ToString();
            Assert.True(player.setBgMusic());
            Assert.Equal(id, Sql("select bgMusic from sys"));
            Assert.True(player.DelNowMedia());
            // "|0" means bgMusic was cleared and no mList row is left for the deleted album.
            Assert.Equal("|0", Sql("select bgMusic, (select count(*) from mList where ID=@0) from sys", id));
            player.closeForm();

            player = (MusicPlayer)Open(2, "Gone");
            // Removing the folder after opening makes GetMusicInfo close the player, show the home
            // form again and delete the album's row.
            Directory.Delete(gone, true);
            player.GetMusicInfo();
            Assert.True(player.IsDisposed);
            Assert.True(Application.OpenForms["KSMC"].Visible);
            Assert.Equal("", Sql("select ID from mList where mName='Gone'"));
        }

        [Fact]
        public void Video_StartsOnTheFirstFile_AndDownPlaysTheNext()
        {
            Album("Film", "a.avi", "b.avi");
            Form video = Open(1, "Film");
            Assert.IsType<VideoPlayer>(video);
            Assert.Contains("player: wmppsPlaying " + Path.Combine(dir, "Film", "a.avi"), Take());
            Press(video.Controls[0], "OnKeyUp", Keys.Down);
            Assert.Contains("player: wmppsPlaying " + Path.Combine(dir, "Film", "b.avi"), Take());
        }

        [Fact]
        public void Photo_StartsOnTheFirstPicture_AndDownShowsTheNext()
        {
            Album("Pics", "a.png", "b.png");
            Form photo = Open(3, "Pics");
            PictureBox picture = photo.Controls.OfType<PictureBox>().Single();
            // Album draws each picture at index + 2 pixels wide, so width 2 is a.png and width 3
            // is b.png.
            Assert.Equal(2, picture.Image.Width);
            Press(photo, "OnKeyDown", Keys.Down);
            Assert.Equal(3, picture.Image.Width);
        }
    }
}
