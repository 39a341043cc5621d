/*
 * Base for support tickets that serialize into the nested JSON request body the HTTP component
 * posts. Subclasses supply system and game info and may add custom fields. ToJSONString appends
 * the system info field for one serialization only, so repeated calls produce the same field list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

namespace MidaVel.Plugin.ZenDesk
{
    public abstract class ZenDeskTicket
    {
        protected const string TICKET_TITLE = "request";
        protected const string SUBJECT_TITLE = "subject";
        protected const string COMMENT_TITLE = "comment";
        protected const string BODY_TITLE = "body";
        protected const string REQUESTER_TITLE = "requester";
        protected const string NAME_TITLE = "name";
        protected const string EMAIL_TITLE = "email";
        protected const string CUSTOM_FIELDS_TITLE = "custom_fields";

        protected const long CUSTOM_FIELD_SYSTEM_INFO = 114101521692;
        protected const long CUSTOM_FIELD_RESPONSE_LOG = 360005972231;

        public string title;
        public string message;
        public string name;
        public string email;

        protected abstract string GetGameInfo();
        protected abstract string GetSystemInfo();

        /// <summary>
        /// Custom fields as id/value dictionaries; each AddCustomField grows the array by one.
        /// </summary>
        protected object[] customFieldsArray = new object[0];

        protected ZenDeskTicket(string name, string email, string message)
        {
            this.message = message;
            this.name = name;
            this.email = email;
            // Default subject, which title can overwrite later.
            this.title = "Zendesk (non-specific) ticket";
        }

        /// <summary>
        /// Produces
        /// {"request":{"subject":…,"comment":{"body":…},"requester":{"name":…,"email":…},"custom_fields":[{"id":…,"value":…},…]}}.
        /// </summary>
        public virtual string ToJSONString()
        {
            Dictionary<string, object> requestDictionary = new Dictionary<string, object>();
            Dictionary<string, object> ticketDictionary = new Dictionary<string, object>();
            Dictionary<string, object> commentDictionary = new Dictionary<string, object>();
            Dictionary<string, object> requesterDictionary = new Dictionary<string, object>();

            // Keeps the array reference from before the system info field is appended. This works
            // because Array.Resize in AddCustomField assigns a new array instead of growing the
            // old one.
            object[] fieldsWithoutSystemInfo = customFieldsArray;
            AddCustomField(CUSTOM_FIELD_SYSTEM_INFO, GetSystemInfo());

            requestDictionary.Add(TICKET_TITLE, ticketDictionary);
            ticketDictionary.Add(SUBJECT_TITLE, title);
            ticketDictionary.Add(COMMENT_TITLE, commentDictionary);
            ticketDictionary.Add(REQUESTER_TITLE, requesterDictionary);
            ticketDictionary.Add(CUSTOM_FIELDS_TITLE, customFieldsArray);
            commentDictionary.Add(BODY_TITLE, message);
            requesterDictionary.Add(NAME_TITLE, name);
            requesterDictionary.Add(EMAIL_TITLE, email);

            object jsonString = JsonMapper.ToJson(requestDictionary);
            // Restores the saved array so the system info entry is not carried into the next call.
            customFieldsArray = fieldsWithoutSystemInfo;
            return jsonString.ToString();
        }

        public virtual void AddCustomField(long id, string value)
        {
            Dictionary<string, object> customFieldDictionary = new Dictionary<string, object>();
            customFieldDictionary.Add("id", id);
            customFieldDictionary.Add("value", value);
            // Array.Resize copies into a new array one element longer, so each call copies all
            // existing fields.
            Array.Resize(ref customFieldsArray, customFieldsArray.Length + 1);
            customFieldsArray[customFieldsArray.Length - 1] = customFieldDictionary;
        }
    }
}
