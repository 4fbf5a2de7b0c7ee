/*
 * Plays alarm sounds from the music folder that Settings gives, either a single file or, through
 * RandomPlayAll, every track found there in random order with none repeated. The random mode
 * starts one track. On each MediaEnded it closes the player and opens another random name. Each
 * name is removed once picked, until the list is empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media;

namespace ALARM_CLOCK_WPF
{
    public class Music : System.Windows.Media.MediaPlayer
    {
        List<string> RandomMusicList = new List<string>();

        public Music()
        {
            // MediaPlayer volume runs from 0 to 1, so this is full volume.
            Volume = 1;
        }

        /// <summary>
        /// 打开一个文件
        /// </summary>
        /// <param name="musicPath">文件</param>
        public bool Open(string musicPath)
        {
            // A missing file gives false instead of being opened, so callers can fall back to
            // other music.
            if (File.Exists(musicPath))
            {
                base.Open(new Uri(musicPath));
                return true;
            }
            return false;
        }
        /// <summary>
        /// 读取音乐列表
        /// </summary>
        /// <returns></returns>
        public static List<string> LoadMusicList()
        {
            List<string> files = new List<string>();

            string[] exts = new string[] { "*.mp3", "*.ram", "*.rm", "*.wav", "*.wma", "*.mid" };
            string[] tempFiles;
            foreach (var ext in exts)
            {
                // Only file names are kept, grouped by extension in the order above; callers put
                // Settings.Music_MusicDirPath back in front of them.
                tempFiles = Directory.GetFiles(Settings.Music_MusicDirPath, ext);
                foreach (var file in tempFiles)
                {
                    files.Add(Path.GetFileName(file));
                }
            }

            return files;
        }
        /// <summary>
        /// 随机播放所有音乐.<para>会自动排除默认音乐文件</para>
        /// </summary>
        public void RandomPlayAll()
        {
            MediaEnded += Music_MediaEnded;

            //装入所有音乐文件
            RandomMusicList = LoadMusicList();

            // The default track stays when it is the only file, so there is still something to
            // play.
            if (RandomMusicList.Count > 1)
            {
                //移除默认音乐文件
                RandomMusicList.Remove("Default.mp3");
            }
            //随机播放一首特殊的歌曲
            SPEC_RandProcList();
        }

        private void Music_MediaEnded(object sender, EventArgs e)
        {
            // The finished track is closed first; with the list empty the player stays closed and
            // the ringing falls silent.
            StopNClose();
            if (RandomMusicList.Count > 0)
            {
                //随机播放列表中的歌曲
                var rand = new Random();
                var r = rand.Next(0, RandomMusicList.Count);
                try
                {
                    Open(Settings.Music_MusicDirPath + RandomMusicList[r]);
                    this.Play();
                }
                catch { }


                //移除
                RandomMusicList.RemoveAt(r);
            }
        }
        private void SPEC_RandProcList()
        {
            //随机播放
            if (RandomMusicList.Count == 0)
                return;
            var rand = new Random();
            var r = rand.Next(0, RandomMusicList.Count);
            // A name is removed even when opening or playing it fails, so each one is tried once.
            try
            {
                Open(Settings.Music_MusicDirPath + RandomMusicList[r]);
                this.Play();
            }
            catch { }


            //移除
            RandomMusicList.RemoveAt(r);
        }
        public void StopNClose()
        {
            Stop();
            Close();
        }
    }
}
