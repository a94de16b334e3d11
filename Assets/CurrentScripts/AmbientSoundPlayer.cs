/*
 * Plays named layers of ambient sound, each on its own AudioSource added to this object and
 * registered with the scene's AudioSetting when there is one. A layer may first play a start clip
 * once. Update then switches it to its loop clip, drops layers that ended without looping, and
 * lowers the volume of fading layers until they reach zero. Layers stop at once or fade out, one
 * by key or all together.
 */
using UnityEngine;
using System.Collections.Generic;

public class AmbientSoundPlayer : MonoBehaviour {

	class AmbientLayer {
		public string key;
		public AudioSource source;
		public AudioClip loopClip; //still to play once the start clip ends
		public bool loop;
		public bool fading;
		public float fadeSpeed;
	}

	private List<AmbientLayer> layers = new List<AmbientLayer>();

	// Update is called once per frame
	void Update () {
		// Walks backwards because RemoveLayer takes the current entry out of the list.
		for (int i = layers.Count - 1; i >= 0; i--) {
			AmbientLayer layer = layers[i];
			if (layer.fading) {
				layer.source.volume -= layer.fadeSpeed * Time.deltaTime;
				if (layer.source.volume <= 0f) {
					RemoveLayer(layer);
				}
			}
			else if (!layer.source.isPlaying) {
				if (layer.loopClip != null) {
					PlayLoop(layer);
				}
				else if (!layer.loop) {
					RemoveLayer(layer);
				}
			}
		}
	}

	public void AddAmbientLayer(string key, float volume, AudioClip start, AudioClip loopClip, bool loop) {
		// A key already present, even one still fading out, makes the call do nothing.
		if (FindLayer(key) != null)
			return;

		AmbientLayer layer = new AmbientLayer();
		layer.key = key;
		layer.loop = loop;
		layer.loopClip = loopClip;
		layer.source = gameObject.AddComponent<AudioSource>();
		layer.source.volume = volume;
		layers.Add(layer);

		AudioSetting setting = FindObjectOfType<AudioSetting>();
		if (setting != null)
			setting.AddAudioToMonitor(layer.source, false);

		if (start != null) {
			layer.source.clip = start;
			layer.source.loop = false;
			layer.source.Play();
		}
		else {
			PlayLoop(layer);
		}
	}

	public void RemoveAmbientLayer(string key, bool fade, float time) {
		AmbientLayer layer = FindLayer(key);
		if (layer == null)
			return;

		if (fade)
			FadeLayer(layer, time);
		else
			RemoveLayer(layer);
	}

	public void RemoveAllAmbience() {
		for (int i = layers.Count - 1; i >= 0; i--) {
			RemoveLayer(layers[i]);
		}
	}

	public void FadeOutAllAmbience(float time) {
		for (int i = layers.Count - 1; i >= 0; i--) {
			FadeLayer(layers[i], time);
		}
	}

	AmbientLayer FindLayer(string key) {
		foreach (AmbientLayer layer in layers) {
			if (layer.key == key)
				return layer;
		}
		return null;
	}

	void PlayLoop(AmbientLayer layer) {
		layer.source.clip = layer.loopClip;
		layer.source.loop = layer.loop;
		layer.source.Play();
		// Cleared so that Update does not restart the loop clip when the source stops.
		layer.loopClip = null;
	}

	//AudioSetting sets the volume of its sources every frame, so a fading layer leaves it first
	void FadeLayer(AmbientLayer layer, float time) {
		// A zero or negative time removes the layer at once instead of dividing by it.
		if (time <= 0f) {
			RemoveLayer(layer);
			return;
		}
		StopMonitoring(layer.source);
		layer.fading = true;
		// Volume lost per second, so the fade lasts time seconds: volume 0.8 over 2 s gives 0.4
		// per second.
		layer.fadeSpeed = layer.source.volume / time;
	}

	void RemoveLayer(AmbientLayer layer) {
		StopMonitoring(layer.source);
		layer.source.Stop();
		Destroy(layer.source);
		layers.Remove(layer);
	}

	void StopMonitoring(AudioSource source) {
		AudioSetting setting = FindObjectOfType<AudioSetting>();
		if (setting != null)
			setting.RemoveAudioFromMonitor(source, false);
	}
}
