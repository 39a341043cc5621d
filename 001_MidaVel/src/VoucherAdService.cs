/*
 * Downloads a JSON list of vouchers when the component starts and keeps it on the singleton
 * instance. It then serves the vouchers whose price lies closest to the player's points. Requests
 * run as coroutines and report through success and failure callbacks. Another coroutine loads a
 * voucher image into a shared static sprite that callers read once it finishes.
 */
using MidaVel.Plugin.Backend;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class VoucherAdService : Singleton<VoucherAdService>
{

    /// <summary>
    /// Empty until a request succeeds; a successful request replaces the whole list.
    /// </summary>
    [SerializeField] private List<VoucherData> vouchers;

    /// <summary>
    /// Holds the last image loaded by GetImage and is shared by all callers; a failed load leaves
    /// the previous image in place.
    /// </summary>
    public static Sprite image;

    private void Start()
    {
        RequestVouchers(OnVoucherRequestSuccess, OnVoucherRequestFailure);
    }

    private void OnVoucherRequestSuccess(VoucherData[] requestedVouchers)
    {
        vouchers = requestedVouchers.ToList();
    }

    private void OnVoucherRequestFailure(string errorMessage)
    {
        Debug.LogWarning(this + ": Failed to parse voucher data from server.\n" + errorMessage);
    }

    public void RequestVouchers(Action<VoucherData[]> OnSuccess, Action<string> OnFailure)
    {
        StartCoroutine(GetVouchers(PVSettings.VoucherDataURL, OnSuccess, OnFailure));
    }

    private static IEnumerator GetVouchers(string url, Action<VoucherData[]> OnSuccess, Action<string> OnFailure)
    {
        WWW www = new WWW(url);

        // Any download outcome, error included, ends the wait, and the text is then parsed.
        yield return new WaitUntil(() => www.isDone);

        // Exceptions thrown inside OnSuccess also land in the catch, so OnFailure can run after
        // OnSuccess has started.
        try
        {
            VoucherData[] jsonData = LitJson.JsonMapper.ToObject<VoucherData[]>(www.text);
            OnSuccess.Invoke(jsonData);
        }
        catch (Exception e)
        {
            Debug.LogWarning("Could not parse data from Voucher ad service. " + e.Message + ". Data: " + www.text + "\n" + e.StackTrace);
            // OnFailure receives the raw response text, not the exception message.
            OnFailure.Invoke(www.text);
        }
    }

    public static List<VoucherData> GetCloseVouchers(int amountOfVouchers)
    {
        int playerPoints = BackendAdapter.Instance.GetPlayer().vp;
        List<VoucherData> selectedVouchers = new List<VoucherData>(amountOfVouchers);

        // Sorts by distance from the player's points, and ties keep the server's order. With 500
        // points and prices 300, 450 and 900, the order is 450, 300, 900.
        List<VoucherData> vouchersSortedByPriceDiff = Instance.vouchers.OrderBy(x=> Mathf.Abs(x.price - playerPoints)).ToList();

        // Returns at most amountOfVouchers, or fewer when the list is shorter.
        if(amountOfVouchers <= vouchersSortedByPriceDiff.Count)
        {
            return vouchersSortedByPriceDiff.GetRange(0, amountOfVouchers);
        }
        else
        {
            return vouchersSortedByPriceDiff.GetRange(0, vouchersSortedByPriceDiff.Count);
        }
    }

    public static IEnumerator GetImage(string url)
    {
        WWW www = new WWW(url);
        yield return www;
        if(www.error == null && www.texture != null)
        {
            // A pivot of (0,0) puts the sprite's origin at its bottom-left corner.
            image = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), new Vector2(0, 0));
        }
    }
}
