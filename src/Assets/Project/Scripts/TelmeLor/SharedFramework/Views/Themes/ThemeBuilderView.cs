/*
 * Builds a sticker for a theme layout from StickerData and places it under the sticker holder at
 * the data's position.
 */
using UnityEngine;
using UnityEngine.UI;

namespace TelmeLor
{
    public class ThemeBuilderView : MonoBehaviour
    {
        private const string k_stickerImagePath = "Images/Stickers/";
        private const string k_stickerPrefab = "Prefabs/Sticker";

        [SerializeField] public Image m_image;
        [SerializeField] public GameObject m_stickerHolder;
        [SerializeField] public string m_themeTitle = string.Empty;
        [SerializeField] public int m_themeIndex;
        [SerializeField] public int m_unlockValue;
        [SerializeField] public Color m_themeButtonColour;

        private StickerFactory m_stickerFactory;
        
		public void CreateSticker(StickerData stickerData)
		{
            // Each call makes a new StickerFactory, and the field keeps only the latest one.
            m_stickerFactory = new StickerFactory();
            StickerController stickerController = m_stickerFactory.CreateSticker(stickerData.m_name);
			stickerController.m_stickerView.transform.SetParent(m_stickerHolder.transform, false);
			stickerController.m_stickerView.m_image.gameObject.SetActive(true);
			// Sizes the image to its sprite's pixel rect, so the factory must have set a sprite.
			stickerController.m_stickerView.m_image.rectTransform.sizeDelta = new Vector2(stickerController.m_stickerView.m_image.sprite.rect.width, stickerController.m_stickerView.m_image.sprite.rect.height);
			stickerController.m_stickerView.m_icon.gameObject.SetActive(false);
			stickerController.m_stickerView.gameObject.name = stickerData.m_name;
			// Sets the local position, which stays relative to the holder because SetParent kept
			// local values.
			stickerController.m_stickerView.transform.localPosition = stickerData.m_position;
        }
    }
}
