/*
 * Connects the game to Unity IAP. Awake registers the product IDs from the inspector arrays and
 * starts initialization, after which the store calls OnInitialized or OnInitializeFailed. Buy
 * methods store the purchase kind in ItemId and the array index in currentProductIndex before
 * starting a purchase. ProcessPurchase later uses both to route the result to the revive,
 * ad-removal or subscription handler. Purchase state is shared through Globals flags and shown by
 * swapping button sprites between index 0 and 1 of arrays in Link.Data_, enabling or disabling the
 * buttons to match.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class PurchaseManager : MonoBehaviour, IStoreListener {
	/// <summary>
	/// Purchase kind set by the last Buy call; ProcessPurchase compares it against exactly these
	/// strings.
	/// </summary>
	private string ItemId;
	public GameObject[] BuyButton;
	public GameObject MenuBuyButton;
	public GameObject[] ShopOpenButton;
	/// <summary>
	/// These static events let other scripts react to each kind of successful or failed purchase;
	/// each is raised before this class does its own handling.
	/// </summary>
	public delegate void OnSuccessConsumable(PurchaseEventArgs args);
	public static event OnSuccessConsumable OnPurchaseConsumable;

	public delegate void OnSuccessNonConsumable(PurchaseEventArgs args);
	public static event OnSuccessNonConsumable OnPurchaseNonConsumable;

	public delegate void OnSuccessSubscription(PurchaseEventArgs args);
	public static event OnSuccessSubscription OnPurchaseSubscription;

	public delegate void OnFailedPurchase(Product product,PurchaseFailureReason failureReason);
	public static event OnFailedPurchase PurchaseFailed;

	/// <summary>
	/// Set only in OnInitialized, so CheckBuyState, which reads them, works only after
	/// initialization has succeeded.
	/// </summary>
	static IStoreController m_StoreController;
	static IExtensionProvider m_StoreExtensionProvider;

	/// <summary>
	/// Index into the array that matches ItemId; ProcessPurchase and the success handlers read it,
	/// so it must still refer to the product being processed.
	/// </summary>
	int currentProductIndex;

	[Tooltip("Не многоразовые товары. Больше подходит для отключения рекламы и т.п.")]
	public string[] NC_PRODUCTS;
	[Tooltip("Многоразовые товары. Больше подходит для покупки игровой валюты и т.п.")]
	public string[] C_PRODUCTS;
	[Tooltip("Подписки (месячные, недельные, годовые)")]
	public string[] SUB_PRODUCTS;


	/// <summary>
	/// Four slots, filled in OnInitialized in the order of the four fixed product IDs read there;
	/// both public Text arrays also need at least four entries.
	/// </summary>
	string[] PriceText = new string[4];
	string[] DescriptionText = new string[4];
	public Text[] ButtonBuyTitle_Text = new Text[4];
	public Text[] ButtonBuyPrice_Text = new Text[4];

	void Awake()
	{
		InitializePurchasing ();
	}
	void Start () {
		
	}

	/// <summary>
	/// True when the store holds a receipt for the product; unknown IDs give false.
	/// </summary>
	public static bool CheckBuyState(string id)
	{
		Product prod = m_StoreController.products.WithID(id);
		if (prod != null)
		{
			if (prod.hasReceipt == true)
			{				
				return true;
			}
			else
			{  				
				return(false);
			}
		}
		else
		{ 
			return(false);
		}
	}

	/// <summary>
	/// SUB_PRODUCTS must hold at least two IDs because indices 0 and 1 are read directly; the other
	/// two arrays may be empty.
	/// </summary>
	public void InitializePurchasing()
	{
		var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
		//ВСЕ ID должны быть в консоли разработчика, иначе будет ошибка

		foreach (string product in C_PRODUCTS){
			builder.AddProduct (product, ProductType.Consumable);
		}
		foreach (string product in NC_PRODUCTS){
			builder.AddProduct (product, ProductType.NonConsumable);
		}
		builder.AddProduct (SUB_PRODUCTS[0], ProductType.Subscription);
		builder.AddProduct (SUB_PRODUCTS[1], ProductType.Subscription);

		// Initialization is asynchronous: until OnInitialized runs, IsInitialized is false and buy
		// requests do nothing.
		UnityPurchasing.Initialize(this, builder);
	}
	private bool IsInitialized()
	{
		return m_StoreController != null && m_StoreExtensionProvider != null;
	}
	public void BuyConsumable(int index)
	{
		ItemId = "consumable"; //задаем тип покупки
		currentProductIndex = index; //выбираем элемент массива, на который нажали
		BuyProductID(C_PRODUCTS[index]); //запускаем функцию покупки
	}
	public void BuyNonConsumable(int index)
	{
		ItemId = "nonconsumable"; //задаем тип покупки
		currentProductIndex = index; //выбираем элемент массива, на который нажали
		BuyProductID(NC_PRODUCTS[index]); //запускаем функцию покупки
	}
	public void BuySubscription0()
	{
		ItemId = "subscription"; //задаем тип покупки
		currentProductIndex = 0; //выбираем элемент массива, на который нажали
		BuyProductID(SUB_PRODUCTS[0]); //запускаем функцию покупки
	}
	public void BuySubscription1()
	{
		ItemId = "subscription"; //задаем тип покупки
		currentProductIndex = 1; //выбираем элемент массива, на который нажали
		BuyProductID(SUB_PRODUCTS[1]); //запускаем функцию покупки
	}
	/// <summary>
	/// A product that is missing or not available for purchase is reported through OnPurchaseFailed
	/// with ProductUnavailable, and the product passed there may be null.
	/// </summary>
	private void BuyProductID(string productId)
	{
		if (IsInitialized()) 
		{
			Product product = m_StoreController.products.WithID(productId);
			if (product != null && product.availableToPurchase) {
				Debug.Log (string.Format("Purchasing product asychronously: '{0}'", product.definition.id));				
				m_StoreController.InitiatePurchase(product);
			} else {
				Debug.Log ("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
				OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
			}
		}
	}
	/// <summary>
	/// UpdateShopButtons runs first and sets NoAdd_Week and NoAdd_Forever from receipts, so the
	/// NoAdd calculation below uses those values.
	/// </summary>
	public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
	{
		Debug.Log ("OnInitialized: PASS");
		m_StoreController = controller;
		m_StoreExtensionProvider = extensions;

		UpdateShopButtons ();

		// NoAdd becomes 1 when any of the three flags is 1 and 0 when all three are 0; any other
		// combination leaves it unchanged.
		if (Globals.NoAdd_Forever == 1 || Globals.NoAdd_Month == 1 || Globals.NoAdd_Week == 1) {
			Globals.NoAdd = 1;
		} else if (Globals.NoAdd_Forever == 0 && Globals.NoAdd_Month == 0 && Globals.NoAdd_Week == 0) {
			Globals.NoAdd = 0;
		}

		// Titles and prices come from store metadata for four fixed IDs, and each must be
		// registered in the builder, or there is no product to read metadata from.
		DescriptionText[0] = m_StoreController.products.WithID("one_more_life").metadata.localizedTitle;
		DescriptionText[1] = m_StoreController.products.WithID("subscription_1w_no_ads").metadata.localizedTitle;
		DescriptionText[2] = m_StoreController.products.WithID("subscription_1m_no_ads").metadata.localizedTitle;
		DescriptionText[3] = m_StoreController.products.WithID("complete_game_no_ads").metadata.localizedTitle;

		PriceText[0] = m_StoreController.products.WithID("one_more_life").metadata.localizedPriceString;
		PriceText[1] = m_StoreController.products.WithID("subscription_1w_no_ads").metadata.localizedPriceString;
		PriceText[2] = m_StoreController.products.WithID("subscription_1m_no_ads").metadata.localizedPriceString;
		PriceText[3] = m_StoreController.products.WithID("complete_game_no_ads").metadata.localizedPriceString;

		for (int i = 0; i<4; i++) {
			ButtonBuyTitle_Text [i].text = DescriptionText[i];
			ButtonBuyPrice_Text [i].text = PriceText[i];
		}
	}



	public void OnInitializeFailed(InitializationFailureReason error)
	{
		Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
	}
	/// <summary>
	/// Routes by ItemId and checks the purchased ID against the stored index; for example, after
	/// BuyNonConsumable(0) only NC_PRODUCTS[0] reaches OnSuccessNC, and anything else is only
	/// logged. Complete is returned in every case, so the store treats the transaction as finished.
	/// </summary>
	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
	{
		if (ItemId == "consumable" && C_PRODUCTS.Length > 0 && String.Equals (args.purchasedProduct.definition.id, C_PRODUCTS [currentProductIndex], StringComparison.Ordinal)) {
			OnSuccessC (args);			
		} else if (ItemId == "nonconsumable" && NC_PRODUCTS.Length > 0 && String.Equals (args.purchasedProduct.definition.id, NC_PRODUCTS [currentProductIndex], StringComparison.Ordinal)) {
			OnSuccessNC (args);			
		} else if (ItemId == "subscription" && SUB_PRODUCTS.Length > 0 && String.Equals (args.purchasedProduct.definition.id, SUB_PRODUCTS [currentProductIndex], StringComparison.Ordinal)) {
			OnSuccessSub (args);			
		} else {
			Debug.Log (string.Format ("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
		}
		return PurchaseProcessingResult.Complete;
	}
	/// <summary>
	/// A consumable purchase resumes play. It hides the game-over menu, fades music in when Music
	/// is on, clears OnMenu, starts the revive coroutines on Game and re-enables the pause button.
	/// </summary>
	protected virtual void OnSuccessC(PurchaseEventArgs args)
	{
		if (OnPurchaseConsumable != null)
		{
			OnPurchaseConsumable(args);
		}
		Debug.Log (C_PRODUCTS[currentProductIndex] + " Buyed!");

		Link.CanvasUI_.GameOverAnim.SetTrigger ("GameOverMenuOut");		
		if (Globals.Music == 1) {
			// Coroutines started by string need methods with these exact names on the Game
			// component.
			Link.Game_.StartCoroutine ("MusicFadeIn", 1);
		}
		Globals.OnMenu = false;
		Link.Game_.StartCoroutine ("ReviveFloorDownCor");
		Link.Game_.StartCoroutine ("FloorUpCor");
		Link.CanvasUI_.PauseButton.interactable = true;
	}
	/// <summary>
	/// NoAdd is written to PlayerPrefs, so Globals.LoadGame restores it on the next launch. Every
	/// shop button switches to its index 1 sprite and stops accepting clicks, and
	/// AddTetrProbability is set to 0.
	/// </summary>
	protected virtual void OnSuccessNC(PurchaseEventArgs args)
	{
		if (OnPurchaseNonConsumable != null)
		{
			OnPurchaseNonConsumable(args);
		}
		Debug.Log ( NC_PRODUCTS[currentProductIndex] + " Buyed!");

		Globals.NoAdd = 1;
		PlayerPrefs.SetInt ("NoAdd", Globals.NoAdd);
		Globals.NoAdd_Forever = 1;

		for (int i = 0; i < BuyButton.Length; i++) {
			BuyButton [i].GetComponent<Image> ().sprite = Link.Data_.ButtonImage [1];
			BuyButton [i].GetComponent<Button> ().enabled = false;
		}
		for (int i = 0; i < ShopOpenButton.Length; i++) {
			ShopOpenButton [i].GetComponent<Image> ().sprite = Link.Data_.ButtonShopEnter [1];
			ShopOpenButton [i].GetComponent<Button> ().enabled = false;
		}
		MenuBuyButton.GetComponent<Image> ().sprite = Link.Data_.ButtonShopEnterLong [1];
		MenuBuyButton.GetComponent<Button> ().enabled = false;

		Globals.AddTetrProbability = 0;
	}
	/// <summary>
	/// The week and month subscriptions both disable the first two BuyButtons. Nothing is written
	/// to PlayerPrefs, so after a restart their state comes back from store receipts in
	/// UpdateShopButtons. Any other subscription ID only raises the event and resets
	/// AddTetrProbability.
	/// </summary>
	protected virtual void OnSuccessSub(PurchaseEventArgs args)
	{
		if (OnPurchaseSubscription != null)
		{
			OnPurchaseSubscription(args);
		}
		Debug.Log (SUB_PRODUCTS[currentProductIndex] + " Buyed!");

		if (args.purchasedProduct.definition.id == "subscription_1w_no_ads") {
			Globals.NoAdd_Week = 1;
			Globals.NoAdd = 1;

			BuyButton [0].GetComponent<Image> ().sprite = Link.Data_.ButtonImage [1];
			BuyButton [0].GetComponent<Button> ().enabled = false;

			BuyButton [1].GetComponent<Image> ().sprite = Link.Data_.ButtonImage [1];
			BuyButton [1].GetComponent<Button> ().enabled = false;

		
		} else if (args.purchasedProduct.definition.id == "subscription_1m_no_ads") {
			Globals.NoAdd_Month = 1;
			Globals.NoAdd = 1;

			BuyButton [1].GetComponent<Image> ().sprite = Link.Data_.ButtonImage [1];
			BuyButton [1].GetComponent<Button> ().enabled = false;
	
			BuyButton [0].GetComponent<Image> ().sprite = Link.Data_.ButtonImage [1];
			BuyButton [0].GetComponent<Button> ().enabled = false;


		}
	
		Globals.AddTetrProbability = 0;
	}
	/// <summary>
	/// Raises PurchaseFailed, then logs the store-specific ID, or the text null when BuyProductID
	/// passed no product.
	/// </summary>
	protected virtual void OnFailedP(Product product, PurchaseFailureReason failureReason)
	{
		if (PurchaseFailed != null)
		{
			PurchaseFailed(product, failureReason);
		}
		Debug.Log (string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product != null ? product.definition.storeSpecificId : "null", failureReason));
	}
	/// <summary>
	/// Store callback for failed purchases, also called directly by BuyProductID.
	/// </summary>
	public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
	{
		OnFailedP(product, failureReason);
	}

	/// <summary>
	/// Derives button state from receipts. The second check runs after the first, so its branch
	/// sets the final look of every BuyButton, including the first two. A NoAdd of 1, such as one
	/// restored from PlayerPrefs, counts the same as a receipt for the full purchase.
	/// </summary>
	public void UpdateShopButtons()
	{
		//ПРИ ПОКУПКЕ ПИСАТЬ В ЭТУ ПЕРЕМЕННУЮ
		if (CheckBuyState ("subscription_1w_no_ads") || CheckBuyState ("subscription_1m_no_ads")) {			
			Globals.NoAdd_Week = 1;

			BuyButton [0].GetComponent<Image> ().sprite = Link.Data_.ButtonImage [1];
			BuyButton [0].GetComponent<Button> ().enabled = false;

			BuyButton [1].GetComponent<Image> ().sprite = Link.Data_.ButtonImage [1];
			BuyButton [1].GetComponent<Button> ().enabled = false;
			
		} else {		
			Globals.NoAdd_Week = 0;

			BuyButton [0].GetComponent<Image> ().sprite = Link.Data_.ButtonImage [0];
			BuyButton [0].GetComponent<Button> ().enabled = true;

			BuyButton [1].GetComponent<Image> ().sprite = Link.Data_.ButtonImage [0];
			BuyButton [1].GetComponent<Button> ().enabled = true;
		}

		if (CheckBuyState ("complete_game_no_ads" ) || Globals.NoAdd == 1) {
			Globals.NoAdd_Forever = 1;

			for (int i = 0; i < ShopOpenButton.Length; i++) {
				ShopOpenButton [i].GetComponent<Image> ().sprite = Link.Data_.ButtonShopEnter [1];
				ShopOpenButton [i].GetComponent<Button> ().enabled = false;
			}
			for (int i = 0; i < BuyButton.Length; i++) {
				BuyButton [i].GetComponent<Image> ().sprite = Link.Data_.ButtonImage [1];
				BuyButton [i].GetComponent<Button> ().enabled = false;
			}
			MenuBuyButton.GetComponent<Image> ().sprite = Link.Data_.ButtonShopEnterLong [1];
			MenuBuyButton.GetComponent<Button> ().enabled = false;
		} else {
			// With no full purchase and no saved NoAdd, both NoAdd_Forever and NoAdd are cleared
			// and every shop button becomes clickable again.
			Globals.NoAdd_Forever = 0;
			Globals.NoAdd = 0;
			for (int i = 0; i < ShopOpenButton.Length; i++) {
				ShopOpenButton [i].GetComponent<Image> ().sprite = Link.Data_.ButtonShopEnter [0];
				ShopOpenButton [i].GetComponent<Button> ().enabled = true;
			}
			for (int i = 0; i < BuyButton.Length; i++) {
				BuyButton [i].GetComponent<Image> ().sprite = Link.Data_.ButtonImage [0];
				BuyButton [i].GetComponent<Button> ().enabled = true;
			}
			MenuBuyButton.GetComponent<Image> ().sprite = Link.Data_.ButtonShopEnterLong [0];
			MenuBuyButton.GetComponent<Button> ().enabled = true;
		}
	
	}
}
