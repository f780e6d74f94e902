using UnityEngine;

namespace GameKit.Base
{
	/// <summary>
	/// Plays background music and sound effects through two AudioSources on its own object.
	/// </summary>
	public class AudioManager : Singleton<AudioManager>
	{
		private AudioSource music;
		private AudioSource effects;

		AudioSource Music
		{
			get {
				if (music == null)
					music = gameObject.AddComponent<AudioSource> ();
				return music;
			}
		}

		AudioSource Effects
		{
			get {
				if (effects == null)
					effects = gameObject.AddComponent<AudioSource> ();
				return effects;
			}
		}

		public void PlayBackgroundMusic (AudioClip clip, bool loop)
		{
			Music.clip = clip;
			Music.loop = loop;
			Music.Play ();
		}

		public void StopBackgroundMusic ()
		{
			Music.Stop ();
		}

		public void PlaySoundEffect (AudioClip clip)
		{
			if (clip != null)
				Effects.PlayOneShot (clip);
		}

		/// <summary>
		/// Pauses music and effects, for example while a video ad plays; Resume carries on.
		/// </summary>
		public void Pause ()
		{
			Music.Pause ();
			Effects.Pause ();
		}

		public void Resume ()
		{
			Music.UnPause ();
			Effects.UnPause ();
		}
	}
}
