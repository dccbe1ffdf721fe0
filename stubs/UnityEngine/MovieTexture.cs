// Stands in for the Unity engine's UnityEngine.MovieTexture: holds whether it loops and plays; no video is decoded.
namespace UnityEngine
{
	public class MovieTexture : Texture
	{
		public bool loop { get; set; }

		public bool isPlaying { get; private set; }

		public void Play()
		{
			isPlaying = true;
		}

		public void Stop()
		{
			isPlaying = false;
		}
	}
}
