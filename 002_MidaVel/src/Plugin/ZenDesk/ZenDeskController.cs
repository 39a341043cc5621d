/*
 * Front end for support tickets: Init passes the endpoint URL to the HTTP component, GetTicket
 * builds a ticket of a chosen subtype, and Send posts its JSON with a token derived from the
 * ticket's email.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;

namespace MidaVel.Plugin.ZenDesk
{
    public class ZenDeskController : MonoBehaviour
    {
        [SerializeField] ZenDeskHTTP http;
        public delegate void HTTPCallback(bool success, long responseCode, string data);
        public ZenDeskController()
        {
        }

        public void Init(string zenDeskUrl)
        {
            http.Init(zenDeskUrl);
        }

        public ZenDeskTicket GetTicket(Type t, string name, string email, string message)
        {
            object[] parameters = new object[] { name, email, message };
            // t must be a ZenDeskTicket subtype with a public constructor taking name, email and
            // message strings, or CreateInstance or the cast throws.
            return (ZenDeskTicket)Activator.CreateInstance(t, parameters);
        }

        public void Send(ZenDeskTicket ticket, HTTPCallback callback)
        {
            string token = http.BuildToken(ticket.email);
            http.Send(ticket.ToJSONString(), token, callback);
        }
    }
}
