using UnityEngine;
using UnityEngine.UI;

namespace CoreFramework
{
	/// <summary>
	/// An image whose picture is a resource got through the ResourceDownloaderService
	/// </summary>
	public class ImageDownloadComponent : MonoBehaviour
	{
		[SerializeField]
		private Image m_image = null;

		public void Initialise(string pictureID)
		{
			GlobalDirector.Service<ResourceDownloaderService>().RequestNewSprite(pictureID, (Sprite sprite) =>
			{
				if (m_image != null && sprite != null)
				{
					m_image.sprite = sprite;
				}
			});
		}
	}
}
