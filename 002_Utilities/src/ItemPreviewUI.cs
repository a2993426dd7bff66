using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Store preview of one product: its title and pictures, its price once the store has sent it, and
/// a buy button. With the product id "RestorePurchases" it offers to restore earlier purchases
/// instead. The screen registers itself with the PurchaseManager when it gets InitGUI, and shows
/// each answer the PurchaseManager forwards to it in its message text.
/// </summary>
[AddComponentMenu("UI/ItemPreviewUI")]
public class ItemPreviewUI : BaseUI {
	// Set by the screen that opens the preview, before it is pushed.
	public string productId;
	public string itemTitle;
	public ItemPackImage[] itemImages = new ItemPackImage[0];

	public Text titleText;
	public Text priceText;
	public Text messageText;
	// The picture slots; slots past the end of itemImages are hidden.
	public Image[] previewImages = new Image[0];
	public GameObject buyButton;
	public GameObject restoreButton;

	private const string RESTOREPURCHASES = "RestorePurchases";

	private PurchaseManager purchaseManager;
	private bool productReceived;

	void Update() {
		if(Input.GetKeyUp(KeyCode.Escape)) {
			OnBack();
		}
	}

	/// <summary>
	/// Sent by PushGUI once productId, itemTitle and itemImages have been copied into this screen.
	/// </summary>
	public void InitGUI() {
		titleText.text = itemTitle;
		priceText.text = "";
		for(int i = 0; i < previewImages.Length; i++) {
			bool hasImage = i < itemImages.Length && itemImages[i] != null;
			if(hasImage) {
				previewImages[i].sprite = itemImages[i].image;
			}
			previewImages[i].gameObject.SetActive(hasImage);
		}
		buyButton.SetActive(false);
		restoreButton.SetActive(false);

		GameObject puObject = GameObject.Find("/PurchaseManager");
		if(!puObject) {
			print("Warning: PurchaseManager not found");
			messageText.text = "The store is not available.";
			return;
		}
		purchaseManager = puObject.GetComponent<PurchaseManager>();
		// The answers to the requests below come back to this object by message.
		purchaseManager.SetCallback(gameObject);

		if(productId == RESTOREPURCHASES) {
			messageText.text = "Restore the items you have bought before.";
			restoreButton.SetActive(true);
		}
		else if(purchaseManager.IsPurchased(productId)) {
			messageText.text = "You already own this item.";
		}
		else if(!purchaseManager.CanMakePayments()) {
			messageText.text = purchaseManager.CanMakePaymentsError();
		}
		else {
			messageText.text = "Loading...";
			purchaseManager.RequestProductData(productId);
		}
	}

	public void OnBuy() {
		if(!purchaseManager || !productReceived) {
			return;
		}
		buyButton.SetActive(false);
		messageText.text = "Purchasing...";
		purchaseManager.PurchaseProduct(productId);
	}

	public void OnRestore() {
		if(!purchaseManager) {
			return;
		}
		restoreButton.SetActive(false);
		messageText.text = "Restoring purchases...";
		purchaseManager.RestorePurchases();
	}

	public void OnBack() {
		PopGUI();
	}

	public void ProductDataReceived(IAPComboProduct product) {
		productReceived = true;
		priceText.text = product.price;
		messageText.text = "";
		buyButton.SetActive(true);
	}

	public void ProductDataFailed(string error) {
		messageText.text = error;
	}

	public void ProductDataUnavailable(string id) {
		messageText.text = "This item is not available in the store.";
	}

	/// <summary>
	/// The buy button comes back so the purchase can be tried again.
	/// </summary>
	public void PurchaseFailed(string error) {
		messageText.text = "Purchase failed: " + error;
		buyButton.SetActive(productReceived);
	}

	public void PurchaseCancelled(string error) {
		messageText.text = "Purchase cancelled.";
		buyButton.SetActive(productReceived);
	}

	public void PurchaseSuccess(string id) {
		messageText.text = "Thank you for your purchase!";
		buyButton.SetActive(false);
	}

	public void RestorePurchasesFailed(string error) {
		messageText.text = "Restore failed: " + error;
		restoreButton.SetActive(true);
	}

	public void RestorePurchasesSuccess() {
		messageText.text = "Your purchases have been restored.";
		restoreButton.SetActive(false);
	}
}
