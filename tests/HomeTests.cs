extern alias ksmc;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Xunit;
using WebBrowser = ksmc::System.Windows.Forms.WebBrowser;

namespace ElnoDor.Tests
{
    public class HomeTests : MediaCenterTest
    {
        [Fact]
        public void Start_ShowsHomePageOfSavedSkin_ReadsIniAndCutsTitles()
        {
            KSMC home = Home();
            Assert.Matches(@"navigate: file:.*/UI/default/1280x720/default1\.html", Take());
            Assert.Equal("http://localhost/net/", home.netMC_net);

            iniFile ini = new iniFile(g.StartPath + "KuShi.ini");
            Assert.True(ini.ExistINIFile());
            Assert.Equal("酷视资源", ini.IniReadValue("KuShi", "mediaDir"));
            Assert.Equal("", ini.IniReadValue("KuShi", "missing"));
            Assert.Equal("ab酷", g.BitSubString("ab酷视cd", 0, 5));
            Assert.Equal("酷视c", g.BitSubString("酷视cd", 0, 5));
        }

        [Fact]
        public void MediaList_PagesEightNewestFirst_AndSendsAnEmptyTypeToSettings()
        {
            for (int i = 1; i <= 9; i++) Album("m" + i, "a.wav");
            KSMC home = Home();
            Assert.True(home.AddMedia(dir, 2));
            int newest = int.Parse(Sql("select max(ID) from mList"));
            home.PlayMediaType = 2;
            Take();

            home.getMediaList();
            string page = Take();
            Assert.Equal(Enumerable.Range(newest - 7, 8).Reverse(), Regex.Matches(page, @"addMidArr\(""(\d+)""\)").Cast<Match>().Select(m => int.Parse(m.Groups[1].Value)));
            Assert.Contains(@"class=""mtit2"">m", page);
            Assert.Contains(@", ""9"", ""1"", ""2"")", page);

            home.mListPageDown();
            page = Take();
            Assert.Equal(new[] { newest - 8 }, Regex.Matches(page, @"addMidArr\(""(\d+)""\)").Cast<Match>().Select(m => int.Parse(m.Groups[1].Value)));
            Assert.Contains(@", ""9"", ""2"", ""2"")", page);

            home.PlayMediaType = 1;
            home.getMediaList();
            Assert.Equal(@"script: replaceUrl(""setting.html"")", Take().Trim());
        }

        [Fact]
        public void AddMedia_ListsEachFolderByNameTypeAndCover_AndReplacesOnSecondAdd()
        {
            Album(Path.Combine("Films", "Alien"), "a.avi", "poster.png");
            Album("Songs", "b.wav", "c.png");
            Album("Photos", "x.png");
            Album("Notes", "readme.txt");
            KSMC home = Home();

            Assert.True(home.AddMedia(dir, 2));
            Assert.Equal("Songs|2|c.png", Sql("select mName, mType, mCover from mList"));
            Assert.True(home.AddMedia(dir + "/", 0));
            Assert.True(home.AddMedia(dir + "/", 0));
            Assert.Equal("Alien|1|poster.png;Photos|3|x.png;Songs|2|c.png", Sql("select mName, mType, mCover from mList order by mName"));
            Assert.Equal(Path.Combine(dir, "Songs"), Sql("select mPath from mList where mName='Songs'"));
        }

        [Fact]
        public void AutoAddMedia_AddsTheMediaFolderOfEveryDisk()
        {
            string mediaDir = Path.Combine(dir, "媒体").TrimStart('/');
            Album(Path.Combine("媒体", "Live"), "a.wav");
            string ini = g.StartPath + "KuShi.ini", saved = File.ReadAllText(ini);
            File.WriteAllText(ini, saved.Replace("mediaDir=酷视资源", "mediaDir=" + mediaDir));
            try
            {
                KSMC home = Home();
                Assert.True(home.AutoAddMedia());
                Assert.Equal(mediaDir, home.getMediaDir());
            }
            finally
            {
                File.WriteAllText(ini, saved);
            }
            Assert.Equal("Live|2", Sql("select mName, mType from mList"));
        }

        [Fact]
        public void FolderBrowser_OpensTwoLevelsBelowTheDisk_AndGoesBackUpToIt()
        {
            Album(Path.Combine("Top", "Sub"));
            string[] parts = dir.Trim('/').Split('/');
            KSMC home = Home();
            home.AddMediaDisk = home.AddMediaDir = "/";
            home.add_getDiskList();
            Assert.Matches(@"addDiskList\(""/"", ""\d+""\)", Take());

            home.add_getDirList();
            Assert.Contains(@"adddirlist(""" + parts[0] + @""")", Take());
            home.add_openDir(parts[0]);
            home.add_openDir(parts[1]);
            Assert.Equal("\\" + parts[0] + "\\" + parts[1], home.AddMediaDir);
            Assert.Contains(@"adddirlist(""Top"")", Take());

            home.add_returnDir();
            Assert.Equal("\\" + parts[0], home.AddMediaDir);
            home.add_returnDir();
            Assert.Equal("/", home.AddMediaDir);
            Assert.Contains("refresh:", Take());
        }

        [Fact]
        public void ClearMedia_RemovesOneTypeWithItsOwnBackgroundSetting()
        {
            Album("Songs", "a.wav");
            Album("Pics", "a.png");
            KSMC home = Home();
            home.AddMedia(dir, 0);
            string pics = Sql("select ID from mList where mType='3'");
            Sql("update sys set bgMusic=(select ID from mList where mType='2'), bgImg=@0", pics);

            Assert.True(home.ClearMedia(2));
            Assert.Equal("Pics", Sql("select mName from mList"));
            Assert.Equal("|" + pics, Sql("select bgMusic, bgImg from sys"));

            home.AddMedia(dir, 2);
            string songs = Sql("select ID from mList where mType='2'");
            Sql("update sys set bgMusic=@0", songs);
            Assert.True(home.ClearMedia(3));
            Assert.Equal("Songs", Sql("select mName from mList"));
            Assert.Equal(songs + "|", Sql("select bgMusic, bgImg from sys"));

            Assert.True(home.ClearMedia(0));
            Assert.Equal("0||", Sql("select count(*), bgMusic, bgImg from mList, sys"));
        }

        [Fact]
        public void ChangeSkin_StoresTheSkin_AndHomeGoesToItsPage()
        {
            KSMC home = Home();
            try
            {
                Assert.True(home.changeSkin(2));
                Assert.Equal("2", Sql("select skin from sys"));
                Take();
                home.GoHome();
                Assert.Matches(@"^script: replaceUrl\("".*default2\.html""\)", Take());
            }
            finally
            {
                home.changeSkin(1);
            }
        }

        [Fact]
        public void OpenMediaInfoForm_ShowsThePlayer_AndRedrawsTheListForAnAlbumJustDeleted()
        {
            Album("Songs", "a.wav");
            KSMC home = Home();
            home.AddMedia(dir, 2);
            int id = int.Parse(Sql("select ID from mList"));
            home.PlayMediaType = 2;

            home.OpenMediaInfoForm(2, id);
            MusicPlayer player = Application.OpenForms.OfType<MusicPlayer>().Single();
            Assert.True(player.Visible);
            Assert.False(home.Visible);
            Assert.Contains("music.html", Take());

            Assert.True(player.DelNowMedia());
            player.closeForm();
            Assert.True(home.Visible);
            home.OpenMediaInfoForm(2, id);
            Assert.Empty(Application.OpenForms.OfType<MusicPlayer>());
            Assert.Contains(@"replaceUrl(""setting.html"")", Take());
            Assert.Equal(0, g.delMediaId);
        }

        [Fact]
        public void NetAndGamePages_StayOnlyForTheirTypes_GetNoWindowExternal_AndEscapeOrAMissingPageGoesHome()
        {
            KSMC home = Home();
            WebBrowser browser = home.Controls.OfType<WebBrowser>().Single();
            Take();

            home.PlayMediaType = 1;
            browser.Navigate("http://localhost/net/");
            Assert.Contains("goHome.html", Take());

            home.PlayMediaType = 4;
            browser.Navigate("http://localhost/net/");
            Assert.DoesNotContain("goHome.html", Take());
            Assert.Null(browser.ObjectForScripting);
            Escape(browser);
            Assert.Contains("goHome.html", Take());
            Assert.Same(home, browser.ObjectForScripting);

            browser.Navigate(g.UIDir + g.skin + "\\" + g.screenSize + "\\missing.html");
            Assert.Contains("goHome.html", Take());

            home.netMC_net = home.netMC_game = "";
            home.PlayMediaType = 1;
            browser.Navigate(g.UIDir + g.skin + "\\" + g.screenSize + "\\setting.html");
            Escape(browser);
            Assert.DoesNotContain("goHome.html", Take());
        }

        private static void Escape(WebBrowser browser)
        {
            typeof(Control).GetMethod("OnPreviewKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(browser, new object[] { new PreviewKeyDownEventArgs(Keys.Escape) });
        }
    }
}
