using UnityEngine;
using System;
using System.Reflection;
using System.Collections.Generic;

namespace DranoNex.ScreenshotCreator
{
	public static class ScreenshotUtility
	{
		#region Public Methods

		/// <summary>
		/// Output is width*scale by height*scale, e.g. 1920x1080 at scale 2 gives 3840x2160. The
		/// caller owns the returned texture.
		/// </summary>
		public static Texture2D RenderCamera(Camera camera, List<Camera> secondaryCameras, int width, int height, int scale, bool useAntiAliasing, bool allowAlphaChannel)
		{
			_busyTakingScreenshot = true;

			// Create the custom Viewport Rect that will be the area the camera will render to
			Rect viewportRect = new Rect(0.0f, 0.0f, 1.0f, 1.0f); // This rect represents a 1x1 screen (so essentially rendering to the full screen)

			int scaledWidth = width * scale;
			int scaledHeight = height * scale;

			// -1 marks "no AA requested"; a quality setting of 0 still counts as 1 sample when AA
			// is asked for.
			int desiredAntialiasing = useAntiAliasing ? (QualitySettings.antiAliasing > 0 ? QualitySettings.antiAliasing : 1) : -1;

			// The two render textures are shared across calls and rebuilt only when the size or AA
			// setting changes; the old ones are destroyed then.
			if (renderTexture == null
				|| renderTexture.width != scaledWidth
				|| renderTexture.height != scaledHeight
				|| renderTextureAntiAliasing != desiredAntialiasing)
			{
				if (renderTexture != null)
				{
					UnityEngine.Object.Destroy(renderTexture);
					UnityEngine.Object.Destroy(renderTextureBlitDestinationTexture);
				}
				renderTexture = new RenderTexture(scaledWidth, scaledHeight, 32, RenderTextureFormat.ARGB32);
				renderTextureBlitDestinationTexture = new RenderTexture(scaledWidth, scaledHeight, 32, RenderTextureFormat.ARGB32);
			}

			if (!renderTexture.IsCreated())
			{
				// The sample count is set before Create, since it only applies to a texture that
				// has not been created yet.
				if (useAntiAliasing)
				{
					// Use reflection to set AA samples only when available
					Type rtType = renderTexture.GetType();
					PropertyInfo aaProp = rtType.GetProperty("antiAliasing");
					if (aaProp != null)
					{
						aaProp.SetValue(renderTexture, desiredAntialiasing, null);
					}
				}
				renderTexture.Create();
				renderTextureAntiAliasing = desiredAntialiasing;
			}

			Texture2D resultTexture = new Texture2D(renderTexture.width, renderTexture.height, allowAlphaChannel ? TextureFormat.ARGB32 : TextureFormat.RGB24, false);

			// Cache camera values that we will be changing
			RenderTexture sourceTargetTexture = camera.targetTexture;

			// Assign camera values that we want for rendering the screenshot
			camera.targetTexture = renderTexture;
			Rect sourceRect = camera.rect;
			camera.rect = viewportRect;

			// Secondary cameras render after the main one into the same texture, so they draw over
			// it.
			camera.RenderDontRestore();

			RenderTexture.active = renderTexture;

			if (secondaryCameras != null)
			{
				foreach (Camera secondaryCamera in secondaryCameras)
				{
					if (secondaryCamera == null || !secondaryCamera.gameObject.active)
						continue;

					RenderTexture secondarySourceTargetTexture = secondaryCamera.targetTexture;
					secondaryCamera.targetTexture = renderTexture;
					secondaryCamera.RenderDontRestore();
					secondaryCamera.targetTexture = secondarySourceTargetTexture;
				}
			}

			Graphics.Blit(renderTexture, renderTextureBlitDestinationTexture);

			// Reads from RenderTexture.active, so it must come before that is cleared below.
			resultTexture.ReadPixels(new Rect(0, 0, resultTexture.width, resultTexture.height), 0, 0, false);

			RenderTexture.active = null;

			// Reset values back to original values
			camera.targetTexture = sourceTargetTexture;
			camera.rect = sourceRect;

			_busyTakingScreenshot = false;
			return resultTexture;
		}

		public static bool busyTakingScreenshot { get { return _busyTakingScreenshot; } }
		#endregion

		#region Private Members

		private static RenderTexture renderTexture = null;
		private static RenderTexture renderTextureBlitDestinationTexture = null;
		private static bool _busyTakingScreenshot = false;
		private static int renderTextureAntiAliasing = -1; // track desired/current antialiasing

		#endregion
	}
}
