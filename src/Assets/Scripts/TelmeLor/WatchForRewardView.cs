/*
 * Offers a rewarded ad for a configurable reward. A completed ad deposits m_amount of m_rewardID
 * in the bank, queues a popup and reports true through OnAdWatched. Any failure, including having
 * no ad service, reports false and deposits nothing.
 */
using System;
using CoreFramework;
using FrameworkOverlay;
using TMPro;
using UnityEngine;

namespace TelmeLor
{
  public sealed class WatchForRewardView : MonoBehaviour 
  {
    public Action<bool> OnAdWatched;
    
#pragma warning disable 649
    [SerializeField] private TextMeshProUGUI m_rewardDisplay;
    [SerializeField] private string m_rewardID = "credits";
    [SerializeField] private int m_amount = 1;
    [SerializeField] private string m_rewardDisplayID = "CreditDisplay";
#pragma warning restore 649
    
    private AdService m_adService;
    private AudioService m_audioService;
    private BankService m_bankService;
    private PopupService m_popupService;
    private MetricsService m_metricsService;
    
    /// <summary>
    /// Set while an ad is pending so that repeat taps are ignored, and cleared in OnWatched.
    /// </summary>
    private bool m_watching;

    private void Awake()
    {
      m_adService = GlobalDirector.Service<AdService>();
      m_audioService = GlobalDirector.Service<AudioService>();
      m_bankService = GlobalDirector.Service<BankService>();
      m_popupService = GlobalDirector.Service<PopupService>();
      m_metricsService = GlobalDirector.Service<MetricsService>();
      
      // The display id is localised and used as a format string, so with an amount of 1 the text
      // shows 1 in place of its first placeholder.
      var rewardText = string.Format(m_rewardDisplayID.Localise(), m_amount);
      m_rewardDisplay.SafeText(rewardText);
    }

    public void OnWatchAd()
    {
      if (!m_watching)
      {
        m_watching = true;
        m_audioService.PlaySFX(AudioIdentifiers.k_buttonPressed);
        
        if (m_adService != null)
        {
          m_adService.ShowRewardedAd(OnWatched);
        }
        else
        {
          // With no ad service, the result is reported at once as a failure, which also clears
          // m_watching.
          OnWatched(false);
        }
      }
    }
    
    private void OnWatched(bool success)
    {
      m_watching = false;

      if (success)
      {
        m_bankService.Deposit(m_rewardID, m_amount);

        var popupView = m_popupService.QueuePopup(PopupIdentifiers.k_popupGameQuestion, true);
        popupView.SetLocalisedHeaderText("VideoComplete");
        popupView.SetLocalisedBodyText(m_rewardDisplayID, m_amount);
        
        OnAdWatched.SafeInvoke(true);
      }
      else
      {
        OnAdWatched.SafeInvoke(false);
      }
    }
  }
}
