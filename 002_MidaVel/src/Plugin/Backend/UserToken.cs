/*
 * The identity server's token, a JWT "<header>.<payload>.<signature>" (base64url) whose payload is
 * {"user_id":..,"exp":<unix seconds>,"type":"device"|"email"|"facebook"}. The signature is the
 * server's business; the game only reads the payload.
 */
using System;
using System.Text;
using PVBackendLogic.Events;

namespace MidaVel.Plugin.Backend
{
    public class UserToken
    {
        private readonly string raw;

        private long expires;
        private string type;

        public string Id { get; private set; }

        /// <summary>An e-mail or Facebook account, not only a device.</summary>
        public bool HasPVUser
        {
            get { return type != "device"; }
        }

        private UserToken(string raw)
        {
            this.raw = raw;
        }

        /// <summary>
        /// The token in the text, or null if the text is not a token.
        /// </summary>
        public static UserToken Create(string raw)
        {
            if (string.IsNullOrEmpty(raw))
                return null;
            var parts = raw.Trim().Split('.');
            if (parts.Length != 3)
                return null;
            try
            {
                var payload = LitJson.JsonMapper.ToObject(Encoding.UTF8.GetString(FromBase64Url(parts[1])));
                if (!payload.ContainsKey("user_id") || !payload.ContainsKey("exp"))
                    return null;
                var exp = payload["exp"];
                return new UserToken(raw.Trim())
                {
                    Id = payload["user_id"].ToString(),
                    expires = exp.IsLong ? (long)exp : exp.IsInt ? (int)exp : (long)(double)exp,
                    type = payload.ContainsKey("type") && payload["type"] != null ? payload["type"].ToString() : null
                };
            }
            catch (Exception)
            {
                return null;
            }
        }

        public bool IsValid()
        {
            return expires > BaseEvent.GetTime;
        }

        public override string ToString()
        {
            return raw;
        }

        private static byte[] FromBase64Url(string text)
        {
            var s = text.Replace('-', '+').Replace('_', '/');
            return Convert.FromBase64String(s.PadRight(s.Length + (4 - s.Length % 4) % 4, '='));
        }
    }
}
