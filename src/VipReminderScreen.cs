/*
 * Subscription prompt screen. Each time it is shown, it fills the VipAccess price from IAPManager,
 * or the default price when none is returned, into the button subtext and the description. The
 * start button shows the waiting screen and starts the purchase. The callback hides the waiting
 * screen and pops this screen off the UIManager stack only when the purchase succeeded. Close pops
 * the screen, and two buttons open the privacy policy and subscription terms URLs from Constants.
 */
using UnityEngine;
using UnityEngine.UI;

public class VipReminderScreen : WindowUI
{
    [SerializeField]
    private Text subscribeBtnSubText;

    [SerializeField]
    private Text descriptionMainText;

    [SerializeField]
    private IAPSettings iapSettings;

    /// <summary>
    /// Both strings are string.Format patterns whose {0} receives the price; any literal brace
    /// added to them must be doubled, or Format throws.
    /// </summary>
    private string subTextStr = "3 DAY FREE TRIAL, THEN {0} PER WEEK";
    private string descriptionMainTextStr = "VIP Access offers a weekly subscription for {0} after a 3 day free trial. Upon purchase of this subscription, you will immediately receive: 3 rare bottles, 200% gems earned, exclusive VIP game mode and remove all ads. Any unused portion of a free trial period, if offered, will be forfeited when the user purchases a subscription to that publication, where applicable. This is an auto-renewable subscription. The payment is charged to your Google Play account after purchase confirmation. Your subscription is renewed unless you turn it off at least 24 hours before the period ends. Your account will be charged for renewal as well.\n\nThe prices are set for United States customers.Pricing in other countries may vary and actual charges may be converted to your local currency.\n\nSee below links for more information.";

    public void OnStartForFreeBtnClick()
    {
        Debug.Log("[VipReminderScreen::OnStartForFreeBtnClick]");

        // The waiting screen stays up until OnVipBuyCallback hides it, whatever the outcome.
        UIManager.ShowWaitingScreen();

        IAPManager.Instance.BuyProduct(iapSettings.GetBuyItemData(EBuyItemType.VipAccess), OnVipBuyCallback);
    }

    public void OnCloseBtnClick()
    {
        GoBack();
    }

    public void OnPrivacyPolicyClick()
    {
        Application.OpenURL(Constants.PRIVACY_POLICY_URL);
    }

    public void OnSubscriptionTermsClick()
    {
        Application.OpenURL(Constants.SUBSCRIPTION_TERMS_URL);
    }

    private void OnVipBuyCallback(bool isSuccess)
    {
        UIManager.HideWaitingScreen();

        // On failure this screen stays open, so the user can try again or close it.
        if (isSuccess)
        {
            GoBack();
        }
    }

    // Protected/private   ------------------------------------------------
    protected override void OnShowBegin()
    {
        // Called from WindowUI.Show after the root is activated. It does not call the base method,
        // so this screen's showBegin event is not invoked.
        string price = IAPManager.Instance.GetPriceProduct(EBuyItemType.VipAccess);

        if (string.IsNullOrEmpty(price))
        {
            price = Constants.VIP_DEFAULT_PRICE;
        }

        subscribeBtnSubText.text = string.Format(subTextStr, price);
        descriptionMainText.text = string.Format(descriptionMainTextStr, price);
    }
}
