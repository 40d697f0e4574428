// Stand-in for the Tenjin attribution SDK (Tenjin, BaseTenjin). Not the SDK's code: no
// attribution server here, each call is logged.
using UnityEngine;

public static class Tenjin
{
    public static BaseTenjin getInstance(string apiKey) => new BaseTenjin();
}

public class BaseTenjin
{
    public void Connect() => Debug.Log("[Tenjin] Connect");

    public void Transaction(string productId, string currencyCode, int quantity, double unitPrice, string transactionId, string receipt, string signature) =>
        Debug.Log("[Tenjin] Transaction " + productId + " " + currencyCode + " " + quantity + " " + unitPrice);
}
