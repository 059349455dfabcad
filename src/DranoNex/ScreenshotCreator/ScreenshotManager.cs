/*
 * Renders the main camera offscreen at the requested size, saves the result as a PNG under the
 * persistent data path, and returns that full path, or an empty string when no main camera exists.
 */
using UnityEngine;
using System.IO;

namespace DranoNex.ScreenshotCreator
{
	public class ScreenshotManager : MonoBehaviour
	{
		public string TakeScreenshot(string filename, int width, int height)
		{
			if (Camera.main == null)
			{
				Debug.LogError("No current camera to take screenshot: " + filename);
				return "";
			}

			Texture2D tempTexture = ScreenshotUtility.RenderCamera(Camera.main,null, width, height, 1, true, false);
			tempTexture.Apply();
			string fullpath = Path.Combine(Application.persistentDataPath, filename);
			byte[] bytes = tempTexture.EncodeToPNG();
			// The PNG bytes are already encoded, so the texture can be destroyed before the file
			// write.
			Object.Destroy(tempTexture);
			File.WriteAllBytes(fullpath, bytes);

			return fullpath;
		}

		public string TakeScreenshot(string filename)
		{
			return TakeScreenshot(filename, Screen.width, Screen.height);
		}
	}
}
