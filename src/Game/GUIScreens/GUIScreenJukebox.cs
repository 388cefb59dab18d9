/*
 * Runs the jukebox screen, letting the player pick one of five tracks and showing the current song
 * with its play position. Each song is loaded on first use on a background thread. Play either
 * starts an already loaded song or records it as requested and starts the loader. The per-frame
 * Update notices when the thread has finished and calls Play again with the now loaded song.
 * OnShow labels the buttons and picks a starting song when the screen opens, and on close restores
 * the manager's music if the jukebox changed it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Media;
using Protein;
using Protein.TileEngine;
using Protein.Windows;

namespace Game
{
    public class GUIScreenJukebox
    {
        /// <summary>
        /// Pairs a display name with the content asset name; Song stays null until the loader
        /// thread fills it, and the loaded song is kept so later picks need no reload.
        /// </summary>
        private class SongInfo
        {
            public string SongName;
            public HashString AssetName;
            public Song Song;

            public SongInfo(string songName, HashString assetName)
            {
                SongName = songName;
                AssetName = assetName;
            }
        }

        private GUIManager _manager;
        private GameContentManager _content;
        /// <summary>
        /// Order matters: index i is bound to the button "jukebox.song{i+1}".
        /// </summary>
        private List<SongInfo> _songs = new List<SongInfo>();
        private Thread _thread;
        /// <summary>
        /// Non-null while a background load is pending; Update clears it once the thread has
        /// stopped.
        /// </summary>
        private SongInfo _requestedSong;
        private SongInfo _activeSong;
        private Stopwatch _playtime;
        /// <summary>
        /// Makes the next Update rewrite the now-playing text without waiting for the one-second
        /// tick.
        /// </summary>
        private bool _forceTextUpdate;

        private bool IsSongRequested { get { return _requestedSong != null; } }

        public GUIScreenJukebox(GUIManager manager)
        {
            _manager = manager;
            _content = new GameContentManager(manager.Game.Services, "Content");

            // The first entry is also the fallback played when the screen opens with nothing
            // active.
            _songs.Add(new SongInfo("Sparks", "Menu"));
            _songs.Add(new SongInfo("Horizons", "Horizons"));
            _songs.Add(new SongInfo("Caves", "Caves"));
            _songs.Add(new SongInfo("Hunted", "Hunted"));
            _songs.Add(new SongInfo("Fragments", "Fragments"));

            _manager.ConnectShow("jukebox", OnShow);
            _manager.ConnectUpdate("jukebox", Update);

            _manager.ConnectPush("jukebox.song1", delegate(GUIWidget sender, ref GUIWidgetClickEventArgs args)
            {
                OnPushSong(_songs[0]);
            });

            _manager.ConnectPush("jukebox.song2", delegate(GUIWidget sender, ref GUIWidgetClickEventArgs args)
            {
                OnPushSong(_songs[1]);
            });

            _manager.ConnectPush("jukebox.song3", delegate(GUIWidget sender, ref GUIWidgetClickEventArgs args)
            {
                OnPushSong(_songs[2]);
            });

            _manager.ConnectPush("jukebox.song4", delegate(GUIWidget sender, ref GUIWidgetClickEventArgs args)
            {
                OnPushSong(_songs[3]);
            });

            _manager.ConnectPush("jukebox.song5", delegate(GUIWidget sender, ref GUIWidgetClickEventArgs args)
            {
                OnPushSong(_songs[4]);
            });
        }

        private void OnShow(GUIGroup sender, bool show)
        {
            if (show)
            {
                for (int i = 0; i < _songs.Count; i++)
                {
                    // Button widgets are numbered from 1, so song index 0 labels "jukebox.song1".
                    var songnamewidget = _manager.GetWidget<GUITextWidget>(string.Format("jukebox.song{0}", (1 + i)));
                    if (songnamewidget != null)
                    {
                        songnamewidget.ComposedText = _songs[i].SongName;
                    }
                }

                // Runs only when nothing is playing or loading: if the manager's current music is
                // a jukebox song that is already loaded, it becomes the active song instead of
                // being restarted.
                if(_activeSong == null && !IsSongRequested)
                {
                    var useDefault = true;
                    for (int i = 0; i < _songs.Count; i++)
                    {
                        if (_songs[i].AssetName == (HashString)_manager.Music && _songs[i].Song != null)
                        {
                            _activeSong = _songs[i];
                            useDefault = false;
                            break;
                        }
                    }

                    if(useDefault)
                    {
                        Play(_songs[0]);
                    }
                }

                _forceTextUpdate = true;
                _playtime = Stopwatch.StartNew();
            }
            else
            {
                _playtime.Stop();

                // Restores the manager's own music only when the jukebox switched to a different
                // asset; _activeSong is reset so the next show chooses a song again.
                if(_activeSong != null && _activeSong.AssetName != (HashString)_manager.Music)
                {
                    MusicPlayer.Instance.Play(_manager.Music, true);
                }
                _activeSong = null;
            }
        }

        private void OnPushSong(SongInfo songInfo)
        {
            // While a load is pending, further picks are dropped, so at most one loader thread
            // runs at a time.
            if (IsSongRequested)
            {
                return;
            }

            // Picking the song that is already playing does not restart it.
            if (_activeSong != null && _activeSong.Song == songInfo.Song)
            {
                return;
            }

            Play(songInfo);
        }

        private void Update(GUIGroup sender, GameTime gameTime)
        {
            // Polls the loader: once the thread has stopped, the requested song has its Song set,
            // so Play takes the loaded branch and starts it.
            if (IsSongRequested && _thread != null && _thread.ThreadState == System.Threading.ThreadState.Stopped)
            {
                Play(_requestedSong);
                _requestedSong = null;
                _thread = null;
            }

            // The text is updated only while the music player is playing the jukebox's active
            // song, matched by song name.
            if(_activeSong != null && MusicPlayer.Instance.ActiveSong != null && MusicPlayer.Instance.ActiveSong.Name == _activeSong.Song.Name)
            {
                if(_playtime.ElapsedMilliseconds >= 1000 || _forceTextUpdate)
                {
                    var playingWidget = _manager.GetWidget<GUITextWidget>("jukebox.playing");
                    if(playingWidget != null)
                    {
                        var songlength = _activeSong.Song.Duration;
                        var playposition = MusicPlayer.Instance.PlayPosition;
                        // Shows minutes and two-digit seconds; for example, a position of 65 s in
                        // a 200 s song gives "1:05 / 3:20".
                        string playtime = string.Format("{0}:{1:00} / {2}:{3:00}", playposition.Minutes, playposition.Seconds, songlength.Minutes, songlength.Seconds);
                        playingWidget.ComposedText = string.Format(LOC.Instance["loc_jukebox_nowplaying"], _activeSong.SongName, playtime);
                        _forceTextUpdate = false;
                    }
                }
            }

            // Restarting the stopwatch each second makes the text block above run about once per
            // second.
            if(_playtime.ElapsedMilliseconds >= 1000)
            {
                _playtime.Restart();
            }
        }

        private void Play(SongInfo songInfo)
        {
            if(songInfo.Song != null)
            {
                // Registers the song with the music player only the first time it is played.
                if(!MusicPlayer.Instance.Contains(songInfo.AssetName))
                {
                    MusicPlayer.Instance.Add(songInfo.AssetName, songInfo.Song);
                }
                MusicPlayer.Instance.Play(songInfo.AssetName, true);
                _activeSong = songInfo;

                var playingWidget = _manager.GetWidget<GUITextWidget>("jukebox.playing");
                if (playingWidget != null)
                {
                    // The time part reads "..." until Update next rewrites the text.
                    playingWidget.ComposedText = string.Format(LOC.Instance["loc_jukebox_nowplaying"], _activeSong.SongName, "..."); ;
                }
            }
            else
            {
                // The song is not loaded yet: the request is stored and loaded off the main
                // thread, and Update finishes the job.
                _requestedSong = songInfo;
                _thread = new Thread(ThreadMethod);
                _thread.Start();

                var playingWidget = _manager.GetWidget<GUITextWidget>("jukebox.playing");
                if (playingWidget != null)
                {
                    playingWidget.ComposedText = string.Format(LOC.Instance["loc_jukebox_nowplaying"], _requestedSong.SongName, "..."); ;
                }
            }
        }

        private void ThreadMethod()
        {
            // Runs on the loader thread and writes only the requested SongInfo's Song field, which
            // Update reads after the thread has stopped.
            _requestedSong.Song = _content.Load<Song>(GameContentManager.CombineMusicPath(_requestedSong.AssetName));
        }
    }
}
