// Stand-in for the house-ad server (ADmanager.cs): the more-games and banner lists and their images.
// The client posts "moregames=1" (in the clear) to Moregames/get_ad_info.php, then each image's file
// name; the images are small one-colour PNGs made here.
using System.IO;
using BigGustave;

namespace GameServerStandIn
{
    public static class AdPaths
    {
        // app_id, image file, new mark (more games only), colour.
        private static readonly object[][] MoreGames =
        {
            new object[] { 1, "game1.png", false, 0xD04040 },
            new object[] { 2, "game2.png", true, 0x40A040 },
            new object[] { 3, "game3.png", false, 0x4060D0 },
            new object[] { 4, "game4.png", false, 0xD0A030 },
            new object[] { 5, "game5.png", false, 0x9040B0 },
        };
        private static readonly object[][] Banners =
        {
            new object[] { 1, "banner1.png", false, 0xD04040 },
            new object[] { 3, "banner3.png", false, 0x4060D0 },
        };

        public static void Register(GameServer s)
        {
            s.Map("Moregames/get_ad_info.php", f => GetAdInfo());
            foreach (object[] ad in MoreGames)
            {
                s.MapFile("Moregames/" + ad[1], () => Png(128, 128, (int)ad[3]));
            }
            foreach (object[] ad in Banners)
            {
                s.MapFile("Moregames/" + ad[1], () => Png(640, 100, (int)ad[3]));
            }
        }

        // N` {app_id` file` is_new` android_url` ios_url}×N` M` {app_id` file` android_url` ios_url}×M` get_ad_info_ok
        public static string GetAdInfo()
        {
            Reply r = new Reply().Add(MoreGames.Length);
            foreach (object[] ad in MoreGames)
            {
                r.Add(ad[0], ad[1], ad[2], Store(ad), AppStore(ad));
            }
            r.Add(Banners.Length);
            foreach (object[] ad in Banners)
            {
                r.Add(ad[0], ad[1], Store(ad), AppStore(ad));
            }
            return r.Add("get_ad_info_ok").ToString();
        }

        private static string Store(object[] ad)
        {
            return "com.example.game" + ad[0];
        }

        private static string AppStore(object[] ad)
        {
            return "https://apps.example.com/game" + ad[0];
        }

        private static byte[] Png(int width, int height, int rgb)
        {
            PngBuilder png = PngBuilder.Create(width, height, false);
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    png.SetPixel((byte)(rgb >> 16), (byte)(rgb >> 8), (byte)rgb, x, y);
                }
            }
            using (MemoryStream stream = new MemoryStream())
            {
                png.Save(stream);
                return stream.ToArray();
            }
        }
    }
}
