// Stand-in for Unity's UnityEngine.U2D.SpriteAtlas (engine not available here): atlas images are not shipped, so each sprite is blank.
using UnityEngine;

namespace UnityEngine.U2D
{
	public class SpriteAtlas : Object
	{
		// The stand-in's blank sprite, named as asked.
		public Sprite GetSprite(string name)
		{
			Sprite sprite = Placeholders.BlankSprite();
			sprite.name = name;
			return sprite;
		}
	}
}
