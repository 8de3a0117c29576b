/*
 * Drives the player through a Session so it fetches the house-ad lists and images into the
 * persistent data folder, then checks the ad manager's lists and sprites, the randomly shown
 * banner, the more-games button and the carousel. Cached is the common start for most tests: it
 * waits until the last image download appears in the server log and the banner list file exists.
 * Files written into the data folder before ToTitle act as an earlier cache, which is how the
 * second-start and broken-list tests seed their state.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using WELTAREL.Advertisement;
using Xunit;

/// <summary>The house-ad jobs run from the player: the lists and their cache, the banner, the more-games button and
/// the carousel.</summary>
public class HouseAdTests
{
    /// <summary>
    /// Full path of a cached list or image in the player's persistent data folder.
    /// </summary>
    static string Data(string file)
    {
        return Path.Combine(Application.persistentDataPath, file);
    }

    /// <summary>Starts the player and waits until the ad lists and every image are cached.</summary>
    static Session Cached(Session s)
    {
        s.ToTitle();
        // Both the log line for the last image and the banner list file are needed before lists or
        // sprites can be read; the extra 0.2 seconds of play then runs before the test continues.
        s.Until(() => s.ServerLog.Contains("banner3.png => file") && File.Exists(Data("banners.txt")));
        s.Player.Run(0.2);
        return s;
    }

    static string PlayNow(Session s, string path)
    {
        // Returns whatever was printed while PlayNow ran on the named object, which is where an
        // opened store URL shows.
        return Session.Printed(() => s.Do("send " + path + " PlayNow"));
    }

    [Fact]
    public void TheListsAreFetchedTheImagesDownloadedAndASecondStartFindsThemCached()
    {
        string[] files;
        byte[][] saved;
        using (Session s = Cached(new Session()))
        {
            Assert.Equal(5, SceneLoader.ad_mgr.GetADList(ADmanager.MoreGame).Count);
            // The cached list is backtick-separated: the entry count first, then each entry's
            // fields, here starting with game1.
            Assert.StartsWith("5` 1` game1.png` 0` com.example.game1` ", File.ReadAllText(Data("moregames.txt")));
            Assert.Equal(128, SceneLoader.ad_mgr.CreateSprite("game2.png").texture.width);
            // Everything the first start cached except the preferences file, read into memory so
            // it can be restored into a fresh session.
            files = Directory.GetFiles(Application.persistentDataPath).Where(f => !f.EndsWith("playerprefs.txt")).ToArray();
            saved = files.Select(File.ReadAllBytes).ToArray();
        }
        Assert.Equal(9, files.Length);
        using (Session s = new Session())
        {
            for (int i = 0; i < files.Length; i++)
            {
                // Restoring the files before ToTitle makes the second start find the lists and
                // images already on disk.
                File.WriteAllBytes(Data(Path.GetFileName(files[i])), saved[i]);
            }
            s.ToTitle();
            // The banner list is available right after ToTitle, before the server has answered, so
            // it came from the restored file.
            Assert.Equal(2, SceneLoader.ad_mgr.GetADList(ADmanager.Banner).Count);
            s.Until(() => s.ServerLog.Contains("get_ad_info"));
            s.Player.Run(0.5);
            // No image is downloaded again once the list request has gone out and been answered.
            Assert.DoesNotContain(".png => file", s.ServerLog);
        }
    }

    [Fact]
    public void TheBannerShowsOneTimeInFourAndLinksToItsStorePage()
    {
        using (Session s = Cached(new Session()))
        {
            // Seed 16 rolls 0 (shown), then 5 (the second banner); seed 2 rolls 3 (hidden).
            Random.InitState(16);
            s.Do("open ButtonBanner");
            s.Player.Run(0.2);
            GameObject banner = Player.FindObject("ButtonBanner");
            Assert.True(banner.activeSelf);
            // The 640-pixel-wide texture shows that a banner image, not a carousel icon, was
            // loaded.
            Assert.Equal(640, banner.GetComponent<ButtonBanner>().imageBanner.sprite.texture.width);
            Assert.Contains("Open URL: market://details?id=com.example.game3", PlayNow(s, "ButtonBanner"));

            Random.InitState(2);
            // Renaming the shown banner lets FindObject reach the second, newly opened one.
            banner.name = "Shown";
            s.Do("open ButtonBanner");
            s.Player.Run(0.2);
            Assert.False(Player.FindObject("ButtonBanner").activeSelf);
            Assert.DoesNotContain("Open URL", PlayNow(s, "ButtonBanner"));
        }
    }

    [Fact]
    public void TheMoreGamesButtonShowsItsNewMarkAndOpensTheCarousel()
    {
        using (Session s = Cached(new Session()))
        {
            s.Do("open ButtonMoreGame");
            s.Player.Run(0.1);
            Assert.True(Player.FindObject("ButtonMoreGame").activeSelf);
            Assert.True(Player.FindObject("ButtonMoreGame/ImageNewMark").activeSelf);
            s.Do("send ButtonMoreGame OnMoreGame");
            s.Player.Run(0.2);
            Assert.NotNull(Player.FindObject("MoreGamesVC(Clone)/scrolling_layer/scroll_content_0"));
        }
    }

    [Fact]
    public void TheCarouselShowsFiveGamesAroundTheCurrentOneMovesWhenDraggedAndCloses()
    {
        using (Session s = Cached(new Session()))
        {
            s.Do("open MoreGames");
            s.Player.Run(0.2);
            Transform layer = Player.FindObject("MoreGames/scrolling_layer").transform;
            // Takes the number after the 15-character prefix "scroll_content_" from each of the
            // five children and sorts them, so contents 0 to 4 must all be present whatever their
            // sibling order.
            Assert.Equal("01234", string.Concat(Enumerable.Range(0, 5).Select(i => layer.GetChild(i).name.Substring(15)).OrderBy(n => n)));
            // Content 0, the current game, is the last sibling, so it is drawn over the others.
            Assert.Equal("scroll_content_0", layer.GetChild(4).name);
            Assert.Equal(-760f, layer.Find("scroll_content_3").localPosition.x);
            Assert.True(Player.FindObject("MoreGames/scrolling_layer/scroll_content_1/ImageNew").activeSelf);
            Assert.Contains("id=com.example.game1", PlayNow(s, "MoreGames"));

            // Dragging -400 moves the current game from game1 to game2; two drags of +400 then
            // pass game1 and wrap around to game5.
            s.Do("drag MoreGames/scrolling_layer -400");
            Assert.Contains("id=com.example.game2", PlayNow(s, "MoreGames"));
            s.Do("drag MoreGames/scrolling_layer 400");
            s.Do("drag MoreGames/scrolling_layer 400");
            Assert.Contains("id=com.example.game5", PlayNow(s, "MoreGames"));
            s.Do("drag MoreGames/scrolling_layer 0");
            // After a drag of 0 the current game, content 4, is brought to the last sibling
            // position.
            Assert.Equal("scroll_content_4", layer.GetChild(4).name);

            s.Do("send MoreGames Close");
            s.Player.Run(0.1);
            Assert.Null(Player.FindObject("MoreGames"));
        }
    }

    [Fact]
    public void TheGamesOwnAdIsDroppedAndABrokenListKeepsTheCachedOne()
    {
        using (Session s = new Session())
        {
            // Seeds a cached list holding only app 4; the reply holds two entries, one whose store
            // ids are "own", and ends with the ok status.
            File.WriteAllText(Data("moregames.txt"), "1` 4` game4.png` 1` com.example.game4` i4");
            s.Server.Map("Moregames/get_ad_info.php", f => "2` 0` game2.png` 0` own` own` 3` game3.png` 0` a3` i3` 0` get_ad_info_ok");
            s.ToTitle();
            // The cache is rewritten with one entry for app 3, so the "own" entry is dropped and
            // its image is never downloaded.
            s.Until(() => File.ReadAllText(Data("moregames.txt")).StartsWith("1` 3` "));
            Assert.Equal(3, SceneLoader.ad_mgr.GetADList(ADmanager.MoreGame).Single().app_id);
            Assert.False(File.Exists(Data("game2.png")));
        }
        using (Session s = new Session())
        {
            File.WriteAllText(Data("moregames.txt"), "1` 4` game4.png` 1` com.example.game4` i4");
            // A reply ending with server_busy instead of the ok status leaves the cached list with
            // app 4 in place.
            s.Server.Map("Moregames/get_ad_info.php", f => "1` 3` game3.png` 0` a3` i3` 0` server_busy");
            s.ToTitle();
            s.Until(() => s.ServerLog.Contains("server_busy"));
            s.Player.Run(0.2);
            Assert.Equal(4, SceneLoader.ad_mgr.GetADList(ADmanager.MoreGame).Single().app_id);
        }
    }

    [Fact]
    public void TinyOrForeignCachedImagesGiveNoSpriteAndTooFewGamesHideTheButton()
    {
        using (Session s = Cached(new Session()))
        {
            byte[] tiny = File.ReadAllBytes(Data("game1.png"));
            // Bytes 16 to 19 of a PNG hold its big-endian width, so this sets the width's lowest
            // byte to 16 and the image reads as too small.
            tiny[19] = 16;
            File.WriteAllBytes(Data("game1.png"), tiny);
            Assert.Null(SceneLoader.ad_mgr.CreateSprite("game1.png"));
            // A rejected cached image is deleted as well as giving no sprite.
            Assert.False(File.Exists(Data("game1.png")));
            // A name leading out of the data folder also gives no sprite.
            Assert.Null(SceneLoader.ad_mgr.CreateSprite("../game2.png"));
            File.Delete(Data("game2.png"));
            File.Delete(Data("game3.png"));

            s.Do("open ButtonMoreGame");
            s.Do("open MoreGames");
            s.Player.Run(0.2);
            // With game1, game2 and game3 gone, too few images remain, so the button hides and the
            // carousel does not open.
            Assert.False(Player.FindObject("ButtonMoreGame").activeSelf);
            Assert.Null(Player.FindObject("MoreGames"));
        }
    }
}
