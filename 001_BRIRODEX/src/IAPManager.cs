using UnityEngine;
using System;

/// <summary>
/// In-app purchases of time gem packs, through the platform's app store; sits on the
/// ServerController object.
/// </summary>
public class IAPManager : MonoBehaviour
{
	public enum purchaseResult
	{
		SUCCESS,
		FAILED
	}

	/// <summary>
	/// The store's localized price for the product, empty until the store has it.
	/// </summary>
	public string GetPrice(string productId)
	{
		return AppStore.GetPrice(productId);
	}

	/// <summary>
	/// Asks the store to buy the product; onResult gets SUCCESS only when the store confirms the
	/// payment.
	/// </summary>
	public void PurchaseProduct(string productId, Action<purchaseResult> onResult)
	{
		AppStore.Purchase(productId, delegate(bool paid)
		{
			Debug.Log("Purchase of " + productId + (paid ? " succeeded" : " failed"));
			if (onResult != null)
			{
				onResult(paid ? purchaseResult.SUCCESS : purchaseResult.FAILED);
			}
		});
	}
}
