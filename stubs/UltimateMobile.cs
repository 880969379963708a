// Stand-in for the Ultimate Mobile plug-in's game services and in-app billing. The game services
// log what they are asked. Billing answers unpaid: a purchase fails and no product is owned,
// unless a test's own call has marked the product paid.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SA.Common.Pattern
{
    public class Singleton<T> where T : new()
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null) instance = new T();
                return instance;
            }
        }
    }
}

public class UM_GameServiceManager : SA.Common.Pattern.Singleton<UM_GameServiceManager>
{
    public void Connect()
    {
        Debug.Log("GameService: connect");
    }

    public void SubmitScore(string leaderboardId, long score)
    {
        Debug.Log("GameService: submit score " + score + " to " + leaderboardId);
    }

    public void UnlockAchievement(string achievementId)
    {
        Debug.Log("GameService: unlock achievement " + achievementId);
    }

    public void ShowLeaderBoardsUI()
    {
        Debug.Log("GameService: show leaderboards");
    }

    public void ShowAchievementsUI()
    {
        Debug.Log("GameService: show achievements");
    }
}

public class UM_BaseResult
{
    public bool IsSucceeded;
}

public class UM_InAppProduct
{
    public string id;
}

public class UM_PurchaseResult : UM_BaseResult
{
    public bool isSuccess { get { return IsSucceeded; } }
    public UM_InAppProduct product;
}

public class UM_InAppPurchaseManager
{
    private static UM_InAppPurchaseManager client = new UM_InAppPurchaseManager();
    private readonly HashSet<string> paid = new HashSet<string>();

    public static UM_InAppPurchaseManager Client { get { return client; } }

#pragma warning disable 67 // the game listens; nothing here restores transactions
    public event Action<UM_BaseResult> OnRestoreFinished;
#pragma warning restore 67
    public event Action<UM_PurchaseResult> OnPurchaseFinished;

    internal static void ResetStandIn()
    {
        client = new UM_InAppPurchaseManager();
    }

    // For tests only: what the store would answer once the player has paid for the product.
    public void MarkPaidForTest(string productId)
    {
        paid.Add(productId);
    }

    public void Connect()
    {
        Debug.Log("Billing: connect");
    }

    public void Purchase(string productId)
    {
        bool isPaid = paid.Contains(productId);
        Debug.Log("Billing: purchase " + productId + (isPaid ? " paid" : " not paid"));
        UM_PurchaseResult result = new UM_PurchaseResult();
        result.IsSucceeded = isPaid;
        result.product = new UM_InAppProduct();
        result.product.id = productId;
        OnPurchaseFinished?.Invoke(result);
    }

    public bool IsProductPurchased(string productId)
    {
        return paid.Contains(productId);
    }
}
