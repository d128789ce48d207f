/*
 * Keeps one instance alive across scene loads and turns a pack number into a product request to
 * OpenIAB. The answer arrives later through the OpenIABEventManager events, which only the kept
 * instance subscribes to. A success for a listed product goes on to ZenvirixCMS, and a failure is
 * only logged.
 */
using UnityEngine;
using OnePF;

// Buys the diamond packs through OpenIAB; a paid pack goes to ZenvirixCMS, which grants the diamonds.
public class OpenIABGoogleInappManager : MonoBehaviour {

	public static OpenIABGoogleInappManager activeObject;

	// products for the packs 0..5, as ZenvirixCMS.InAppPurchased names them
	private static readonly string[] products = { "small", "medium", "large", "mega", "giga", "tera" };

	void Awake () {
		if (activeObject != null && activeObject != this) {
			Destroy (gameObject);
			return;
		}
		activeObject = this;
		DontDestroyOnLoad (gameObject);
	}

	void OnEnable () {
		// A copy that destroyed itself in Awake may still get OnEnable, because Destroy waits for
		// the end of the frame; this check keeps it from subscribing, so a purchase is not granted
		// twice.
		if (activeObject == this) {
			OpenIABEventManager.purchaseSucceededEvent += PurchaseSucceeded;
			OpenIABEventManager.purchaseFailedEvent += PurchaseFailed;
		}
	}

	void OnDisable () {
		OpenIABEventManager.purchaseSucceededEvent -= PurchaseSucceeded;
		OpenIABEventManager.purchaseFailedEvent -= PurchaseFailed;
	}

	void OnDestroy () {
		if (activeObject == this) {
			activeObject = null;
		}
	}

	public void MakePurchase (int pack) {
		if (pack < 0 || pack >= products.Length) {
			Debug.Log ("No in-app pack " + pack.ToString());
			return;
		}
		OpenIAB.purchaseProduct (products[pack]);
	}

	private void PurchaseSucceeded (Purchase purchase) {
		if (System.Array.IndexOf (products, purchase.Sku) < 0) {
			Debug.Log ("Purchased an unknown product: " + purchase.Sku);
			return;
		}
		ZenvirixCMS.Instance.InAppPurchased (purchase.Sku);
	}

	private void PurchaseFailed (string error) {
		Debug.Log ("Purchase failed: " + error);
	}
}
