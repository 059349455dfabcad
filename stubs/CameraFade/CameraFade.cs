// Stand-in for CameraFade: nothing is drawn; a fade only waits its delay + time on a kept object, then calls its callback. A new fade replaces the running one.
using System;
using UnityEngine;

public class CameraFade : MonoBehaviour
{
	static CameraFade instance;

	float duration, elapsed;
	Action onFinish;
	bool running;

	public static void StartAlphaFade(Color color, bool isFadeIn, float fadeDuration, float fadeDelay)
	{
		StartAlphaFade(color, isFadeIn, fadeDuration, fadeDelay, null);
	}

	public static void StartAlphaFade(Color color, bool isFadeIn, float fadeDuration, float fadeDelay, Action onFadeFinish)
	{
		if (instance == null) {
			GameObject go = new GameObject("CameraFade");
			DontDestroyOnLoad(go);
			instance = go.AddComponent<CameraFade>();
		}
		instance.duration = fadeDelay + fadeDuration;
		instance.elapsed = 0;
		instance.onFinish = onFadeFinish;
		instance.running = true;
	}

	void Update()
	{
		if (!running) return;
		elapsed += Time.deltaTime;
		if (elapsed < duration - 1e-4f) return;
		running = false;
		Action cb = onFinish;
		onFinish = null;
		if (cb != null) cb();
	}
}
