/*
 * Plays files from the music folder in random order through a MediaControl.AudioPlayer, and
 * removes each name from the list once it has been picked. The constructor only creates the player
 * and an empty list. Initialize must then hook the PositionChanged event, fill the list with bare
 * file names and start the first random track. Each time a track reaches its duration,
 * OnPositionChanged closes the player and starts another remaining name until the list is empty.
 * The other public methods forward pause, stop and volume to the player.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ALARM_CLOCK_WPF;
using System.IO;
using System.Runtime.CompilerServices;
using MediaControl;

namespace MusicPlayback
{
    class MusicPlaylist
    {
        MediaControl.AudioPlayer player;
        List<string> playlist;
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool PlayFile(string str)
        {
            // Returns false without opening anything when the path does not exist; the callers in
            // this class ignore the result.
            if (File.Exists(str))
            {
                player.Open(str);
                return true;
            }
            return false;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public List<string> LoadMusicFiles()
        {
            List<string> lst = new List<string>();
            
            // Each of the six patterns is passed to Directory.GetFiles separately, so the results
            // are grouped by pattern in this order.
            string[] exts = new string []{StringTable.Get(62), StringTable.Get(76), StringTable.Get(90), StringTable.Get(102), StringTable.Get(116), StringTable.Get(130)};
            string[] files;
            foreach (var ext in exts)
            {
                files = System.IO.Directory.GetFiles(SettingsClass.Music_MusicDirPath, ext);
                foreach (var file in files)
                {
                    // Only the file name is kept, so the player paths are built later by prefixing
                    // Music_MusicDirPath.
                    lst.Add(System.IO.Path.GetFileName(file));
                }
            }
            return lst;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void StartPlayback()
        {
            player.Play();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Initialize()
        {
            // Each call adds another handler, so calling Initialize more than once makes
            // OnPositionChanged run several times per event.
            player.PositionChanged += new PositionEventHandler(OnPositionChanged);
            playlist = LoadMusicFiles();
            // The named file is dropped only when other files exist, so a folder holding just that
            // file still plays it.
            if (playlist.Count > 1 )
            {
                playlist.Remove(StringTable.Get(144));
            }
             PlayRandomTrack();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void PlayRandomTrack()
        {
            if (playlist.Count == 0)
            {
                return;
            }
            Random random = new Random();
            // The upper bound is exclusive, so with 3 names the index is 0, 1 or 2.
            int selectedItem = random.Next(0, playlist.Count);
            try
            {
                PlayFile(SettingsClass.Music_MusicDirPath + playlist[selectedItem]);
                StartPlayback();
            }
            catch (Exception ex)
            {
            }
            // The entry is removed even when opening or playing threw, so a broken file is skipped
            // rather than retried.
            playlist.RemoveAt(selectedItem);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnPositionChanged(object sender, PositionChangedEventArgs e)
        {
            // Only an exact match between the new position and the duration counts as the end of a
            // track.
            if (e.NewPosition == player.Duration())
            {
                StopPlayback();
                // Once the list is empty, playback stays stopped after the last track.
                if (playlist.Count > 0)
                {
                    Random random = new Random();
                    int selectedItem = random.Next(0, playlist.Count);
                    try
                    {
                        PlayFile(SettingsClass.Music_MusicDirPath + playlist[selectedItem]);
                        StartPlayback();
                    }
                    catch (Exception ex)
                    {
                    };
                    playlist.RemoveAt(selectedItem);
                }
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Pause()
        {
            player.Pause = true;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void StopPlayback()
        {
            player.Close();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetVolume()
        {
            return player.Volume;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void SetVolume(int value)
        { 
            player.Volume = value;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public MusicPlaylist()
        {
            player = new MediaControl.AudioPlayer();
            playlist = new List<string>();
        }
    }
}
