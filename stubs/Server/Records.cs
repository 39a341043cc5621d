// Stands in for the servers' stored records: sign-in accounts, consents, helpdesk tickets, promo code requests, vouchers.
using System.Collections.Generic;

namespace MidaVel.Server
{
    /// <summary>A user of the sign-in servers with an e-mail or a Facebook login (device users have none).</summary>
    public sealed class Account
    {
        public string UserId;
        public string Email;
        public string Password;
        public string FacebookId;   // the facebook_token the login carried; the Facebook stand-in's token stands for its user
        // profile (users server)
        public string Name;
        public string Birthday;     // yyyy-MM-dd
        public int? Gender;
        public string PhoneNumber;
        public string Country;
        public string Zip;
    }

    /// <summary>One legal package's consent of a user, as the permissions server stores and sends it.</summary>
    public sealed class Consent
    {
        public int legal_package_id;
        public int policy;
        public int terms_conditions;
        public int consent_form;
        public int application_id;
    }

    /// <summary>A request received by the helpdesk.</summary>
    public sealed class Ticket
    {
        public string Json;           // the whole body
        public string Authorization;  // the Basic credentials, decoded (the game sends the requester's e-mail)
        public string Subject;
        public string Body;
        public string Name;
        public string Email;
    }

    /// <summary>A promo code sent to the game server.</summary>
    public sealed class PromoCodeRequest
    {
        public string Code;
        public int ApplicationId;
        public string UserId;         // from the bearer token, null without one
        public string Json;           // the whole body
        public int Status;            // what the server answered
    }

    /// <summary>One entry of the voucher feed.</summary>
    public sealed class Voucher
    {
        public int id;
        public int price;
        public List<VoucherDetail> details = new List<VoucherDetail>();
        public List<VoucherImage> header_images = new List<VoucherImage>();

        public Voucher() { }

        public Voucher(int id, int price, string title)
        {
            this.id = id;
            this.price = price;
            details.Add(new VoucherDetail { language = "en", title = title });
            header_images.Add(new VoucherImage { url = StandInServer.VoucherImageUrl(id) });
        }
    }

    public sealed class VoucherDetail
    {
        public string language;
        public string title;
    }

    public sealed class VoucherImage
    {
        public string url;
    }
}
