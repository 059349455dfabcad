// Stand-in for 2D Toolkit (tk2d): sprites and text meshes keep their sprite, colour, scale and text; there is no art, so nothing is drawn and a sprite measures one unit times its scale.
using System;
using System.Collections.Generic;
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour
{
	public enum Anchor { MiddleCenter }

	// Sprite names get ids in order of first use, so an id read back sets the same sprite again.
	static List<string> names = new List<string>();

	public Color color = Color.white;
	public Vector3 scale = Vector3.one;
	public int spriteId = -1;

	public void SetSprite(string name)
	{
		int id = names.IndexOf(name);
		if (id < 0) {
			id = names.Count;
			names.Add(name);
		}
		spriteId = id;
	}

	public void SetSprite(int id)
	{
		spriteId = id;
	}

}

public class tk2dSprite : tk2dBaseSprite
{
}

public class tk2dClippedSprite : tk2dBaseSprite
{
	public Rect ClipRect = new Rect(0, 0, 1, 1);

	public Bounds GetBounds()
	{
		Vector3 center = new Vector3((ClipRect.x + ClipRect.width / 2 - 0.5f) * scale.x, (ClipRect.y + ClipRect.height / 2 - 0.5f) * scale.y, 0);
		return new Bounds(center, new Vector3(ClipRect.width * scale.x, ClipRect.height * scale.y, scale.z));
	}
}

public class tk2dTextMesh : MonoBehaviour
{
	public string text = "";
	public Color color = Color.white;

	public void Commit()
	{
	}
}

public class tk2dSpriteCollectionSize
{
	public static tk2dSpriteCollectionSize Default()
	{
		return new tk2dSpriteCollectionSize();
	}
}

public class tk2dSpriteFromTexture : MonoBehaviour
{
	public void Create(tk2dSpriteCollectionSize size, Texture texture, tk2dBaseSprite.Anchor anchor)
	{
		if (GetComponent<tk2dSprite>() == null)
			gameObject.AddComponent<tk2dSprite>();
	}
}

// Marks a collider as a UI element (InputManager and BubbleAim look for it on what the ray hits); a tap sends the message the
// editor sets on it.
public class tk2dUIItem : MonoBehaviour
{
	public string SendMessageOnClickMethodName = "OnClick";
}

public class tk2dUIManager : MonoBehaviour
{
	static tk2dUIManager instance;

	public bool InputEnabled = true;

	// The scene's manager, or a new one when the scene has none.
	public static tk2dUIManager Instance {
		get {
			if (instance == null)
				instance = FindObjectOfType<tk2dUIManager>() ?? new GameObject("tk2dUIManager").AddComponent<tk2dUIManager>();
			return instance;
		}
	}
}

public class tk2dUIScrollableArea : MonoBehaviour
{
	public GameObject contentContainer;
	public float ContentLength;

	// Height spanned by the content's children: their positions, widened by their box colliders.
	public float MeasureContentLength()
	{
		if (contentContainer == null)
			return 0;
		float top = float.MinValue, bottom = float.MaxValue;
		foreach (Transform child in contentContainer.transform) {
			BoxCollider box = child.GetComponent<BoxCollider>();
			float half = box != null ? box.size.y * child.localScale.y / 2 : 0;
			top = Math.Max(top, child.localPosition.y + half);
			bottom = Math.Min(bottom, child.localPosition.y - half);
		}
		return top < bottom ? 0 : top - bottom;
	}
}
