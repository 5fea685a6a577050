/*
 * Sells four consumable ruby packs through Unity IAP and credits the player when the store
 * confirms a purchase. Awake publishes the component as the static Instance, and Start begins
 * store initialization. OnInitialized then stores the controller and the extension provider that
 * every purchase needs. A Buy method passes its product ID to BuyProductID, which starts an
 * asynchronous purchase, and the store later answers through ProcessPurchase or OnPurchaseFailed.
 * ProcessPurchase adds rubies through the UserManager on the same GameObject and saves.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using System;

public class IAPmanager : MonoBehaviour,IStoreListener
{
    // General product identifiers for the consumable products.
    // Use these handles in the code to reference which product to purchase. Also use these values 
    // when defining the Product Identifiers on the store.

    //중계인
    private IStoreController m_StoreController;          // The Unity Purchasing system.
    private IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

    /// <summary>
    /// These strings must match the product IDs defined in the store. They are static and writable,
    /// so changing them before InitializePurchasing changes which products get registered.
    /// </summary>
    public static string PRODUCT_Ruby_1100 = "ruby_1100";
    public static string PRODUCT_Ruby_5500 = "ruby_5500";
    public static string PRODUCT_Ruby_11000 = "ruby_11000";
    public static string PRODUCT_Ruby_33000 = "ruby_33000";
    public static string kProductIDSubscription = "subscription";


    //상점 인스턴스
    public static IAPmanager Instance { get; set; }

    public void Awake()
    {
        // If several instances exist, Instance points at whichever ran Awake most recently.
        Instance = this;

    }

    // Use this for initialization
    void Start()
    {
        // If we haven't set up the Unity Purchasing reference
        if (m_StoreController == null)
        {
            // Begin to configure our connection to Purchasing
            InitializePurchasing();

        }

    }

    /// <summary>
    /// The IsInitialized guard makes a call after success do nothing, but a repeat call before
    /// OnInitialized arrives starts another initialization. Only the four ruby IDs are registered,
    /// so only they can be found by BuyProductID.
    /// </summary>
    public void InitializePurchasing()
    {
        if (IsInitialized())
        {
            return;
        }
        //구매 모듈 초기화
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        builder.AddProduct(PRODUCT_Ruby_1100, ProductType.Consumable);
        builder.AddProduct(PRODUCT_Ruby_5500, ProductType.Consumable);
        builder.AddProduct(PRODUCT_Ruby_11000, ProductType.Consumable);
        builder.AddProduct(PRODUCT_Ruby_33000, ProductType.Consumable);
        //유니티 구매 초기화(초기화 실패 OR 초기화 성공 할 수 있음)
        UnityPurchasing.Initialize(this, builder);
    }






    /// <summary>
    /// True only after OnInitialized has stored both references. OnInitializeFailed leaves them
    /// null, so purchases keep being refused.
    /// </summary>
    private bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public void Buy_Ruby_1100()
    {
        // Buy the consumable product using its general identifier. Expect a response either 
        // through ProcessPurchase or OnPurchaseFailed asynchronously.
        BuyProductID(PRODUCT_Ruby_1100);
    }

    public void Buy_Ruby_5500()
    {
        // Buy the consumable product using its general identifier. Expect a response either 
        // through ProcessPurchase or OnPurchaseFailed asynchronously.
        BuyProductID(PRODUCT_Ruby_5500);
    }

    public void Buy_Ruby_11000()
    {
        // Buy the consumable product using its general identifier. Expect a response either 
        // through ProcessPurchase or OnPurchaseFailed asynchronously.
        BuyProductID(PRODUCT_Ruby_11000);
    }

    public void Buy_Ruby_33000()
    {
        // Buy the consumable product using its general identifier. Expect a response either 
        // through ProcessPurchase or OnPurchaseFailed asynchronously.
        BuyProductID(PRODUCT_Ruby_33000);
    }


    /// <summary>
    /// Only logs when the store is not ready or the product is unknown or unavailable on this
    /// device. Otherwise the outcome arrives later through the store callbacks, not as a return
    /// value.
    /// </summary>
    void BuyProductID(string productId)
    {
        // If Purchasing has been initialized ...
        if (IsInitialized())
        {
            // ... look up the Product reference with the general product identifier and the Purchasing 
            // system's products collection.
            Product product = m_StoreController.products.WithID(productId);

            // If the look up found a product for this device's store and that product is ready to be sold ... 
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                // ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed 
                // asynchronously.
                m_StoreController.InitiatePurchase(product);
            }
            // Otherwise ...
            else
            {
                // ... report the product look-up failure situation  
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        // Otherwise ...
        else
        {
            // ... report the fact Purchasing has not succeeded initializing yet. Consider waiting longer or 
            // retrying initiailization.
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }

    /// <summary>
    /// Unity IAP calls this after a successful Initialize, and from then on IsInitialized is true.
    /// </summary>
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("OnInitialized: PASS");
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;
    }

    //초기화가 실패할 경우 실행
    public void OnInitializeFailed(InitializationFailureReason error)
    {

        // Only logs; nothing retries initialization.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }



    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // Compares the purchased ID ordinally against the known IDs and credits 10, 55, 115 or 350
        // rubies respectively. The subscription and unknown branches only log.
        if (String.Equals(args.purchasedProduct.definition.id, PRODUCT_Ruby_1100, StringComparison.Ordinal))
        {
            Debug.Log("잘됨1100결제");
            // Rubies go straight onto P_info of the UserManager found on this GameObject. A
            // missing component makes this throw a NullReferenceException.
            gameObject.GetComponent<UserManager>().P_info.Ruby += 10;
        }
        else if (String.Equals(args.purchasedProduct.definition.id, PRODUCT_Ruby_5500, StringComparison.Ordinal))
        {

            Debug.Log("5500 결제 잘됨");
            gameObject.GetComponent<UserManager>().P_info.Ruby += 55;
        }

        else if (String.Equals(args.purchasedProduct.definition.id, PRODUCT_Ruby_11000, StringComparison.Ordinal))
        {

            gameObject.GetComponent<UserManager>().P_info.Ruby += 115;
            Debug.Log("11000 결제 잘됨");
        }
        else if (String.Equals(args.purchasedProduct.definition.id, PRODUCT_Ruby_33000, StringComparison.Ordinal))
        {
            gameObject.GetComponent<UserManager>().P_info.Ruby += 350;
            Debug.Log("33000 잘됨");

        }
        // Or ... a subscription product has been purchased by this user.
        else if (String.Equals(args.purchasedProduct.definition.id, kProductIDSubscription, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

        }
        // Or ... an unknown product has been purchased by this user.
        else
        {
            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
        }

        // Saves after every processed purchase, including unrecognized ones, so the ruby change is
        // stored before the purchase is reported finished. Returning Complete tells Unity IAP the
        // purchase is done, so it is not delivered again on a later launch.
        gameObject.GetComponent<UserManager>().Save_Data();
        // Return a flag indicating whether this product has completely been received, or if the application needs 
        // to be reminded of this purchase at next app launch.
        return PurchaseProcessingResult.Complete;
    }


    //상품 구매 '실패'신호
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
        // this reason with the user to guide their troubleshooting actions.
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }
}
