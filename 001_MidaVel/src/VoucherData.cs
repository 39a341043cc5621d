/*
 * One voucher of the voucher feed (PVSettings.VoucherDataURL, a JSON list): its id (the page that
 * WebViewPopupVO.VoucherUrl opens), its price in voucher points, its titles by language and its
 * header images.
 */
using System.Collections.Generic;

[System.Serializable]
public class VoucherData
{
    public int id;
    public int price;
    public List<VoucherDetail> details;
    public List<VoucherImage> header_images;
}
