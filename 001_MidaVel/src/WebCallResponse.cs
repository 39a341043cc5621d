/*
 * Result of a web view call. The member comments describe it in login terms, and Success is the
 * default value.
 */
using UnityEngine;

public enum WebCallResponse
{
    Success,    //User logged in
    Cancelled,  //User cancelled
    Failed,     //Log in failed
}
