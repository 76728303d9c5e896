using UnityEngine;
using UnityEngine.Video;

// Plays the closing film of a mission over the whole screen (FinalObjective).
public class FullScreenMoviePlayer : MonoBehaviour
{
    public VideoPlayer Player;

    public void Play()
    {
        gameObject.SetActive(true);
        if (Player == null)
            Player = GetComponent<VideoPlayer>();
        if (Player != null)
            Player.Play();
    }
}
