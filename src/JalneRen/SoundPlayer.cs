using System;
using System.Collections.Generic;

namespace JalneRen {
	/// <summary>
	/// Plays the named sounds. There is no audio engine here: a sound that is played and not muted
	/// is written to the console as "Sound: name". Every sound belongs to the "Sound FXs" group,
	/// whose volume SetVolume changes (0 mutes it).
	/// </summary>
	public class SoundPlayer {
		private const string GROUP_FX = "Sound FXs";

		private static SoundPlayer _instance;
		public static SoundPlayer instance {
			get {
				if(_instance == null)
					_instance = new SoundPlayer();
				return _instance;
			}
		}

		private Dictionary<string, float> _volumes = new Dictionary<string, float>();

		public void SetVolume (string group, float volume) {
			_volumes[group] = volume;
		}

		private float GetVolume (string group) {
			float volume;
			return _volumes.TryGetValue(group, out volume) ? volume : 1f;
		}

		public void PlaySound (string name, float pitch = 1f, float volume = 1f) {
			if(volume * GetVolume(GROUP_FX) > 0)
				Console.Out.WriteLine("Sound: " + name);
		}

		public void PlaySoundDelayed (string name, float delay) {
			Futile.instance.StartDelayedCallback(() => PlaySound(name), delay);
		}
	}
}
