/*
 * Callback for HTTP requests: success flag, response code and body text.
 */
using LitJson;


namespace MidaVel.Plugin
{
    public delegate void HttpCallback( bool success, long responseCode, string data );
}
