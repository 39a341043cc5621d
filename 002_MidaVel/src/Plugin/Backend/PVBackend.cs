using Facebook.Unity;
using MidaVel;
using LitJson;
using PVBackendLogic;
using PVBackendLogic.Caching;
using PVBackendLogic.Events;
using PVBackendLogic.Interfaces;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;

namespace MidaVel.Plugin.Backend
{
    public class PVBackend : MonoBehaviour, IPlayerEventData, MidaVel.Interface.IPVInterface, IGameEventData
    {
        public static class NotificationIds
        {
            public const string BackendInitialized = "BackendInitialized";
            public const string SendGameEvent = "SendGameEvent";
            public const string PlayerDataUpdated = "PlayerDataUpdated";
            public const string ReceiveGameEvent = "ReceiveGameEvent";
            public const string TimerTick = "TimerTick";
            public const string ForceSync = "ForceSync";
            public const string SyncDone = "SyncDone";
            public const string SyncStarted = "Sync Started";
            public const string LoginStatusChanged = "LoginStatusChanged";
            public const string LockCoinCount = "Lock Coin Count";
            public const string LockVPCount = "Lock VP Count";
        }
        #region Private Fields

        private const string URL_USER_HAS_DATA = "{0}/app/player/exists?id={1}";
        private const string URL_GET_USER_DATA = "{0}/app/player";

        /// <summary>
        /// The timers to execute.
        /// </summary>
        private IGameTimer[] gameTimers;

        /// <summary>
        /// Directory, that contains all events.
        /// </summary>
        private LogicClassDirectory classDirectory;

        /// <summary>
        /// The data object model.
        /// </summary>
        private Dictionary<string, DataStore> _DOM = new Dictionary<string, DataStore>();

        /// <summary>
        /// should we do a sync on next frame to complete all processes (clock will lag if we do it on an ingame event)
        /// </summary>
        private bool DoSyncOnLateUpdate = false;

        /// <summary>
        /// If set to true than the player will be fully refetched
        /// </summary>
        private bool ForceFullPlayerRetrieval = false;

        /// <summary>
        /// Flag, whether there is currently an send in progress.
        /// </summary>
        private bool pvEventsSendInProgress = false;

        /// <summary>
        /// pvEventsActiveLogFile 
        /// </summary>
        private Dictionary<int, string> mapEventsLogFile = new Dictionary<int, string>();

        private GameVersionData gameVersion;
        #endregion

        #region Public Properties and Methods

        /// <summary>
        /// Sets the DOM object.
        /// </summary>
        /// <param name="key">Key.</param>
        /// <param name="data">Data.</param>
        private void SetDomObject(string key, object data)
        {
            if (data == null)
            {
                PVLog.LogError("Could not get data for resource " + key);
                return;
            }

            _DOM[key] = new DataStore(data);

            if (key == "player")
                Notifications.Instance.Dispatch(NotificationIds.PlayerDataUpdated, data);
        }

        /// <summary>
        /// Gets the object data.
        /// </summary>
        /// <returns>The object data.</returns>
        /// <param name="key">Key.</param>
        public object GetObjectData(string key)
        {
            return _DOM[key].Data;
        }

        /// <summary>
        /// Gets a value indicating whether this instance is ready.
        /// </summary>
        /// <value><c>true</c> if this instance is ready; otherwise, <c>false</c>.</value>
        public bool IsReady {
            get;
            private set;
        }
        public long Time
        {
            get;
            private set;
        }
        public static bool HasUserTokenExpired { get; private set; }

        /// <summary>
        /// Initializes the PVBackend system.
        /// </summary>
        /// <param name="gameVersion">Game version data.</param>
        /// <param name="gameTimers">Game timers.</param>
        public void Initialize(GameVersionData gameVersion, IEnumerable<IGameTimer> gameTimers)
        {
            LitJsonUnityExtensions.Initialize();
            LitJsonEventExtensions.Initialize();
            this.gameVersion = gameVersion;
            this.gameTimers = gameTimers.ToArray();
            DontDestroyOnLoad(transform.root);            

            classDirectory = new PVBackendLogic.LogicClassDirectory(gameVersion.LogicAssemblies);
            if (!Application.isEditor)
            {
                AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
                Application.logMessageReceivedThreaded += Application_logMessageReceivedThreaded;
            }

            // we need IdentityBackend & Facebook ready before we initialize the game
            if (IdentityBackend.Instance == null)
            {
                this.gameObject.AddComponent<IdentityBackend>();
            }

            StartCoroutine(AsyncInitialize());
        }

        //Awake
        //User has no data on device or server => Create player data
        //OnIdentityCreated
        //User has data on device or server => Load player data

        //Start
        //User already logged in or local profile
        //OnIdentityLoaded
        //Nothing happens

        //User manually logged in
        //OnIdentityCreated or OnIdentityLoaded


        /// <summary>
        /// Asynchronous initialize.
        /// </summary>
        private IEnumerator AsyncInitialize()
        {
            Notifications.Instance.Register(IdentityBackend.NotificationIds.IdentityCreated, OnIdentityCreated);
            Notifications.Instance.Register(IdentityBackend.NotificationIds.IdentityLoaded, OnIdentityLoaded);
            Notifications.Instance.Register(IdentityBackend.NotificationIds.TokenRefreshed, OnIdentityLoaded);
            yield return IdentityBackend.Instance.Initialize(null);
            bool tryLoadFromInternet = true;
            foreach (var rd in gameVersion.Resources)
            {
                object data = null;
                if (tryLoadFromInternet)
                {
                    yield return ResourceHelper.LoadResourceFromServerCo(rd, d =>
                    {
                        data = d;
                        if (d == null)
                        {
                            tryLoadFromInternet = false;
                            data = ResourceHelper.LoadLocalResource(rd); //also load the other resources locally
                        }
                        SetDomObject(rd.Name, data);
                    });
                }
                else
                {
                    data = ResourceHelper.LoadLocalResource(rd); //also load the other resources locally
                    SetDomObject(rd.Name, data);
                }    
            }

            while (!_DOM.ContainsKey("player"))
                yield return new WaitForSecondsRealtime(0.1f);
            bool getFullPlayerData = false ;
            yield return HttpHelpers.GetCo(String.Format(URL_GET_USER_DATA, PVSettings.Instance.GameBackendBaseURL) + "?key=deviceId",
                (success, rc, data) =>
                {
                    if (success)
                    {                       
                        var json = LitJson.JsonMapper.ToObject(data);
                        if (json.Keys.Contains("deviceId") && json["deviceId"] != null)
                        {
                            getFullPlayerData = IdentityBackend.Instance.DeviceID != json["deviceId"].ToString();
                            if (getFullPlayerData)
                                PVLog.Log($"We have played on another device {IdentityBackend.Instance.DeviceID} != {json["deviceId"].ToString() }");
                        }
                    }
                    else if (rc != 404)
                    {
                        HttpHelpers.LogResponseError("Test player device ID", success, rc, data);
                    }
                }
            ,false);
            if (getFullPlayerData)
            {
                PVLog.Log("Get full player data");
                yield return GetPlayerDataFromServer(true);
            }
            InitializeDone();
        }
#region AsyncInitializerHelpers  
        /// <summary>
        /// Raises the custom game event event.
        /// </summary>
        /// <param name="evt">Evt.</param>
        void OnGameEvent(object payload)
        {
            SendEvent((IGameEvent)payload);
        }
        void OnForceSync(object payload)
        {
            DoSyncOnLateUpdate = true;
            if (payload is bool)
                ForceFullPlayerRetrieval = (bool)payload;
        }
        void OnIdentityCreated(object payload)
        {
            UserToken token = (UserToken)payload;
            
            //Check if the user has server data , load server data if it has or create new player data
            StartCoroutine(HttpHelpers.GetCo(String.Format(URL_USER_HAS_DATA, PVSettings.Instance.GameBackendBaseURL, token.Id),
                (success, rc, data) =>
                 {
                     var hasData = false;
                     if (success)
                     {
                         var jd = LitJson.JsonMapper.ToObject(data);
                         if (jd.Keys.Contains("exists"))
                             hasData = (bool)jd["exists"];
                     }
                     PVLog.Log("DOES THE PLAYER HAVE DATA ON THE SERVER: " + hasData);
                     if (hasData)
                     {
                         StartCoroutine(GetPlayerDataFromServer(false));
                     }
                     else
                     {
                         object player = ResourceHelper.LoadResourceFromResources(gameVersion.PlayerResource);
                         SetDomObject("player", player);
                     }                    
                 }
                ,false));
        }
        void OnIdentityLoaded(object token)
        {
            //Load player from cache we just created an identity
            object player = ResourceHelper.LoadResourceFromCache(gameVersion.PlayerResource);
            if (player == null)
            {
                PVLog.Log("We have loaded an identity, but have no player. Try loading the identity as resource from the server.");
                //Not have a local player when having a local identity? then try to load one from the server
                StartCoroutine(ResourceHelper.LoadResourceFromServerCo(gameVersion.PlayerResource,  p =>
                {
                    player = p;
                    if(p == null)
                    {
                       player = ResourceHelper.LoadResourceFromResources(gameVersion.PlayerResource);
                    }
                    SetDomObject("player", player);
                }));
            }
            else
            {
                SetDomObject("player", player);
            }
        }
#endregion

        void InitializeDone()
        {            
            IsReady = true;          

            //Crash reporting modem
            if (!Application.isEditor)
                ProcessCrashData();

            Notifications.Instance.Register(NotificationIds.SendGameEvent, OnGameEvent);
            Notifications.Instance.Register(NotificationIds.ForceSync, OnForceSync);

            StartCoroutine(ExecuteGameTimersCo());

            Notifications.Instance.Dispatch(NotificationIds.BackendInitialized, null);
        }
        /// <summary>
        /// Retrieves the player data from the server.
        /// </summary>
        /// <returns>The player data from server.</returns>
        private IEnumerator GetPlayerDataFromServer(bool doSync)
        {
            if(doSync)
            {
                var syncDone = false;
                PVLog.Log("Start sync before getting player.");
                SendEventsToServer(error =>
                {
                    if (error == EventsSendErrorID.ServerError || error == EventsSendErrorID.ServerInvalidToken)
                    {
                        PVLog.LogError("Error while syncing " + error);
                    }
                    syncDone = true;
                    Notifications.Instance.Dispatch(NotificationIds.SyncDone, error);
                });

                while (!syncDone)
                {
                    yield return new WaitForSecondsRealtime(0.1f);
                }
            }
            // SendEventsToServer will sync the local player to the server, and get all non-local changes. 
            var url = String.Format(URL_GET_USER_DATA, PVSettings.Instance.GameBackendBaseURL);
            PVLog.Log("Load player from " + url);
            yield return HttpHelpers.GetCo(url, (success, rc, data) =>
                                        {
                                            HttpHelpers.LogResponseError("Load player data from server", success, rc, data);
                                            if (success)
                                            {
                                                try
                                                {                                                    
                                                    object player = JsonMapper.ToObject(data, gameVersion.PlayerResource.ResourceType);
                                                    SetDomObject("player", player);
                                                    ResourceHelper.SaveResourceToCache(gameVersion.PlayerResource, data);
                                                } 
                                                catch (Exception ex)
                                                {
                                                    PVLog.LogError("Could not parse the player from the server: " + ex.Message);
                                                    //Parse failed something is wrong    
                                                    object player = ResourceHelper.LoadResourceFromResources(gameVersion.PlayerResource);
                                                    SetDomObject("player", player);                                
                                                    SendEvent(new LogEvent() { Message = "We had to reset the data gotten from the server as it was broken. " + ex.Message });
                                                }
                                            }
                                            else
                                            {
                                                PVLog.LogError("The player data could not be loaded from the server. This is a huge problem.");
                                                object player = ResourceHelper.LoadResourceFromResources(gameVersion.PlayerResource);
                                                SetDomObject("player", player);                                
                                            }
                                        },false);  
        }

        /// <summary>
        /// Executes the timers.
        /// </summary>
        /// <param name="time">Time in seconds (unix time).</param>
        private void ExecuteTimers(long time)
        {
            for (int i = 0; i < gameTimers.Length; ++i)
            {
                IGameTimer cur_timer = gameTimers[i];
                try
                {
                    var events = cur_timer.Tick(this, time).ToArray();
                    ExecuteLocalPlayerEvents(events);
                }
                catch(Exception ex)
                {
                    PVLog.LogError($"Exception while executing timer {cur_timer.GetType()}. {ex.Message}");
                }
            }
            Notifications.Instance.Dispatch(NotificationIds.TimerTick,time);
        }

        /// <summary>
        /// Sends an event.
        /// </summary>
        /// <param name="evt">Evt.</param>
        private void SendEvent(IGameEvent evt)
        {
            try
            {
                PVLog.Log("Game event sent: " + evt.GetType().Name, Color.green);
                Time = BaseEvent.GetTime;//Reset the in game time with every command we execute.
                PushEventToLog(evt);

                var playerEvents = evt.Execute(this).ToArray();
                ExecuteLocalPlayerEvents(playerEvents);
            }
            catch (PVException ex)
            {
                PVLog.LogError("SendEvent(): " + ex.Message + "\n" + ex.StackTrace);
            }
        }

        private void ExecuteLocalPlayerEvents(IEnumerable<IPlayerEvent> playerEvents)
        {
            if (!playerEvents.Any())
                return;

            if (playerEvents.Any()) //OnLateUpdate() to start the syncing process
            {
                DoSyncOnLateUpdate = true;
            }

            foreach (var pevt in playerEvents)
            {
                pevt.Time = Time;
                pevt.Execute(this);
            }
            ResourceHelper.SaveResourceToCache(gameVersion.PlayerResource, _DOM["player"].GetAllData());
            Notifications.Instance.Dispatch(NotificationIds.PlayerDataUpdated, _DOM["player"].Data);
        }

        /// <summary>
        /// Game timer co-routine.
        /// </summary>
        private IEnumerator ExecuteGameTimersCo()
        {
            while (true)
            {
                yield return new WaitForSecondsRealtime(1f);
                ExecuteTimers(BaseEvent.GetTime); // This is the current time that we need so no need to diff here
            }
        }

        /// <summary>
        ///  all events are processed in regular update so we can use late update to do sync
        /// (because  we want clock to update more smoothly)
        /// </summary>
        public void LateUpdate()
        {
            // if we have an user token
            if(DoSyncOnLateUpdate && IdentityBackend.Instance.UserToken != null)
            {
                DoSyncOnLateUpdate = false;

                // send all data to the server, and recieve all external events
                SendEventsToServer(error =>
                {
                    if (error == EventsSendErrorID.ServerError || error == EventsSendErrorID.ServerInvalidToken)
                    {
                        PVLog.LogError("Error while syncing " + error);
                    }
                    else
                    {
                        PVLog.Log("Notice while syncing " + error);
                    }
                    Notifications.Instance.Dispatch(NotificationIds.SyncDone, error);
                });
            }
        }

        /// <summary>
        /// Gets an object.
        /// </summary>
        /// <returns>The object.</returns>
        /// <param name="objectId">Object identifier.</param>
        public object GetObject(string objectId)
        {
            return _DOM[objectId];
        }

        /// <summary>
        /// Logout the specified Callback.
        /// </summary>
        /// <param name="Callback">Callback.</param>
        public void Logout(Action<bool> Callback)
        {
            PVLog.Log("PVPLugin Logout () called.", new Color(75, 75, 255));
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                if (Callback != null)
                    Callback(false);
                return;
            }

            //First Try Sync and then Reset Player
            SendEventsToServer(e =>
            {
                ResetPlayer();
                Notifications.Instance.Dispatch(NotificationIds.LoginStatusChanged, false);
                if (Callback != null)
                    Callback(true);
                Notifications.Instance.Dispatch(NotificationIds.SyncDone, e);
            });            
        }

        /// <summary>
        /// Reset the player
        /// </summary>
        private void ResetPlayer()
        {
            PVLog.Log("RESET THE PLAYER!");
            IdentityBackend.Instance.Logout();
            PVStorage.DeleteKey("PVPlugin.IsLoggedInWithFB");
            PVStorage.DeleteKey("PVPlugin.consentGiven");
            EventsDrop();
            ResourceHelper.DeleteResourceFromCache(gameVersion.PlayerResource);

            //Instead of restart we create a new player and dispatch it like we have loaded it from cache
            object player = ResourceHelper.LoadResourceFromResources(gameVersion.PlayerResource);
            SetDomObject("player", player);
        }

        /// <summary>
        /// Ensure events log files are created etc
        /// </summary>
        public void Awake()
        {
            mapEventsLogFile[1] = Application.persistentDataPath + "/PVPlugin.events.log.1";
            mapEventsLogFile[2] = Application.persistentDataPath + "/PVPlugin.events.log.2";
        }

        /// <summary>
        /// Invoked by Unity when the application is paused or resumed.
        /// </summary>
        /// <param name="pause">
        /// If set to <c>true</c> the game is pausing else the game is resuming.
        /// </param>
        public void OnApplicationPause(bool pause)
        {
            if (!IsReady)
                return;
            if (!pause)
            {
                if (Application.isEditor)
                {
                    PVLog.Log("Sync skipped in OnApplicationPause as we are in editor to avoid issues while debugging.", Color.cyan);
                }
                else
                    DoSyncOnLateUpdate = true;
            }
        }

        private void ProcessCrashData()
        {
            // Do we have crash reports?
            if (CrashReport.reports != null && CrashReport.reports.Length > 0)
            {
                foreach (CrashReport report in CrashReport.reports)
                {
                    PushCrashEvent(LogEvent.LogSeverity.Error, "CrashReport", report.text);
                }

                // Avoid sending it again to server at later date by deleting the clutter
                CrashReport.RemoveAll();
            }
        }

        private void PushCrashEvent(LogEvent.LogSeverity severity, string exception, string message, string stackTrace = "", string source = "")
        {
            PushEventToLog(new LogEvent() { ExceptionType = exception, Message = message, StackTrace = stackTrace, Origin = gameVersion.ToString(), Severity = severity.ToString() });
        }
        private void Application_logMessageReceivedThreaded(string condition, string stackTrace, LogType type)
        {
            if (type == LogType.Exception || type == LogType.Error)
            {
                PushCrashEvent(type == LogType.Exception ? LogEvent.LogSeverity.Error : LogEvent.LogSeverity.Warning,"UnityLog", condition, stackTrace);
            }
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            Exception ex = (Exception)e.ExceptionObject;
            PushCrashEvent(LogEvent.LogSeverity.Error, "UnhandledException", ex.GetType() + ": " + ex.Message, ex.StackTrace, ex.Source);        
        }

        #region PVBackend Communication API
        /// <summary>
        /// Gets the object data.
        /// </summary>
        /// <returns>The object data.</returns>
        /// <param name="dataKey">Data key.</param>
        public object GetPlayerData(string dataKey)
        {
            return _DOM["player"].GetData(dataKey);
        }

        public T GetPlayerData<T>(string dataKey, T defaultValue)
        {
            return _DOM["player"].GetData<T>(dataKey, defaultValue);
        }
        public object GetResourceData(string resourceKey, string dataKey)
        {
            return _DOM[resourceKey].GetData(dataKey);
        }
        /// <summary>
        /// Sets an data object data
        /// </summary>
        /// <param name="dataKey">Data key.</param>
        /// <param name="value">Value.</param>
        public void SetPlayerData(string dataKey, object value)
        {
            _DOM["player"].SetData(dataKey, value);
        }

        public void EmitReturnEvent(IGameEvent evt, string version, EventReceiver address)
        {
            //do nothing in Client
        }

        public bool IsServer
        {
            get { return false; }
        }
        #endregion


        /// <summary>
        /// Gets or sets the index for the file to use and events the next SendEventsToServer will send.
        /// Stores the previous value in file: PVPlugin.events.pvEventsActiveLogFile
        /// The event array index will be always from one file only. 
        /// </summary>
        /// <value>The active log file.</value>
        int pvEventsActiveLogFile
        {
            get { return PVStorage.GetInt("PVPlugin.events.pvEventsActiveLogFile",1); }
            set { PVStorage.SetInt("PVPlugin.events.pvEventsActiveLogFile", value); }
        }

        /// <summary>
        /// Appends the event to the local log file.
         /// if any error the server is out, we still have the log file.
        /// </summary>
        /// <param name="evt">Evt.</param>
        void PushEventToLog(IGameEvent evt)
        {
            int r = 3; //give up if fail 3 times.
            while(r>0)
            {
                try
                {
                    var isnewFile = !File.Exists(mapEventsLogFile[pvEventsActiveLogFile]);
                    var jstr = (isnewFile ? "[" : string.Empty) ;
                    using (StreamWriter sw = new StreamWriter(mapEventsLogFile[pvEventsActiveLogFile], !isnewFile))
                    {
                        GameEventWrapper wrap = new GameEventWrapper(evt, gameVersion.EventVersion, Time);
                        sw.Write(jstr + JsonMapper.ToJson(wrap) + ",");
                    }
                    r = 0; //Dont log again - just exit
                }
                catch (Exception ex)
                {
                    r--;//Less tries
                    Debug.Log("Exception while writing log: " + ex.Message);
                }
            }
            
        }

        /// <summary>
        /// Sends events to server.
        /// </summary>
        /// <returns>The events to server check  <see cref="EventsSendErrorID"/>.</returns>
        public void SendEventsToServer(Action<EventsSendErrorID> callback)
        {      
            Notifications.Instance.Dispatch(NotificationIds.SyncStarted, null);
            ResponseLog syncLogger = new ResponseLog();
            syncLogger.Append(ResponseLog.SyncAction.SYNC_CALLED, false, EventsSendErrorID.OK.ToString());
            EventsSendErrorID statusCode = EventsSendErrorID.OK;

            //Dont start a send if already in progress.
            var sendAlreadyInProgress = pvEventsSendInProgress;
            if (sendAlreadyInProgress)
            {
                statusCode = EventsSendErrorID.SendInProgress;
            }
            pvEventsSendInProgress = true;

            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                statusCode = EventsSendErrorID.NoNetwork;
            }
            if(IdentityBackend.Instance.UserToken == null)
            {
                statusCode = EventsSendErrorID.NotLoggedIn;
            }
            if(statusCode != EventsSendErrorID.OK)
            {
                syncLogger.Append(ResponseLog.SyncAction.SYNC_PROGRESS, true, statusCode.ToString());
                pvEventsSendInProgress = sendAlreadyInProgress; //a rejected call leaves the running send in progress
                callback(statusCode);
                return;
            }
            // if next log file dont exist - it is ok just to send the other one.
            var nextLogFile = pvEventsActiveLogFile == 1 ? 2 : 1;
            if (!File.Exists(mapEventsLogFile[nextLogFile]) &&
                 File.Exists(mapEventsLogFile[pvEventsActiveLogFile]))
            {
                pvEventsActiveLogFile = nextLogFile;
                nextLogFile = pvEventsActiveLogFile == 1 ? 2 : 1;
            }

            // Get all game events to send. It is a concatenated list of events.
            var eventsJson = "[]"; // one file might be missing.  [] is then an empty JSON array

            if (File.Exists(mapEventsLogFile[nextLogFile]))
            {
                eventsJson = File.ReadAllText(mapEventsLogFile[nextLogFile]);

                // if the last element was not sent correctly, we will have the "," on the 
                // end incorrectly. And we need to add the end tag "]" for array...
                eventsJson = eventsJson.TrimEnd(',') + "]";
            }
            // Post Update Request
            HttpPostJSON(PVSettings.Instance.GameBackendBaseURL + "/app/sync", eventsJson, (err, responseCode, json) =>
            {
                syncLogger.Append(ResponseLog.SyncAction.SYNC_END, err, responseCode.ToString());
                // Failed to sync with server
                if (err)
                {
                    if (responseCode == (long)HttpStatusCode.Unauthorized)
                        statusCode = EventsSendErrorID.ServerInvalidToken;
                    else if (responseCode == (long)HttpStatusCode.NotFound)
                        statusCode = EventsSendErrorID.HttpError;
                    else if (responseCode == (long)HttpStatusCode.RequestTimeout || responseCode == 0) // Internet timeouts 
                        statusCode = EventsSendErrorID.NoNetwork;
                    else if(responseCode == (long)HttpStatusCode.Conflict)
                        statusCode = EventsSendErrorID.ServerDevicesMutualConflict;
                    else if (responseCode == (long)HttpStatusCode.InternalServerError)
                    { statusCode = EventsSendErrorID.ServerError; }
                    else
                        statusCode = EventsSendErrorID.ServerError;
                    
                    PVLog.LogError("Sync with server ERROR = " + statusCode);
                    pvEventsSendInProgress = false;
                    callback(statusCode);
                }
                else // We got a response from the server
                {
                    // Remove the file used in the sync
                    if (File.Exists(mapEventsLogFile[nextLogFile]))
                    {
                        File.Delete(mapEventsLogFile[nextLogFile]);
                    }
                    try
                    {                        
                        // Extract external game events received from the server
                        var serverEvents = JsonMapper.ToObject(json);
                        if (!serverEvents.IsArray)
                        {
                            throw new PVException("JSON array expected!");
                        }
                        bool triggeredExternalEvent = false;
                        // Get version number of player
                        var playerVersions = (uint)GetPlayerData("v");
                        foreach (var linkedEvent in classDirectory.GetPlayerEventInstance(json))
                        {
                            if (linkedEvent.evt != null)
                            {
                                try
                                {                                    
                                    if (linkedEvent.v <= playerVersions)
                                    {
                                        PVLog.Log($"Ignore return event {linkedEvent.name} with version {linkedEvent.v}. Player version {playerVersions}.");
                                    }
                                    else
                                    {
                                        PVLog.Log($"Execute return event {linkedEvent.name}");
                                        linkedEvent.evt.Execute(this);//execute only if no crash in com
                                        triggeredExternalEvent = true;
                                    }
                                }
                                catch
                                {
                                    PVLog.LogError($"Exception in external event:\n{linkedEvent.name}", Color.red);
                                }
                            }
                        }
                        if (triggeredExternalEvent)
                        {
                            ResourceHelper.SaveResourceToCache(gameVersion.PlayerResource, _DOM["player"].GetAllData());
                        }
                    }
                    catch (Exception ex)
                    {
                        Debug.LogError($"Exception in External Events: {json}.\nException: {ex.Message}");
                    }

                    // More events to send for another file.
                    if (File.Exists(mapEventsLogFile[pvEventsActiveLogFile]))
                    {
                        PVLog.Log("Sync with server OK. Sending more events.", Color.cyan);
                        pvEventsSendInProgress = false;
                        SendEventsToServer(callback);
                    }
                    else // No more events to send
                    {
                        PVLog.Log("Sync with server OK", Color.cyan);
                        pvEventsSendInProgress = false;
                        callback(EventsSendErrorID.OK);
#region SendGameData
                        // Hack: Send an empty sync with the game data header to write player info from server in access logs 
                        // see comment at the method.
                        HttpPostJSON(PVSettings.Instance.GameBackendBaseURL + "/app/sync", "[]", (failed, code, error) =>
                        {
                            if (failed)
                            {
                                Debug.LogError($"Sending Gamedata header failed with error {code}:{error}");
                            }
                            else if(ForceFullPlayerRetrieval)
                            {
                                ForceFullPlayerRetrieval = false;
                                StartCoroutine(GetPlayerDataFromServer(false));
                            }
                        },true);//true as attachheader to get x-pv-player header in log
#endregion
                    }
                }
            },false);
        }

        /// <summary>
        /// Experimental function. Drops all unprocessed events, and clears log files.
        /// Only used when player is resetted by the player.
        /// </summary>
        public void EventsDrop()
        {
            if (File.Exists(mapEventsLogFile[1])) { File.Delete(mapEventsLogFile[1]); }
            if (File.Exists(mapEventsLogFile[2])) { File.Delete(mapEventsLogFile[2]); }

            pvEventsActiveLogFile = 1;
            pvEventsSendInProgress = false;
        }

        public void HttpGet(string url, System.Action<bool, long, string> callback)
        {
            this.StartCoroutine(CoroutineHttpGet(url, callback));
        }
        public void HttpPostJSON(string url, string jsonStr, System.Action<bool, long, string> callback,bool attachPVHeader = false)
        {
            this.StartCoroutine(CoroutineHttpPostJSON(url, jsonStr, callback,attachPVHeader));
        }

        /// <summary>
        /// Co-routine to do HTTP Request.
        /// </summary>
        /// <returns>The http get.</returns>
        /// <param name="url">URL.</param>
        /// <param name="callback">Callback.</param>
        public IEnumerator CoroutineHttpGet(string url, System.Action<bool, long, string> callback)
        {
            UnityWebRequest www = UnityWebRequest.Get(url);
            www.timeout = PVSettings.NetworkTimeout;

            www.chunkedTransfer = false;
            www.useHttpContinue = false;

            if (IdentityBackend.Instance.UserToken.IsValid())
            {
                www.SetRequestHeader("Authorization", "Bearer " + IdentityBackend.Instance.UserToken);
            }

            www.SetRequestHeader("X-Time", BaseEvent.GetTime.ToString());
            www.SetRequestHeader("Game-Info", gameVersion.ToString());

            yield return www.SendWebRequest();
            if (www.isDone)
            {
                if (www.isNetworkError)
                {
                    //www.error == "Error: Unable to connect to " + url ... if no connection
                    callback(true, www.responseCode, "ERROR: " + www.error);
                }
                else if (www.responseCode != 200)
                {
                    var errorStr = "ERROR: HTTP=" + www.responseCode;
                    if (www.downloadedBytes > 0)
                        errorStr = Encoding.UTF8.GetString(www.downloadHandler.data);
                    callback(true, www.responseCode, errorStr);
                }
                else
                {
                    callback(false, www.responseCode, Encoding.UTF8.GetString(www.downloadHandler.data));
                }
            }
            www.Dispose();
        }
        IEnumerator CoroutineHttpPostJSON(string url, string jsonStr, System.Action<bool, long, string> callback,bool attachPVHeader)
        {
            byte[] postBody = Encoding.UTF8.GetBytes(jsonStr);

            UnityWebRequest www = UnityWebRequest.Put(url, postBody);

            www.timeout = PVSettings.NetworkTimeout;
            // type is "POST" - required http method is "POST" but the handler is PUT
            www.method = "POST";
            www.SetRequestHeader("Content-Type", "application/json");

            www.chunkedTransfer = false;
            www.useHttpContinue = false;

            if(IdentityBackend.Instance.UserToken != null && IdentityBackend.Instance.UserToken.IsValid())
            {
               www.SetRequestHeader("Authorization", "Bearer " + IdentityBackend.Instance.UserToken);
            }
            #region attachPVHeader
            //Hack: Add vp and levels unlocked on every sync to record as headers with timestamp.
            // This is used to track player (progress) in access logs (our backed team is using parsing tool)
            if (attachPVHeader)
            {
                var player = GetObject("player");
                var vp = GetPlayerData("vp", 0);
                var uls = GetPlayerData("unlockedLevels", new int[] { });
                var ls = 0;
                if (uls.Length > 0)
                    ls = uls.Where(i => i != -1).Sum();
                int timestamp = (int)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalSeconds;
                Debug.Log($"{vp},{ls},{timestamp}");
                www.SetRequestHeader("X-PV-GameData", $"{vp},{ls},{timestamp}");
            }              
            #endregion
            www.SetRequestHeader("X-Time", BaseEvent.GetTime.ToString());
            www.SetRequestHeader("Game-Info", gameVersion.ToString());
            www.timeout += (postBody.Length / 8192)+1;
            yield return www.SendWebRequest();
            if (www.isDone)
            {                
                if (www.error == "Request timeout")
                {
                    callback(true, (long)HttpStatusCode.RequestTimeout, "TIMEOUT ERROR: " + www.error);
                }
                else if (www.isNetworkError)
                {
                    //www.error == "Error: Unable to connect to " + url ... if no connection
                    callback(true, www.responseCode == 0 ? (long)HttpStatusCode.RequestTimeout: www.responseCode, "ERROR: " + www.error);
                }
                else if (www.isHttpError)
                {
                    callback(true, www.responseCode, "HTTP ERROR: " + www.error);
                }
                else if (www.responseCode != 200)
                {
                    var errorStr = "ERROR: HTTP=" + www.responseCode;
                    if (www.downloadedBytes > 0)
                        errorStr = Encoding.UTF8.GetString(www.downloadHandler.data);
                    callback(true, www.responseCode, errorStr);
                }
                else
                {                    
                    callback(false, www.responseCode, Encoding.UTF8.GetString(www.downloadHandler.data));
                }
            }
            www.Dispose();
        }
        #endregion
    }

}

/// <summary>
/// Provides utility logging methods
/// </summary>
public class PVLog
{
    public enum PVLogLevel
    {
        Suppress,
        Error,
        Log
    }

    public static PVLogLevel LogLevel = PVLogLevel.Log;

    public static void Log(string message)
    {
        Log(message, new Color(0.7f, 1, 0.7f));
    }

    public static void Log(string message, Color color)
    {
        if(LogLevel >= PVLogLevel.Log)//User Log
            Debug.Log($"<color=#{(byte)(color.r * 255f):X2}{(byte)(color.g * 255f):X2}{(byte)(color.b * 255f):X2}>{message}</color>");
    }

    public static void LogError(string message)
    {
        LogError(message, Color.red);
    }

    public static void LogError(string message, Color color)
    {
        if (LogLevel >= PVLogLevel.Error)//User ERROR
            Debug.LogError($"<color=#{(byte)(color.r * 255f):X2}{(byte)(color.g * 255f):X2}{(byte)(color.b * 255f):X2}>{message}</color> ");
    }
}
