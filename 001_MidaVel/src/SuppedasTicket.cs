/*
 * Support ticket that fills the base ticket's system-info section with a plain-text dump of
 * device, app, identity and player data, and leaves the game-info section empty. The constructor
 * passes name, email and message to the base, then sets a title that includes the app version.
 */
using MidaVel.Plugin;
using MidaVel.Plugin.ZenDesk;
using UnityEngine;

public class SuppedasTicket : ZenDeskTicket
{
    protected override string GetGameInfo()
    {
        // Empty string, so the ticket carries no game-specific section.
        return string.Empty;
    }

    protected override string GetSystemInfo()
    {
        // The player is read once here and reused for progress, seed and the full JSON dump at the
        // end.
        Player player = BackendAdapter.Instance.GetPlayer();

        // Each value goes on its own line after a label, and dashed lines split the device, user,
        // system and player sections. The user IDs come from IdentityBackend's current user token
        // and device ID.
        string infoDump = "Device Info: " +
            $"\nOS: {SystemInfo.operatingSystem}" +                       
            $"\nDevice Identifier: {SystemInfo.deviceUniqueIdentifier}" +
            $"\nDevice Model: {SystemInfo.deviceModel}" +
            $"\nDevice Name: {SystemInfo.deviceName}" +
            $"\nDevice Type: {SystemInfo.deviceType}" +
            $"\n------------------------" +
            $"\nOther User Info:" +
            $"\nGame Version{Application.version}" +
            $"\nPlayer ID:{IdentityBackend.Instance.UserToken.Id}" +           
            $"\nDevice ID:{IdentityBackend.Instance.DeviceID}" +
            $"\nUser OS Language:{Application.systemLanguage.ToString()}" +
            $"\n------------------------" +
            $"\nOther System Info: " +
            $"\nBattery Status: {SystemInfo.batteryStatus}" +
            $"\nSupports Location Service: {SystemInfo.supportsLocationService}" +
            $"\nSystem Memory Size: {SystemInfo.systemMemorySize}" +
            $"\nGraphics Memory Size: {SystemInfo.graphicsMemorySize}" +
            $"\nGraphics Device Name: {SystemInfo.graphicsDeviceName}" +            
            $"\nGraphics Device Id: {SystemInfo.graphicsDeviceID}" +            
            $"\nGraphics Device Vendor: {SystemInfo.graphicsDeviceVendor}" +
            $"\nProcessor Frequency: {SystemInfo.processorFrequency}" +
            $"\nProcessor Type: {SystemInfo.processorType}" +
            $"\n------------------------" +
            $"\nLevels played: {player.progress}" +
            $"\nLevel Seed: {player.seed}" +
            $"\nFull Player data: {JsonUtility.ToJson(player)}" +
            $"\n-------------------------\n";

        return infoDump;
    }

    public SuppedasTicket(string name, string email, string message) : base(name, email, message)
    {
        // Runs after the base constructor has stored name, email and message, so this title is the
        // last value set.
        title = $"Suppedas Support Ticket {Application.version}";
    }
}
