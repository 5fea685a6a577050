/*
 * Redeems a typed coupon code once per player: an unused, recognized code adds 10 Ruby and 10 Gem
 * and is recorded in CouponUsed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class CouponSystem : MonoBehaviour {
    public InputField CouponCodeInput;
    public Text Notice;
    public GameObject NoticeUI;
    public void OnClickOkCode()
    {
        string NowCode = CouponCodeInput.text;
        NoticeUI.SetActive(true);
        // This notice is shown by default and stays whenever the code is unused but matches no
        // case.
        Notice.text = "잘못된 쿠폰 코드입니다. 다시 확인해주세요.";
        if (!gameObject.GetComponent<UserManager>().IsUsedCodeCoupon(NowCode))
        {
            // Only the one literal code below is recognized; further codes need their own cases
            // here.
            switch(NowCode)
            {
                case "hero2018":
                    NoticeUI.SetActive(true);
                    Notice.text = "루비 10, 강화석 10개 지급되었습니다. 감사합니다.";
                    gameObject.GetComponent<UserManager>().P_info.CouponUsed = new List<string>();
                    gameObject.GetComponent<UserManager>().P_info.CouponUsed.Add(NowCode);
                    gameObject.GetComponent<UserManager>().P_info.Ruby += 10;
                    gameObject.GetComponent<UserManager>().P_info.Gem += 10;

                    break;
            }
        }
        else
        {
            NoticeUI.SetActive(true);
            Notice.text = "이미 사용된 쿠폰 코드 입니다.";
        }
    }
}
