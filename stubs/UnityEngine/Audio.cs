// Stand-in for the Unity engine (UnityEngine): AudioClip (16-bit PCM WAV), AudioSource playing on game time, AudioListener.
using System;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		[NonSerialized] internal float[] data = new float[0];
		public int samples { get; private set; }
		public int frequency { get; private set; }
		public int channels { get; private set; }
		public float length => frequency == 0 ? 0 : (float)samples / frequency;

		internal static AudioClip FromWav(byte[] b, string name)
		{
			var clip = new AudioClip { name = name, channels = 1, frequency = 44100 };
			int bits = 16;
			for (int p = 12; p + 8 <= b.Length;)
			{
				string id = System.Text.Encoding.ASCII.GetString(b, p, 4);
				int size = BitConverter.ToInt32(b, p + 4), body = p + 8;
				if (id == "fmt ")
				{
					clip.channels = BitConverter.ToInt16(b, body + 2);
					clip.frequency = BitConverter.ToInt32(b, body + 4);
					bits = BitConverter.ToInt16(b, body + 14);
				}
				else if (id == "data" && bits == 16)
				{
					int n = Math.Min(size, b.Length - body) / 2;
					clip.data = new float[n];
					for (int i = 0; i < n; i++) clip.data[i] = BitConverter.ToInt16(b, body + 2 * i) / 32768f;
				}
				p = body + size + (size & 1);
			}
			clip.samples = clip.data.Length / Math.Max(1, clip.channels);
			return clip;
		}
	}

	// The play head moves with game time while playing; a source that is not looping stops at the clip's end.
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool mute, loop;
		[SerializeField] float vol = 1f;
		bool playing, paused;
		double offset, since;

		public float volume { get => vol; set => vol = value < 0f ? 0f : value > 1f ? 1f : value; }

		double Position
		{
			get
			{
				if (!playing || paused || clip == null) return offset;
				double p = offset + Engine.time - since, len = clip.length;
				if (len <= 0) return 0;
				if (loop) return p % len;
				if (p >= len) { playing = false; offset = 0; }
				return p;
			}
		}

		public bool isPlaying { get { _ = Position; return playing && !paused; } }
		public void Play() { playing = true; paused = false; offset = 0; since = Engine.time; }
		public void Stop() { playing = paused = false; offset = 0; }
		public void Pause() { if (playing && !paused) { offset = Position; paused = true; } }
		public void UnPause() { if (playing && paused) { paused = false; since = Engine.time; } }

		// The latest samples played, times the volume; silence when muted, paused or stopped.
		public void GetOutputData(float[] samples, int channel)
		{
			Array.Clear(samples, 0, samples.Length);
			Mix(samples, channel);
		}

		internal void Mix(float[] samples, int channel)
		{
			if (mute || !isPlaying || !enabled || !gameObject.activeInHierarchy || clip.samples == 0) return;
			int ch = clip.channels, n = clip.samples, end = (int)(Position * clip.frequency);
			channel = Math.Min(channel, ch - 1);
			for (int i = 0; i < samples.Length; i++)
			{
				int f = end - samples.Length + i;
				if (loop) f = ((f % n) + n) % n;
				if (f >= 0 && f < n) samples[i] += clip.data[f * ch + channel] * vol;
			}
		}

		/// <summary>
		/// Plays nothing in this stub; Unity creates a temporary object at the position that plays
		/// the clip and then removes itself.
		/// </summary>
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
	}

	public static class AudioListener
	{
		public static void GetOutputData(float[] samples, int channel)
		{
			Array.Clear(samples, 0, samples.Length);
			foreach (var go in Engine.objects)
				if (go.alive)
					foreach (var c in go.components)
						if (c is AudioSource s && c.alive) s.Mix(samples, channel);
		}
	}
}
