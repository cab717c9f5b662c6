// Stand-in for the BxAds ad service: it shows no ad.
using System.Collections.Generic;
using UnityEngine;

public interface IBXListener
{
    void onAdLoadClosed();
    void onAdWinClosed();
    void onAdLoseClosed();
    void onAdExitClosed();
}

public class BxAds
{
    public delegate void RewardedAdHandler(int idReward);

    static readonly BxAds s_instance = new BxAds();

    readonly List<IBXListener> m_listeners = new List<IBXListener>();
    RewardedAdHandler m_rewardedAdSuccess;

    BxAds()
    {
    }

    public static BxAds GetInstance()
    {
        return s_instance;
    }

    public void AddListener(IBXListener listener)
    {
        RemoveDestroyed();
        if (listener != null && !m_listeners.Contains(listener))
        {
            m_listeners.Add(listener);
        }
    }

    // No exit ad: each listener hears at once that it closed.
    public void OnExitGame()
    {
        RemoveDestroyed();
        foreach (IBXListener listener in m_listeners.ToArray())
        {
            listener.onAdExitClosed();
        }
    }

    public void EnterGame()
    {
        Debug.Log("BxAds: entering the game, no ad");
    }

    public void OnPurchaseCompleted()
    {
        Debug.Log("BxAds: purchase completed");
    }

    public void setOnRewardedAdSuccess(RewardedAdHandler handler)
    {
        m_rewardedAdSuccess = handler;
    }

    // No ad to watch: the reward counts as watched at once.
    public void OnShowRewardedAd(int id, string title, string message)
    {
        Debug.Log("BxAds: " + title + " " + message);
        if (m_rewardedAdSuccess != null)
        {
            m_rewardedAdSuccess(id);
        }
    }

    // Listeners that are destroyed game objects' components hear nothing more.
    void RemoveDestroyed()
    {
        m_listeners.RemoveAll(l => l is UnityEngine.Object && (UnityEngine.Object)l == null);
    }
}
