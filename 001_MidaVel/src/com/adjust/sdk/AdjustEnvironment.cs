/*
 * Chooses the sandbox or production environment; Sandbox, value 0, is the default.
 */
using com.adjust.sdk;
using UnityEngine;

namespace com.adjust.sdk
{
    public enum AdjustEnvironment
    {
        Sandbox,
        Production
    }
}
