/*
 * The URL of one of a voucher's header images, an entry of VoucherData.header_images.
 */
[System.Serializable]
public class VoucherImage
{
    public string url;
}
