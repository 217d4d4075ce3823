/*
 * Holds the scene references for one puzzle entry and forwards a tap through OnSelected with the
 * button itself. A listener can then read m_puzzleData and m_sticker to tell which puzzle was
 * chosen. The serialized fields are public and are set in the editor.
 */
using System;
using System.Collections.Generic;
using CoreFramework;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace TelmeLor
{
  public sealed class PuzzleButtonView : MonoBehaviour
  {
    public event Action<PuzzleButtonView> OnSelected;

    public void OnTapped()
    {
      OnSelected.SafeInvoke(this);
    }
    
    /// <summary>
    /// Shows the bar, then scales its width by progress and keeps its height. The width used is the
    /// one the bar has when the call is made, so a width of 200 with a progress of 0.5 leaves 100.
    /// </summary>
    public void SetProgress(float progress)
    {
      m_progressBar.SafeSetActive(true);
      m_progressBar.GetComponent<RectTransform>().sizeDelta =
        new Vector2(m_progressBar.GetComponent<RectTransform>().sizeDelta.x * progress, m_progressBar.GetComponent<RectTransform>().sizeDelta.y);
    }

#pragma warning disable 649
    [SerializeField] public TextMeshProUGUI m_name;
    [SerializeField] public TextMeshProUGUI m_size;
    [SerializeField] public TextMeshProUGUI m_time;
    [SerializeField] public List<GameObject> m_difficulty;
    [SerializeField] public Image m_stickerSilhouetteImage;
    [SerializeField] public Image m_puzzleImage;
    [SerializeField] public Transform m_stickerHolderTransform;
    [SerializeField] public GameObject m_playButton;
    [SerializeField] public GameObject m_replayButton;
    [SerializeField] public GameObject m_unlockButton;
    [SerializeField] public GameObject m_backgroundNotStarted;
    [SerializeField] public GameObject m_backgroundNotComplete;
    [SerializeField] public GameObject m_backgroundComplete;
    [SerializeField] public GameObject m_progressBar;
    [SerializeField] public GameObject m_dragAnimHolder;
#pragma warning restore 649

    public LinkPix.PuzzleData m_puzzleData;
    public StickerController m_sticker;
  }
}
