/*
 * Keeps one persistent ad manager that serves two ad lists, more-games (type 0) and banners (type
 * 1). Each list comes from the last server response, or else from a cache file. On Start it
 * registers itself as SceneLoader.ad_mgr, reads the cached lists from persistentDataPath, waits
 * one second and posts a request for the ad info. The response refills the server lists, and
 * downloadFile then requests missing images one at a time. The image callback saves each image and
 * calls downloadFile again until nothing is missing, after which saveUpdate rewrites that type's
 * cache file; banners start only after more-games is done. CreateSprite looks for an image in
 * Resources first and in the cache directory second.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using UnityEngine;

namespace WELTAREL.Advertisement
{
    public class ADmanager : MonoBehaviour
    {
        /// <summary>
        /// This is one ad entry. is_new is only parsed and written for the more-games type.
        /// </summary>
        public class ADdata
        {
            public int app_id;
            public bool is_new = false;
            public string file_name;
            public string ios_url;
            public string android_url;
        }

        /// <summary>
        /// Tells Request which callback handles the response.
        /// </summary>
        enum REQUEST : int
        {
            GET_MOREGAMES_INFO,
            DOWNLOAD_MOREGAME,
            DOWNLOAD_BANNER,
        }

        /// <summary>
        /// These values index the two-element list arrays and are the only types GetADList accepts.
        /// </summary>
        public const int MoreGame = 0;
        public const int Banner = 1;

        const int GameID = 0; // 游戏编号 (1 ~ )
        const int MaxGameNum = 100; // 最大广告数量
        const bool IsDebug = false;
        // The ad server's address: the "settings" resource (section "server", "ad_ip").
        public static string ServerIP = Global.LoadServerSetting("ad_ip");

        /// <summary>
        /// Counts image requests made for the type now downloading. Once it reaches the server
        /// list's count, downloadFile saves and stops.
        /// </summary>
        int download_trial;
        string[] version_file_path;

        static int count = 0;
        int index;

        List<ADdata>[] server_game_list;
        List<ADdata>[] local_game_list;

        void Awake()
        {
            index = count;

            count = count + 1;

            // The first instance woken is kept across scene loads, and every later one destroys
            // itself.
            if (index == 0)
            {
                DontDestroyOnLoad(gameObject);
            }
            else
            {
                Destroy(gameObject);
            }
        }


        // Use this for initialization
        IEnumerator Start()
        {
            // ad_mgr is set and the lists are built in the same step before the first yield, so
            // any script that sees ad_mgr non-null can call GetADList.
            SceneLoader.ad_mgr = this;
            server_game_list = new List<ADdata>[2];
            local_game_list = new List<ADdata>[2];
            for (int i = 0; i < 2; i++)
            {
                server_game_list[i] = new List<ADdata>();
                local_game_list[i] = new List<ADdata>();
            }
            version_file_path = new string[2];
            version_file_path[0] = Application.persistentDataPath + "/moregames.txt";
            version_file_path[1] = Application.persistentDataPath + "/banners.txt";
            // The cached lists serve GetADList until a server response with entries arrives.
            readLocalVersion();

            yield return new WaitForSeconds(1f);
            int platform = 1; // 1: android    2: ios
            string body = platform.ToString();
            // The posted body becomes moregames=1.
            RequestToServer("get_ad_info.php", body, REQUEST.GET_MOREGAMES_INFO);
        }

        public List<ADdata> GetADList(int type)
        {
            if (type < 0 || type > 1)
                return null;

            // An empty server list falls back to the cache. The list object itself is returned, so
            // ButtonBanner, ButtonMoreGame and MoreGames copy it before use.
            if (server_game_list[type].Count == 0)
                return local_game_list[type];
            else
                return server_game_list[type];
        }

        public Sprite CreateSprite(string file_name)
        {
            Sprite sprite_img = null;
            try
            {
                // The resource name is the file name up to its first dot, so a.b.png looks up
                // Moregames/a. A name with no dot makes Substring throw, and the catch turns that
                // into a null result.
                int index = file_name.IndexOf(".");
                string del_ext = file_name.Substring(0, index);
                sprite_img = Resources.Load<Sprite>("Moregames/" + del_ext);
                if (sprite_img != null)
                    return sprite_img;

                string file_path = GetCachePath(file_name);
                if (file_path == null || !File.Exists(file_path))
                    return null;

                byte[] image = File.ReadAllBytes(file_path);
                Texture2D tex = new Texture2D(2, 2, TextureFormat.BGRA32, false);
                // A file that fails to decode, or is smaller than 32 pixels on a side, is deleted
                // from the cache and null is returned.
                if (tex.LoadImage(image) && tex.width >= 32 && tex.height >= 32)
                {
                    sprite_img = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                }
                else
                {
                    File.Delete(file_path);
                }

            }
            catch (Exception e)
            {
                Debug.Log("error - " + e.ToString());
            }
            return sprite_img;
        }

        void readLocalVersion()
        {
            for (int t = 0; t < 2; t++)
            {
                if (File.Exists(version_file_path[t]))
                {
                    try
                    {
                        local_game_list[t].Clear();
                        string file_content = File.ReadAllText(version_file_path[t]);
                        // Tokens are separated by a backtick and a space. The file holds a count,
                        // then for each entry app_id, file_name, is_new as 0 or 1 (more-games
                        // only), android_url and ios_url. Two more-games entries take 1 + 2×5 = 11
                        // tokens.
                        string[] token_str = Regex.Split(file_content, "` ");
                        int index = 0;
                        int size = int.Parse(token_str[index++]);
                        for (int i = 0; i < size; i++)
                        {
                            ADdata tmp = new ADdata();
                            tmp.app_id = int.Parse(token_str[index++]);
                            tmp.file_name = token_str[index++];
                            if (t == MoreGame)
                            {
                                tmp.is_new = (int.Parse(token_str[index++]) > 0) ? true : false;
                            }
                            tmp.android_url = token_str[index++];
                            tmp.ios_url = token_str[index++];
                            local_game_list[t].Add(tmp);
                        }
                    }
                    catch (Exception e)                    
                    {
                        Debug.Log("error - " + e.ToString());
                    }
                }
            }
        }
        bool downloadFile(int type)
        {
            // Each call requests at most one missing image and then returns false. The image
            // callback calls back in, so images download one after another. A true result means
            // this type is done and its cache file was rewritten.
            if (download_trial >= server_game_list[type].Count)
            {
                // 종료 : 램과 동기화
                saveUpdate(type);
                return true;
            }

            bool find_out = true;
            for (int i = 0; i < server_game_list[type].Count; i++)
            {
                bool found = false;
                for (int j = 0; j < local_game_list[type].Count; j++)
                {
                    // An entry counts as present when the cache list has the same app_id and
                    // file_name, or when the image ships in Resources. The cached image file
                    // itself is not checked here.
                    if (server_game_list[type][i].app_id == local_game_list[type][j].app_id && server_game_list[type][i].file_name.Equals(local_game_list[type][j].file_name))
                    {
                        found = true;
                        break;
                    }
                }
                if (found == false)
                {
                    // search in resources.
                    int index = server_game_list[type][i].file_name.IndexOf(".");
                    string del_ext = server_game_list[type][i].file_name.Substring(0, index);
                    Sprite sprite_img = Resources.Load<Sprite>("Moregames/" + del_ext);
                    if (sprite_img != null)
                        found = true;
                }

                if (found == false)
                {
                    find_out = false;
                    download_trial++;
                    REQUEST request_type;
                    if (type == MoreGame)
                        request_type = REQUEST.DOWNLOAD_MOREGAME;
                    else
                        request_type = REQUEST.DOWNLOAD_BANNER;

                    // The tag carries the server list index, so the image callback knows which
                    // entry arrived.
                    RequestToServer(server_game_list[type][i].file_name, string.Empty, request_type, i);
                    break;
                }
            }

            if (find_out)
            {
                // 종료 : 램과 동기화
                saveUpdate(type);
                return true;
            }
            return false;
        }

        void saveDownloadFile(Texture2D tex, string file_name)
        {
            // The image is stored as PNG bytes whatever the file name's extension, and the texture
            // is destroyed once encoded.
            byte[] image = tex.EncodeToPNG();
            GameObject.Destroy(tex);
            string file_path = GetCachePath(file_name);
            if (file_path == null)
                return;
            File.WriteAllBytes(file_path, image);
        }

        string GetCachePath(string file_name)
        {
            // Resolves file_name under persistentDataPath and returns null when the result lies
            // outside it, as with ../ segments or an absolute name. Callers then skip the read or
            // write.
            string base_dir = Path.GetFullPath(Application.persistentDataPath);
            string full_path = Path.GetFullPath(Path.Combine(base_dir, file_name));
            string prefix = base_dir.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            if (!full_path.StartsWith(prefix, StringComparison.Ordinal))
                return null;
            return full_path;
        }

        void saveUpdate(int type)
        {
            // An empty server list leaves the cache file untouched.
            if (server_game_list[type].Count <= 0)
                return;

            StringBuilder description = new StringBuilder();
            // The loop walks backwards so RemoveAt does not skip the next entry. Entries whose
            // image is in neither Resources nor the cache are dropped, which also removes them
            // from what GetADList returns.
            for (int i = server_game_list[type].Count - 1; i >= 0; i--)
            {
                bool found = false;
                int index = server_game_list[type][i].file_name.IndexOf(".");
                string del_ext = server_game_list[type][i].file_name.Substring(0, index);
                Sprite sprite_img = Resources.Load<Sprite>("Moregames/" + del_ext);
                if (sprite_img != null)
                    found = true;

                if (found == false)
                {
                    string file_path = GetCachePath(server_game_list[type][i].file_name);
                    found = file_path != null && File.Exists(file_path);
                }

                if (found == false)
                {
                    server_game_list[type].RemoveAt(i);
                }
            }

            description.Append(server_game_list[type].Count.ToString());
            for (int i = 0; i < server_game_list[type].Count; i++)
            {
                description.Append("` ");
                description.Append(server_game_list[type][i].app_id.ToString());
                description.Append("` ");
                description.Append(server_game_list[type][i].file_name);
                if (type == MoreGame)
                {
                    if (server_game_list[type][i].is_new)
                        description.Append("` 1");
                    else
                        description.Append("` 0");
                }
                description.Append("` ");
                description.Append(server_game_list[type][i].android_url);
                description.Append("` ");
                description.Append(server_game_list[type][i].ios_url);
            }
            // The written text uses the format that readLocalVersion parses.
            File.WriteAllText(version_file_path[type], description.ToString());
        }


        void ResponseFromServer(string content, REQUEST request_idx)
        {
            switch (request_idx)
            {
                case REQUEST.GET_MOREGAMES_INFO:
                    {
                        int index = 0;
                        string[] token_str = Regex.Split(content, "` ");
                        // The lists are cleared only when the reply ends with the get_ad_info_ok
                        // marker, so any other reply leaves the previous lists in place.
                        if (token_str[token_str.Length - 1].Equals("get_ad_info_ok"))
                        {
                            server_game_list[MoreGame].Clear();
                            server_game_list[Banner].Clear();
                            // More-games entries take five tokens each and banner entries take
                            // four, with no is_new. Entries whose app_id equals GameID are
                            // dropped. For example, "1` 5` a.png` 1` u1` u2` 0` get_ad_info_ok"
                            // gives one more-games entry and no banners.
                            int size = int.Parse(token_str[index++]);
                            for (int i = 0; i < size; i++)
                            {
                                ADdata tmp = new ADdata();
                                tmp.app_id = int.Parse(token_str[index++]);
                                tmp.file_name = token_str[index++];
                                tmp.is_new = (int.Parse(token_str[index++]) > 0) ? true : false;
                                tmp.android_url = token_str[index++];
                                tmp.ios_url = token_str[index++];
                                if(tmp.app_id != GameID)
                                    server_game_list[MoreGame].Add(tmp);
                            }
                            size = int.Parse(token_str[index++]);
                            for (int i = 0; i < size; i++)
                            {
                                ADdata tmp = new ADdata();
                                tmp.app_id = int.Parse(token_str[index++]);
                                tmp.file_name = token_str[index++];                                
                                tmp.android_url = token_str[index++];
                                tmp.ios_url = token_str[index++];                                
                                if (tmp.app_id != GameID)
                                    server_game_list[Banner].Add(tmp);
                            }


                            // Banners start here only if more-games is already done; otherwise the
                            // image callback starts them later.
                            download_trial = 0;
                            if (downloadFile(MoreGame))
                            {
                                download_trial = 0;
                                downloadFile(Banner);
                            }                            
                        }
                    }
                    break;
            }
        }

        void ResponseFromServerImage(Texture2D tex, REQUEST request_idx, int tag)
        {
            if (request_idx == REQUEST.DOWNLOAD_MOREGAME || request_idx == REQUEST.DOWNLOAD_BANNER)
            {
                try
                {
                    if (tex != null)
                    {
                        int type = MoreGame;
                        if (request_idx == REQUEST.DOWNLOAD_MOREGAME)
                            type = MoreGame;
                        else
                            type = Banner;
                        // tag is the server list index sent with the request.
                        saveDownloadFile(tex, server_game_list[type][tag].file_name);
                        bool found = false;
                        for (int i = 0; i < local_game_list[type].Count; i++)
                        {
                            // A cache entry with the same app_id takes the new file_name.
                            // Otherwise a new entry with only app_id and file_name is added, which
                            // keeps downloadFile from requesting this image again.
                            if (local_game_list[type][i].app_id == server_game_list[type][tag].app_id)
                            {
                                local_game_list[type][i].file_name = server_game_list[type][tag].file_name;
                                found = true;
                                break;
                            }
                        }
                        if (found == false)
                        {
                            ADdata tmp = new ADdata();
                            tmp.app_id = server_game_list[type][tag].app_id;
                            tmp.file_name = server_game_list[type][tag].file_name;
                            local_game_list[type].Add(tmp);
                        }

                        // When more-games finishes, the banner pass starts with a fresh counter.
                        // Finishing banners ends the chain.
                        if (downloadFile(type) && type == MoreGame)
                        {
                            download_trial = 0;
                            downloadFile(Banner);
                        }
                    }

                }
                catch (Exception e)
                {
                    Debug.Log("error - " + e.ToString());
                }
            }
        }

        void RequestToServer(string php_file, string body, REQUEST request_idx)
        {
            RequestToServer(php_file, body, request_idx, 0);
        }

        void RequestToServer(string php_file, string body, REQUEST request_idx, int tag)
        {
            StartCoroutine(Request(php_file, body, request_idx, tag));
        }

        IEnumerator Request(string php_file, string body, REQUEST request_idx, int tag)
        {
            // php_file is appended directly to ServerIP. For downloads, php_file is the image's
            // file name.
            string url = ServerIP + php_file;

            Dictionary<string, string> headers = new Dictionary<string, string>();
            headers.Add("Content-Type", "application/x-www-form-urlencoded; charset=utf-8");
            headers.Add("User-Agent", "Moregames");

            // Every request, image downloads included, is a form POST with the single field
            // moregames. Downloads send that field empty.
            string data = "moregames=" + body;
            WWW www = new WWW(url, Encoding.UTF8.GetBytes(data), headers);
            yield return www;

            // On an error no callback runs, so a download pass in progress stops there and does
            // not rewrite that type's cache file.
            if (www.error != null)
            {
                // error
            }
            else if (request_idx == REQUEST.GET_MOREGAMES_INFO)
            {
                ResponseFromServer(www.text, request_idx);
            }
            else if (request_idx == REQUEST.DOWNLOAD_MOREGAME || request_idx == REQUEST.DOWNLOAD_BANNER)
            {
                ResponseFromServerImage(www.texture, request_idx, tag);
            }
            www.Dispose();
        }
    }
}
