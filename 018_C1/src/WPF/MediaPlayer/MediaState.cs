/*
 * Playback states, from no media loaded through buffering, playing and paused.
 */
namespace C1.WPF.MediaPlayer
{
	public enum MediaState
	{
		NoMedia,
		Unstarted,
		Buffering,
		Playing,
		Paused,
	}
}
