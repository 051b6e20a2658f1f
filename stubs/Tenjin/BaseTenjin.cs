// Stand-in for the Tenjin SDK (Tenjin.getInstance, BaseTenjin): sends nothing, logs each event and transaction with its values
// to the console.
using UnityEngine;

public class BaseTenjin : MonoBehaviour
{
    public void SendEvent(string eventName)
    {
        Debug.Log("Tenjin event: " + eventName);
    }

    public void SendEvent(string eventName, string eventValue)
    {
        Debug.Log("Tenjin event: " + eventName + " value=" + eventValue);
    }

    public void Transaction(string productId, string currencyCode, int quantity, double unitPrice, string transactionId,
        string receipt, string signature)
    {
        Debug.Log("Tenjin transaction: productId=" + productId + " currencyCode=" + currencyCode + " quantity=" + quantity +
                  " unitPrice=" + unitPrice + " transactionId=" + transactionId + " receipt=" + receipt + " signature=" + signature);
    }
}

// The SDK's entry: its one instance, on a GameObject kept across scenes (the API key is not checked here).
public static class Tenjin
{
    static BaseTenjin instance;

    public static BaseTenjin getInstance(string apiKey)
    {
        if (instance == null)
        {
            var holder = new GameObject("Tenjin SDK");
            Object.DontDestroyOnLoad(holder);
            instance = holder.AddComponent<BaseTenjin>();
        }
        return instance;
    }
}
