/*
 * An in-game video screen. Start reads subtitle cues from a CSV in StreamingAssets into a
 * dictionary keyed by movie name. Play streams a clip from StreamingAssets into a RenderTexture
 * through a VideoPlayer on the main camera and switches the placeholder images. Update shows every
 * cue whose time range contains the current playback time. Disabling the screen destroys the
 * player, and the next Play finds or adds one again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Video;

namespace GoldDigger
{
    public class Notebook : MenuObject
    {
        public VideoPlayer player;
        public RenderTexture Texture;
        public GameObject ImageWhenNothing;
        public GameObject ImageDigTube;
        public GameObject VideoImage;

        public GameObject InstallMedia;
        public UnityEngine.UI.Text UpText;
        public UnityEngine.UI.Text HelpMenuText;

        /// <summary>
        /// Key into Subtitles for the clip now playing; empty until Play.
        /// </summary>
        private string CurrentMovieName = string.Empty;

        /// <summary>
        /// A cue is shown strictly between startTime and endTime, in seconds of playback.
        /// </summary>
        public class DigTubeSubtitle
        {
            public float startTime;
            public float endTime;
            public string textLocalization;
        }

        /// <summary>
        /// Movie name mapped to its cues in file order.
        /// </summary>
        public Dictionary<string, List<DigTubeSubtitle>> Subtitles = new Dictionary<string, List<DigTubeSubtitle>>();

        public UnityEngine.UI.Text SubtitlesText;

        public override void Start()
        {
            base.Start();

            // Columns are movie name, localization key, start and end. Rows with fewer than four
            // fields are skipped and extra fields are ignored.
            using (CsvFileReader reader = new CsvFileReader(Application.streamingAssetsPath + "/DigTubeSubData.csv"))
            {
                CsvRow row = new CsvRow();
                while (reader.ReadRow(row))
                {
                    if (row.Count >= 4)
                    {
                        if (!Subtitles.ContainsKey(row[0]))
                        {
                            Subtitles.Add(row[0], new List<DigTubeSubtitle>());
                        }

                        DigTubeSubtitle newEntry = new DigTubeSubtitle();

                        float sTime = 0f;
                        // Commas become dots and the value is parsed with the invariant culture,
                        // so "1,5" and "1.5" both give 1.5; an unparsable value leaves the field
                        // at 0.
                        if (float.TryParse(row[2].Replace(",", "."), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out sTime))
                        {
                            newEntry.startTime = sTime;
                        }

                        if (float.TryParse(row[3].Replace(",", "."), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out sTime))
                        {
                            newEntry.endTime = sTime;
                        }

                        newEntry.textLocalization = row[1];
                        Subtitles[row[0]].Add(newEntry);
                    }
                }
            }

            UpText.text = string.Empty;
        }

        public override void Show(bool selectFirst)
        {
            base.Show(selectFirst);
            ImageDigTube.SetActive(true);
            VideoImage.SetActive(false);
            ImageWhenNothing.SetActive(false);
            HelpMenuText.text = new LocalizationKey("DIG_TUBE_HELP_MENU").GetLocalized();
            UpText.text = string.Empty;
        }

        public void Play(string clip, string movieName)
        {
            UpText.text = new LocalizationKey(movieName).GetLocalized();
            // A null clip shows the empty-state image and leaves the player and CurrentMovieName
            // as they were.
            if (clip != null)
            {
                // An existing player on the main camera is reused. The error handler is subscribed
                // each time this field is null, as after Stop.
                if (player == null)
                {
                    if (Camera.main.gameObject.GetComponent<VideoPlayer>() == null)
                    {
                        player = Camera.main.gameObject.AddComponent<VideoPlayer>();
                        player.errorReceived += Player_errorReceived;
                    }
                    else
                    {
                        player = Camera.main.gameObject.GetComponent<VideoPlayer>();
                        player.errorReceived += Player_errorReceived;
                    }
                }

                player.isLooping = true;
                player.targetTexture = Texture;
                player.renderMode = VideoRenderMode.RenderTexture;
                // clip is appended directly to the path, so it must begin with a separator.
                player.url = Application.streamingAssetsPath + clip;
                player.Play();
                VideoImage.SetActive(true);
                ImageDigTube.SetActive(false);
                ImageWhenNothing.SetActive(false);

                CurrentMovieName = movieName;

                SubtitlesText.text = string.Empty;
            }
            else
            {
                ImageWhenNothing.SetActive(true);
                VideoImage.SetActive(false);
                ImageDigTube.SetActive(false);
            }
        }

        /// <summary>
        /// Any playback error, such as a missing file, shows InstallMedia.
        /// </summary>
        private void Player_errorReceived(VideoPlayer source, string message)
        {
            InstallMedia.SetActive(true);
        }

        public void Stop()
        {
            // Once destroyed, the Unity null check on the field succeeds, so Play obtains a player
            // again.
            Destroy(player);
        }

        public override void Hide()
        {
            base.Hide();
        }

        private void OnDisable()
        {
            Stop();
        }

        private void Update()
        {
            // The text is rebuilt each frame with overlapping cues one per line; at 3.5 s, cues
            // 1–4 s and 3–6 s both show.
            if (player != null && Subtitles.ContainsKey(CurrentMovieName))
            {
                SubtitlesText.text = string.Empty;
                double time = player.time;
                foreach (DigTubeSubtitle entry in Subtitles[CurrentMovieName])
                {
                    if (entry.startTime < time && entry.endTime > time)
                    {
                        SubtitlesText.text += new LocalizationKey(entry.textLocalization).GetLocalized() + System.Environment.NewLine;
                    }
                }
            }
            else
            {
                SubtitlesText.text = string.Empty;
            }
        }
    }
}
