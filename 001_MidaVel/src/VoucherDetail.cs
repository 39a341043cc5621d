/*
 * A voucher's title in one language ("en", "da", ...), an entry of VoucherData.details.
 */
[System.Serializable]
public class VoucherDetail
{
    public string language;
    public string title;
}
