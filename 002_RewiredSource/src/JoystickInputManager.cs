/*
 * Turns the HID joysticks reported by a HidDeviceMonitor into Rewired controllers and keeps their
 * input state current. Monitor callbacks do two things: they turn element changes into pooled
 * PendingJoystickEvent objects, queued under eventLock, and on a connect or disconnect they empty
 * the queue and flag a device reset. Each Update runs in this order: rebuild the JoystickDevice
 * list if a reset is pending, push the current update loop to every button, drain the queue into
 * raw stick and button state, derive mapped axis and button values through each device's hardware
 * map, then clear per-frame flags. A JoystickRecordStore lives across rebuilds, so a device that
 * comes back keeps its input-manager id and Rewired id. Rewired reads results through the
 * UpdateControllerData delegate.
 */
using System;
using System.Collections.Generic;
using Rewired;
using Rewired.Interfaces;
using Rewired.Data;
using Rewired.Data.Mapping;
using Rewired.Platforms;
using Rewired.Utils;
using Rewired.Utils.Classes.Utility;

using OsxMap = Rewired.Data.Mapping.HardwareJoystickMap.Platform_OSX_Base;
using InternalDriverMap = Rewired.Data.Mapping.HardwareJoystickMap.Platform_InternalDriver_Base;
using CustomMap = Rewired.Data.Mapping.HardwareJoystickMap.Platform_Custom;


/**

Rewired: OSX PlatformInputManager

*/
class JoystickInputManager : PlatformInputManager {
    /// <summary>
    /// Compile-time constants that describe the delivery model: element changes arrive through
    /// monitor callbacks, are queued, and are drained inside Update.
    /// </summary>
    public const bool UseDirectPolling = false;
    public const bool IsUpdateAsync = true;

    /// <summary>
    /// Returned as-is by inputSourceType; being a cast constant, it cannot change for the life of
    /// the manager.
    /// </summary>
    private const Rewired.InputSource platformInputSource = (Rewired.InputSource)3;

    /**
    
    Stores the ConfigVars for this session. 

    */
    ConfigVars configVars;

    /**
    Watches the system for HID devices and their element changes.
    */
    HidDeviceMonitor deviceMonitor;

    /// <summary>
    /// Always set to the length of the list built in RebuildDevices, and every loop over joysticks
    /// is bounded by it, so the two must stay equal.
    /// </summary>
    private int joystickCount;
    /// <summary>
    /// Replaced by a new list on each rebuild and left sorted by inputManagerId when AssignIds
    /// finishes.
    /// </summary>
    List<JoystickDevice> joysticks;
    /// <summary>
    /// Created once in Initialize and never replaced, so ids recorded for a device survive any
    /// number of rebuilds and reconnects.
    /// </summary>
    JoystickRecordStore recordStore;

    /// <summary>
    /// Set by the connect/disconnect handlers and consumed at the start of the next Update, which
    /// calls RefreshDevices.
    /// </summary>
    bool deviceResetPending;
    /// <summary>
    /// Holds the method-group conversion made once in the constructor, so every
    /// GetInputDataUpdateDelegate call returns the same delegate instance.
    /// </summary>
    Action<int, ControllerDataUpdater> inputDataUpdateDelegate;
    /// <summary>
    /// Filled by OnElementValueChanged and drained by DispatchEvents or ClearEventQueue; every
    /// enqueue and dequeue happens while eventLock is held.
    /// </summary>
    Queue<PendingJoystickEvent> eventQueue;
    /// <summary>
    /// False from a connect/disconnect notice until the following refresh, so element changes that
    /// refer to the outgoing device list are dropped rather than queued.
    /// </summary>
    private bool acceptingEvents;
    /// <summary>
    /// Always this instance; see the constructor.
    /// </summary>
    PlatformInputManager primaryInputManagerInstance;

    /**
    Helper object for tracking system sleep/wake.
    */
    private Rewired.OSX.SystemSleepHelper sleepHelper;

    /// <summary>
    /// Shared lock between the monitor callbacks that enqueue events and the Update-side code that
    /// drains or clears the queue.
    /// </summary>
    private readonly object eventLock;

    /// <summary>
    /// Handed to every JoystickDevice, which calls it once while being constructed to look up its
    /// hardware map from its hardware info.
    /// </summary>
    private Func<BridgedControllerHWInfo, HardwareJoystickMap_InputManager> getHardwareJoystickMap;
    /// <summary>
    /// Called only for a joystick that matched neither a surviving previous device nor a stored
    /// record, to get a fresh Rewired id.
    /// </summary>
    private Func<int> getNewJoystickId;

    /**
    
    Initialize the Input Manager.

    */
    public JoystickInputManager(ConfigVars configVars, Func<BridgedControllerHWInfo, HardwareJoystickMap_InputManager> getHardwareJoystickMap_InputManager, Func<int> getNewJoystickId) {
        // Readonly, so it must be created here; it exists before Initialize creates the queue it
        // guards.
        eventLock = new System.Object();
        // read ConfigVars
        this.configVars = configVars;

        getHardwareJoystickMap = getHardwareJoystickMap_InputManager;
        this.getNewJoystickId = getNewJoystickId;

        // The manager reports itself as the primary input manager.
        primaryInputManagerInstance = this;

        // Converting the method group once avoids allocating a new delegate on every
        // GetInputDataUpdateDelegate call.
        inputDataUpdateDelegate = UpdateControllerData;

        // initialize device lists
        joysticks = new List<JoystickDevice>();

        // initialize system sleep helper
        sleepHelper = new Rewired.OSX.SystemSleepHelper();
    }

    /** 
    
    Gets the total number of devices detected by the input manager.

    */
    [CustomObfuscation(rename = false)]
    public override int deviceCount {
        get {
            // Counts the devices from the most recent rebuild, not a live system query, so it only
            // changes when RebuildDevices runs.
            return joystickCount;
        }
    }

    /** 
    
    Gets the primary input manager controlling this session. 

    */
    [CustomObfuscation(rename = false)]
    public override PlatformInputManager primaryInputManager {
        get {
            // Set to this in the constructor and never reassigned.
            return primaryInputManagerInstance;
        }
    }

    /**
    
    The IInputSource associated with this Input Manager. None is provided.

    */
    [CustomObfuscation(rename = false)]
    public override Rewired.Interfaces.IInputSource inputSource {
        get {
            // No IInputSource object exists for this manager; callers must handle null.
            return null;
        }
    }

    /**
    
    The input source type.

    */
    [CustomObfuscation(rename = false)]
    public override Rewired.InputSource inputSourceType {
        get {
            // Fixed value from the constant above.
            return platformInputSource;
        }
    }

    /** 
    
    Initializes the Input Manager. 

    */
    [CustomObfuscation(rename = false)]
    public override void Initialize() {
        // create the joystick record store
        recordStore = new JoystickRecordStore();

        // create event queue
        eventQueue = new Queue<PendingJoystickEvent>(24); // initial capacity

        // create the device monitor
        deviceMonitor = new HidDeviceMonitor(
            true, 
            configVars.GetPlatformVar_useEnhancedDeviceSupport(), 
            OnElementValueChanged,
            OnDeviceConnected,
            OnDeviceDisconnected);

        // register for application focus changes
        Rewired.ReInput.ApplicationFocusChangedEvent += OnApplicationFocusChanged;
    }

    /** 
    
    Updates the Input Manager. 

    */
    [CustomObfuscation(rename = false)]
    public override void Update(UpdateLoopType currentUpdateLoop) {
        // The rebuild runs before the monitor update and before dispatch, so events queued after
        // the reset are applied to the refreshed joystick list.
        if(deviceResetPending) { // first reset or device lost
            RefreshDevices();
        }

        // update device info with our device watcher
        deviceMonitor.Update();

        // set the current update loop on all devices
        for(int i = 0; i < joystickCount; i++) {
            if(joysticks[i] == null) continue;

            // Buttons learn the current loop before DispatchEvents and UpdateJoysticks write
            // values, so writes that target only the current loop (ReadDriverValues) land in the
            // right slot.
            joysticks[i].SetUpdateLoop(currentUpdateLoop);
        }

        // Pass the queued events to the joysticks
        DispatchEvents();

        // Update each device with new HW information
        UpdateJoysticks();

        // clear per-frame flags
        for(int i = 0; i < joystickCount; i++) {
            if(joysticks[i] == null) continue;

            // Runs after UpdateJoysticks so this frame's reads still see the press flags; it also
            // calls UpdateFinished on each HidDevice.
            joysticks[i].ClearWasTrueThisFrame();
        }

        // update system wake/sleep handler
        sleepHelper.Update();
    }

    /** 
    
    Performs cleanup of the Input Manager on shutdown. 

    */
    [CustomObfuscation(rename = false)]
    public override void OnDestroy() {
        // Each resource is nulled after disposal, so a second OnDestroy call skips the Dispose
        // calls.
        if(deviceMonitor != null) {
            deviceMonitor.Dispose();
            deviceMonitor = null;
        }

        // The sleep helper is disposed here too; it is shared with every JoystickDevice through
        // its HadInput delegate.
        if(sleepHelper != null) {
            sleepHelper.Dispose();
            sleepHelper = null;
        }

        // unregister
        Rewired.ReInput.ApplicationFocusChangedEvent -= OnApplicationFocusChanged;
    }

    /** 
    
    Gets the delegate used to get updated controller data. 

    @return
    The input data update delegate.

    */
    [CustomObfuscation(rename = false)]
    public override Action<int, ControllerDataUpdater> GetInputDataUpdateDelegate() {
        // Returns the cached delegate built in the constructor, which points to
        // UpdateControllerData.
        return inputDataUpdateDelegate;
    }

    /**

    Fills the ControllerData of the specified joystick. 

    @see
    GetInputDataUpdateDelegate

    @param inputManagerId
    The Rewired InputManager-specific joystick ID.

    */
    [CustomObfuscation(rename = false)]
    public override void UpdateControllerData(int inputManagerId, ControllerDataUpdater data) {

        // update data of specified joystick
        for(int i = 0; i < joystickCount; i++) {
            // Linear search by inputManagerId; the list is sorted by that id, but the lookup does
            // not rely on the order.
            if(joysticks[i].inputManagerId == inputManagerId) {
                // FillData throws when the joystick's mapped axis or button count differs from the
                // updater's, and it silently does nothing for an inactive joystick.
                joysticks[i].FillData(data);
                // Stops at the first match; ids are unique after AssignIds, so at most one
                // joystick can match.
                return;
            }
        }

        // Joystick not found
        Logger.LogError("Invalid joystick Id " + inputManagerId + "!");
    }

    /**

    Called when the system detects a new device. 

    */
    [CustomObfuscation(rename = false)]
    public override void SystemDeviceConnected() {
        // flag post-device reset
        deviceResetPending = true;
        // Together with deviceResetPending, this drops element events until the next Update has
        // refreshed the device list.
        acceptingEvents = false;

        // Raised after the flags are set, so listeners run with the reset already pending.
        if(_SystemDeviceConnectedEvent != null) _SystemDeviceConnectedEvent();
    }

    /**
    
    Called when a device is unplugged. 

    */
    [CustomObfuscation(rename = false)]
    public override void SystemDeviceDisconnected() {
        // flag post-device reset
        deviceResetPending = true;
        // Same reset handling as a connection: the device list is rebuilt on the next Update.
        acceptingEvents = false;

        // Raised after the reset flags are set, like the connect event.
        if(_SystemDeviceDisconnectedEvent != null) _SystemDeviceDisconnectedEvent();
    }

    /**
    
    Sets the Unity joystick ID for the joystick in the Input Manager's joystick list using its Rewired InputManager-specific device ID. 

    @param joystickId
    The Rewired InputManager-specific joystick ID.

    @param unityJoystickId
    The Unity-specific joystick ID.

    */
    [CustomObfuscation(rename = false)]
    public override void SetUnityJoystickId(int joystickId, int unityJoystickId) {
    }

    /**
    
    Gets a unified mouse data source. 

    */
    [CustomObfuscation(rename = false)]
    public override IUnifiedMouseSource GetUnifiedMouseSource() {
        // no unified mouse source
        return null;
    }

    /**

    Gets a unified keyboard data source. 

    */
    [CustomObfuscation(rename = false)]
    public override IUnifiedKeyboardSource GetUnifiedKeyboardSource() {
        // no unified keyboard source
        return null;
    }



    /**
    
    Rebuilds the joystick list from the devices currently attached. 

    */
    void RebuildDevices() {
        // Asks the monitor for a fresh device list before rebuilding; unlike RefreshDevices, it
        // rebuilds without checking whether anything changed.
        RebuildDevices(GetConnectedDevices());
    }

    /// <summary>
    /// Builds one JoystickDevice per HidDevice, carries ids and state over from the old list or the
    /// record store, tells listeners about removed devices and then added ones, and finally
    /// re-enables event intake.
    /// </summary>
    void RebuildDevices(List<HidDevice> deviceList) {
        // The old list is kept so inactive entries can be reported and surviving entries can hand
        // their ids and state to the new joysticks.
        List<JoystickDevice> previousDeviceList = joysticks;
        int numPreviousDevices = joystickCount;

        // initialize recreated device list
        joysticks = new List<JoystickDevice>();
        // The count is set before the list is filled; the loop below adds exactly this many
        // entries.
        joystickCount = deviceList.Count;

        // remove inactive devices from the previous list
        List<JoystickDevice> lostDevices = new List<JoystickDevice>();
        // Walks backwards so RemoveAt never shifts an entry that has not been visited yet;
        // inactive devices are pulled out here and always reported as disconnected.
        for(int i = numPreviousDevices - 1; i >= 0; i--) {
            if(previousDeviceList[i] == null) continue;
            if(previousDeviceList[i].IsActive) continue;

            lostDevices.Add(previousDeviceList[i]);
            previousDeviceList.RemoveAt(i);
        }
        // Recounts after the removals, so the matching loops below index only the surviving active
        // entries.
        numPreviousDevices = previousDeviceList != null ? previousDeviceList.Count : 0;

        // create a joystick for each device
        for(int i = 0; i < joystickCount; i++) {
            // HardwareIndex is the device's position in the monitor's list; sleepHelper.HadInput
            // becomes the wake delegate, so input on any device reports activity to the sleep
            // helper.
            joysticks.Add(new JoystickDevice(deviceList[i], i, getHardwareJoystickMap, sleepHelper.HadInput));
        }

        // keep ids of devices that were already connected
        AssignIds(numPreviousDevices, joystickCount, previousDeviceList, joysticks);

        // update listeners
        for(int i = 0; i < joystickCount; i++) {
            // Raised for every joystick in the rebuilt list, already-connected ones included, in
            // inputManagerId order after AssignIds.
            if(_UpdateControllerInfoEvent != null) _UpdateControllerInfoEvent(new UpdateControllerInfoEventArgs(joysticks[i]));
        }

        // The new-versus-old comparison below decides which joysticks are reported as connected
        // and which as disconnected.
        List<JoystickDevice> connectedDevices = new List<JoystickDevice>();
        List<JoystickDevice> disconnectedDevices = new List<JoystickDevice>();
        // Devices already found inactive are listed as disconnected before the matching starts.
        disconnectedDevices.AddRange(lostDevices);

        // find joysticks that were not connected before
        for(int i = 0; i < joystickCount; i++) {
            bool found = false;
            for(int j = 0; j < numPreviousDevices; j++) {
                // Strict device matching: a new joystick that matches no surviving old one counts
                // as newly connected. Example: old A and B, now A and C gives C connected and B
                // disconnected.
                if(joysticks[i].joystick.Matches(previousDeviceList[j].joystick, true)) {
                    found = true;
                    break;
                }
            }
            // Example: old A and B, now A and C adds C here.
            if(!found) connectedDevices.Add(joysticks[i]);
        }

        // find previous joysticks that are no longer connected
        for(int i = 0; i < numPreviousDevices; i++) {
            bool found = false;
            for(int j = 0; j < joystickCount; j++) {
                // The reverse check finds old devices that no new joystick matches.
                if(previousDeviceList[i].joystick.Matches(joysticks[j].joystick, true)) {
                    found = true;
                    break;
                }
            }
            // The same example adds B here; a device removed as inactive earlier is no longer in
            // this list and is not reported twice.
            if(!found) disconnectedDevices.Add(previousDeviceList[i]);
        }

        // notify listeners of joysticks removed
        for(int i = 0; i < disconnectedDevices.Count; i++) {
            // Every disconnect is reported before any connect, so listeners see removals first.
            NotifyConnectionChanged(disconnectedDevices[i], false);
        }

        // notify listeners of joysticks added
        for(int i = 0; i < connectedDevices.Count; i++) {
            // ToBridgedController returns null for an inactive joystick, so a device that went
            // inactive during the rebuild is reported with a null controller.
            NotifyConnectionChanged(connectedDevices[i], true);
        }

        // done; accept events again
        acceptingEvents = true;
    }

    /**

    Dispatches pending events to joysticks. 

    */
    void DispatchEvents() {
        // The lock is held while the whole queue is drained, so a callback that tries to enqueue
        // waits until the queue is empty.
        lock(eventLock) {
            while(eventQueue.Count > 0) {
                // Events are applied in arrival order, so a later value for the same element
                // overwrites an earlier one within one frame.
                PendingJoystickEvent eventData = eventQueue.Dequeue();

                // find the joystick that sent the event
                for(int i = 0; i < joystickCount; i++) {
                    // Reference comparison between each joystick's device and the event source; an
                    // event whose source matches no current joystick is discarded, but its object
                    // is still recycled below.
                    if(joysticks[i].joystick != eventData.Source) {
                        continue;
                    }

                    // The int component maps onto StickComponent: 0 X axis, 1 Y axis, 2 other axis
                    // by index, 3 hat, 4 button.
                    joysticks[i].SetStickValue((StickComponent)eventData.Component, eventData.StickIndex, eventData.Index, eventData.Value, eventData.Timestamp);
                    // Only one joystick can own a source, so the search stops at the first match.
                    break;
                }

                // return the event object to the pool
                PendingJoystickEvent.Recycle(eventData);
            }
        }
    }

    /**
    
    Updates all joysticks. 

    */
    void UpdateJoysticks() {

        for(int i = 0; i < joystickCount; i++) {
            if(joysticks[i] == null) continue;

            // Each joystick updates its device, reads driver values when it is a custom driver,
            // and recomputes its mapped axes and buttons.
            joysticks[i].Update();
        }
    }

    /**

    Gets a list of all devices attached to the system by querying the device monitor. 

    */
    List<HidDevice> GetConnectedDevices() {
        // Makes the monitor re-enumerate before its device collection is read.
        deviceMonitor.RefreshAndCountDevices();

        // Copies into a new list, so later changes inside the monitor do not alter the snapshot
        // used for this rebuild.
        return new List<HidDevice>(deviceMonitor.GetDevices());
    }

    /**

    Ensures input manager ids and Rewired ids persist through device changes.

    @param numPreviousDevices
    Number of tracked devices before the change

    @param numCurrentDevices
    Number of devices now connected

    @param previousJoysticks
    Joysticks tracked before the change

    @param currentJoysticks
    Joysticks created for the devices now connected

    */
    void AssignIds(int numPreviousDevices, int numCurrentDevices, List<JoystickDevice> previousJoysticks, List<JoystickDevice> currentJoysticks) {
        // Puts the joysticks in monitor order, so the passes below give ids in hardware-index
        // order.
        if(numCurrentDevices > 0) {
            currentJoysticks.Sort(JoystickDevice.CompareByHardwareIndex);
        }

        // copy state from previously connected joysticks
        if(numPreviousDevices > 0 && numCurrentDevices > 0) {
            // The strict pass runs first, so exact matches claim their previous state before the
            // relaxed pass can pair a joystick with a lookalike; both passes skip joysticks that
            // already have an id.
            CopyStateFromPrevious(numCurrentDevices, currentJoysticks, numPreviousDevices, previousJoysticks, JoystickRecordStore.MatchMode.Strict);
            // Relaxed pass for joysticks the strict pass left at -1.
            CopyStateFromPrevious(numCurrentDevices, currentJoysticks, numPreviousDevices, previousJoysticks, JoystickRecordStore.MatchMode.Relaxed);
        }

        // reuse ids of joysticks seen before
        AssignIdsFromRecords(numCurrentDevices, currentJoysticks, JoystickRecordStore.MatchMode.Strict);
        // Records are consulted only after previous devices, so a device that is still connected
        // keeps its live state ahead of a stored record.
        AssignIdsFromRecords(numCurrentDevices, currentJoysticks, JoystickRecordStore.MatchMode.Relaxed);

        // give new ids to the rest
        for(int i = 0; i < numCurrentDevices; i++) {
            // Every joystick still at -1 gets the lowest unused input-manager id, a fresh Rewired
            // id and a new record. Example: ids 0 and 2 in use gives this joystick 1.
            var joystick = currentJoysticks[i];
            if(joystick == null) continue;
            // Joysticks that got an id from a previous device or a record are left alone.
            if(joystick.inputManagerId >= 0) continue;

            // GetFreeInputManagerId scans the current list, which already includes ids assigned
            // earlier in this loop, so no two joysticks receive the same value.
            joystick.inputManagerId = GetFreeInputManagerId(currentJoysticks);
            joystick.rewiredId = getNewJoystickId();
            // A record is written, so the device can get its ids back after a later reconnect.
            recordStore.AddRecord(joystick);
        }

        // Final order is by inputManagerId, which is the order listeners and UpdateControllerData
        // see.
        currentJoysticks.Sort(JoystickDevice.CompareByInputManagerId);
    }

    /// <summary>
    /// Sets inputManagerId to -1 on every non-null joystick that holds the given id, except the one
    /// at list position count.
    /// </summary>
    void ClearDuplicateInputManagerId(List<JoystickDevice> joysticks, int count, int inputManagerId) {
        int length = joysticks.Count;
        for(int i = 0; i < length; i++) {
            if(i != count && joysticks[i] != null && joysticks[i].inputManagerId == inputManagerId) {
                joysticks[i].inputManagerId = -1;
            }
        }
    }

    /// <summary>
    /// Returns true unless a non-null joystick already holds the id; an empty list always returns
    /// true.
    /// </summary>
    bool IsInputManagerIdFree(List<JoystickDevice> joysticks, int inputManagerId) {
        int length = joysticks.Count;
        for(int i = 0; i < length; i++) {
            if(joysticks[i] == null) continue;

            if(joysticks[i].inputManagerId == inputManagerId) {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Returns the smallest non-negative id that no non-null joystick holds. Example: ids 0, 1 and
    /// 3 give 2. The loop always ends, because n joysticks can hold at most n ids, so some value
    /// from 0 to n is free.
    /// </summary>
    int GetFreeInputManagerId(List<JoystickDevice> joysticks) {
        int numJoysticks = joysticks.Count;
        int inputManagerId = 0;
        while(true) {

            bool exists = false;
            for(int i = 0; i < numJoysticks; i++) {
                if(joysticks[i] == null) continue;

                if(joysticks[i].inputManagerId == inputManagerId) {
                    exists = true;
                    break;
                }
            }

            if(!exists) return inputManagerId;

            inputManagerId++;
        }
    }

    /// <summary>
    /// Returns false for a null list; otherwise reports whether any joystick already holds the
    /// given Rewired id.
    /// </summary>
    bool ContainsRewiredId(List<JoystickDevice> current, int rewiredId) {
        if(current == null) return false;
        int numCurrent = current.Count;
        for(int i = 0; i < numCurrent; i++) {
            if(current[i].rewiredId == rewiredId) {
                return true;
            }
        }

        return false;
    }


    /// <summary>
    /// For each joystick without an id, takes ids and input state from the first previous device
    /// whose Rewired id is not yet taken and that scores a match in this mode.
    /// </summary>
    void CopyStateFromPrevious(int count, List<JoystickDevice> current, int numPrevious, List<JoystickDevice> previous, JoystickRecordStore.MatchMode matchMode) {
        // ScoreMatch returns only 0 or 2, so both thresholds pass exactly on a match; the modes
        // differ only in the strict flag passed to the device comparison.
        int requiredScore = matchMode == JoystickRecordStore.MatchMode.Strict ? 2 : 1;
        bool strict = matchMode == JoystickRecordStore.MatchMode.Strict;

        for(int i = 0; i < count; i++) {
            var joystick = current[i];
            if(joystick == null) continue;

            // Only joysticks still at -1 are considered, so the relaxed pass cannot overwrite a
            // strict result.
            if(joystick.inputManagerId >= 0) continue; // already assigned

            for(int j = 0; j < numPrevious; j++) {
                var device = previous[j];
                if(device == null) continue;
                // Once a joystick copies a previous device's Rewired id, later iterations see it
                // here, so two joysticks never inherit the same one.
                if(ContainsRewiredId(current, device.rewiredId)) continue; // id is already in use

                if(joystick.ScoreMatch(device, strict) < requiredScore) continue;

                // CopyStateFrom does nothing for an inactive joystick, which then stays at -1 and
                // falls through to the record and fresh-id passes.
                joystick.CopyStateFrom(device);
                // Updates the record with this Rewired id, or adds one, so the pairing is
                // remembered.
                recordStore.Store(joystick);
                // First match in previous-list order wins.
                break;
            }
        }
    }

    /// <summary>
    /// For each joystick without an id, takes the ids of the first stored record that matches in
    /// this mode and whose Rewired id no current joystick holds.
    /// </summary>
    void AssignIdsFromRecords(int count, List<JoystickDevice> joysticks, JoystickRecordStore.MatchMode matchMode) {
        for(int i = 0; i < count; i++) {
            var joystick = joysticks[i];
            if(joystick == null) continue;

            // do not override joysticks that already have input manager IDs
            if(joystick.inputManagerId >= 0) continue;

            // Records are searched in insertion order, and a record whose Rewired id is already in
            // use is skipped.
            var match = FindUnassignedRecord(joystick, joysticks, matchMode);
            if(match == null) continue;

            int inputManagerId = match.inputManagerId;
            // FindUnassignedRecord already skips records with a negative id; this check repeats
            // that rule.
            if(inputManagerId < 0) continue;

            // The record's input-manager id may now belong to another joystick. Example: the
            // record says 0, another joystick holds 0, so this one gets the lowest free id and the
            // record is rewritten to match.
            if(!IsInputManagerIdFree(joysticks, inputManagerId)) {
                // ID in use, so reassign the record to an unused one
                inputManagerId = GetFreeInputManagerId(joysticks);
                match.inputManagerId = inputManagerId;
            }

            joystick.inputManagerId = inputManagerId;
            // The Rewired id is always restored from the record, even when the input-manager id
            // had to change.
            joystick.rewiredId = match.rewiredId;
            // Store finds the record by Rewired id and refreshes its hardware fields to match this
            // device.
            recordStore.Store(joystick);
        }
    }

    /// <summary>
    /// Returns the first record in insertion order that has a valid id, matches the joystick in
    /// this mode, and whose Rewired id no joystick in the list holds; otherwise null.
    /// </summary>
    JoystickRecordStore.JoystickRecord FindUnassignedRecord(JoystickDevice joystick, List<JoystickDevice> joysticks, JoystickRecordStore.MatchMode matchMode) {
        var records = recordStore.records;
        for(int i = 0; i < records.Count; i++){
            // skip invalid records
            if(records[i].inputManagerId < 0) continue;

            // idOnly is false here, so a record can match on structure and identity fields, not
            // only on an equal Rewired id.
            if(!records[i].Matches(joystick, matchMode, false)) continue;

            // skip records that are already assigned
            if(ContainsRewiredId(joysticks, records[i].rewiredId)) continue;

            // The record object is returned, not a copy, so AssignIdsFromRecords can rewrite its
            // input-manager id.
            return records[i];
        }

        return null;
    }



    /// <summary>
    /// Rebuilds only when the device set differs from the current joysticks, then clears the reset
    /// flags either way, so event intake resumes even when nothing changed.
    /// </summary>
    void RefreshDevices() {
        // refresh driver information
        List<HidDevice> deviceList = GetConnectedDevices();
        // The same device snapshot is used for the check and the rebuild, so both see one
        // consistent list.
        if(HaveDevicesChanged(deviceList)) {
            RebuildDevices(deviceList);
        }

        // this update handled the joystick reset
        deviceResetPending = false;
        acceptingEvents = true;
    }

    /// <summary>
    /// Returns true when any current joystick is inactive, any device has no matching joystick, or
    /// any joystick has no matching device; equal sets return false.
    /// </summary>
    bool HaveDevicesChanged(List<HidDevice> deviceList) {
        // Check for joysticks that are no longer active
        for(int i = 0; i < joystickCount; i++) {
            // An inactive joystick forces a rebuild even if its device still appears in the list.
            if(joysticks[i] != null && !joysticks[i].IsActive) return true;
        }

        int numDevices = deviceList.Count;

        // Check for devices without a joystick
        for(int i = 0; i < numDevices; i++) {
            bool foundMatch = false;
            for(int j = 0; j < joystickCount; j++) {
                // Strict device match, the same comparison RebuildDevices uses to decide connects
                // and disconnects.
                if(deviceList[i].Matches(joysticks[j].joystick, true)) {
                    foundMatch = true;
                    break;
                }
            }
            if(!foundMatch) return true;
        }

        // Check for joysticks without a device
        for(int i = 0; i < joystickCount; i++) {
            if(joysticks[i] == null) continue;

            bool foundMatch = false;
            for(int j = 0; j < numDevices; j++) {
                if(joysticks[i].joystick.Matches(deviceList[j], true)) {
                    foundMatch = true;
                    break;
                }
            }
            // Together with the previous loop, this catches both added and removed devices in any
            // mix.
            if(!foundMatch) return true;
        }

        return false;
    }

    /// <summary>
    /// A connect passes a BridgedController built from the joystick; a disconnect passes args built
    /// from its Rewired id, which works even for an inactive joystick because that builder has no
    /// activity check.
    /// </summary>
    void NotifyConnectionChanged(JoystickDevice joy, bool notifyConnected) {
        if(notifyConnected) {
            // notify listener of connection
            if(_DeviceConnectedEvent != null) _DeviceConnectedEvent(joy.ToBridgedController());
        } else {
            // notify listener of disconnection
            if(_DeviceDisconnectedEvent != null) _DeviceDisconnectedEvent(joy.ToControllerDisconnectedEventArgs());
        }
    }

    void OnElementValueChanged(JoystickElement sender, int component, int stickIndex, int index, int value) {
        // Changes that arrive between a connect/disconnect notice and the next refresh are dropped
        // here.
        if(!acceptingEvents) return;

        // reject if sender not found
        if(sender == null) return;

        // reject input when not in focus if runInBackground is disabled
        if(!Rewired.ReInput.applicationRunInBackground && !Rewired.ReInput.IsInputAllowed(ControllerType.Joystick)) return;

        // The timestamp is taken when the event is queued, not when it is dispatched, so samples
        // keep the time of the callback.
        lock(eventLock) {
            // Pooled objects limit allocation per element change; each is returned to the pool
            // after dispatch or clearing.
            eventQueue.Enqueue(PendingJoystickEvent.Create(sender, component, stickIndex, index, value, Rewired.ReInput.realTime));
        }
    }

    void OnDeviceConnected() {
        // Queued events are discarded before the reset is flagged, so nothing recorded against the
        // outgoing device list reaches the rebuilt joysticks.
        ClearEventQueue();
        SystemDeviceConnected();
    }

    void OnDeviceDisconnected() {
        // Same ordering as for a connection.
        ClearEventQueue();
        SystemDeviceDisconnected();
    }

    /// <summary>
    /// Every discarded event goes back to the pool instead of being left for garbage collection.
    /// </summary>
    void ClearEventQueue() {
        lock(eventLock) {
            while(eventQueue.Count > 0) {
                PendingJoystickEvent.Recycle(eventQueue.Dequeue());
            }
        }
    }

    /// <summary>
    /// Acts only on focus loss when running in the background is off; queued joystick events are
    /// dropped if joystick input is then disallowed.
    /// </summary>
    void OnApplicationFocusChanged(bool receivingFocus) {
        if(!receivingFocus) {
            if(Rewired.ReInput.applicationRunInBackground) return;

            if(!Rewired.ReInput.IsInputAllowed(ControllerType.Joystick)) {
                // ClearEventQueue takes eventLock again; Monitor locks in C# are re-entrant, so
                // the nested lock does not deadlock.
                lock(eventLock) {
                    ClearEventQueue();
                }
            }
        }
    }

    /**     
    
    Rewired InputManager-specific joystick, used to store Rewired-specific data. 

    */
    private class JoystickDevice : IDisposable, IInputManagerJoystick, IInputManagerJoystickPublic {

        /// <summary>
        /// Minimum change in normalized units that counts as activity for the wake delegate.
        /// Example: 0.50 to 0.52 wakes, 0.50 to 0.505 does not.
        /// </summary>
        private const float AxisChangeThreshold = 0.01f;

        /// <summary>
        /// Compared with the platform of the loaded hardware map to choose between the two mapping
        /// code paths.
        /// </summary>
        private const InputPlatform osxPlatform = (InputPlatform)7;
        private const InputPlatform internalDriverPlatform = (InputPlatform)34;
        /// <summary>
        /// Compared with the source type of OSX-style map elements; the int constants below play
        /// the same role for custom-map elements.
        /// </summary>
        private const HardwareElementSourceTypeWithHat buttonSource = (HardwareElementSourceTypeWithHat)0;
        private const HardwareElementSourceTypeWithHat axisSource = (HardwareElementSourceTypeWithHat)1;
        private const HardwareElementSourceTypeWithHat hatSource = (HardwareElementSourceTypeWithHat)2;
        /// <summary>
        /// Compared with the int source type of custom-map elements in the internal-driver path.
        /// </summary>
        private const int customButtonSource = 0;
        private const int customAxisSource = 1;
        private const int customHatSource = 2;
        /// <summary>
        /// An axis-source mapping with this axis value always reads 0.
        /// </summary>
        private const OSXAxis noOsxAxis = (OSXAxis)0;
        private const OSXAxis osxXAxis = (OSXAxis)1;
        private const OSXAxis osxYAxis = (OSXAxis)2;
        private const OSXAxis osxOtherAxis = (OSXAxis)3;
        /// <summary>
        /// Selects whether a hat is read as a vertical or a horizontal axis.
        /// </summary>
        private const AxisDirection verticalHatDirection = (AxisDirection)0;
        private const AxisDirection horizontalHatDirection = (AxisDirection)1;
        /// <summary>
        /// Hat type that requires the exact angle of a direction, with a narrower tolerance window;
        /// see GetHatButtonValue.
        /// </summary>
        private const HatType exactHatType = (HatType)1;
        /// <summary>
        /// Device type written into hardware info by FillInfo.
        /// </summary>
        private const ControlDeviceType joystickDeviceType = (ControlDeviceType)2;

        /// <summary>
        /// Backing field; -1 until AssignIds or CopyStateFrom sets it.
        /// </summary>
        private int rewiredIdValue;
        [CustomObfuscation(rename = false)]
        public int rewiredId {
            get { return rewiredIdValue; }
            set { rewiredIdValue = value; }
        }

        /// <summary>
        /// Backing field; -1 means unassigned, and the id-assignment passes test for values of 0
        /// and above.
        /// </summary>
        private int inputManagerIdValue;
        [CustomObfuscation(rename = false)]
        public int inputManagerId {
            get { return inputManagerIdValue; }
            set { inputManagerIdValue = value; }
        }

        /// <summary>
        /// Copied from the device at construction and exposed through systemId.
        /// </summary>
        private int systemIdValue;

        /// <summary>
        /// Position in the monitor's device list when this joystick was built; used by
        /// CompareByHardwareIndex.
        /// </summary>
        public readonly int HardwareIndex;

        /// <summary>
        /// Comes from the hardware map's identifier; Guid.Empty marks an unknown controller.
        /// </summary>
        public System.Guid HardwareGuid;
        public string controllerName;

        /// <summary>
        /// The underlying device; readonly, so it is never swapped, and ReleaseResources does not
        /// dispose it.
        /// </summary>
        public readonly HidDevice joystick;

        /// <summary>
        /// Non-zero only for Fallback devices; it sizes sticks and bounds every stick index check.
        /// </summary>
        public readonly int stickCount;

        /// <summary>
        /// Starts as the hardware axis count, then LoadHardwareMap replaces it with the mapped
        /// count, which sizes axisValues and FillData.
        /// </summary>
        public int axisCount;
        [CustomObfuscation(rename = false)]
        public string name {
            get {
                // A map named exactly "Unknown Controller" makes the name fall back to the
                // device's product name.
                if(controllerName == "Unknown Controller") return joystick.ProductName;

                return controllerName;
            }
        }

        [CustomObfuscation(rename = false)]
        public long? systemId {
            // The int id widens to long?, so this is never null.
            get { return systemIdValue; }
        }

        [CustomObfuscation(rename = false)]
        public int unityId {
            // Always 0 here.
            get { return 0; }
        }

        [CustomObfuscation(rename = false)]
        public System.Guid instanceGuid {
            get {
                // Guid.Empty once the device is inactive or disposed.
                if(!IsActive) return System.Guid.Empty;
                return joystick.InstanceGuid;
            }
        }

        [CustomObfuscation(rename = false)]
        public System.Guid persistentGuid {
            // Same value as instanceGuid, including Guid.Empty when inactive.
            get { return instanceGuid; }
        }

        [CustomObfuscation(rename = false)]
        public Rewired.Controller.Extension extension {
            get {
                // Null when inactive; otherwise taken from the device.
                if(!IsActive) return null;
                return joystick.Extension;
            }
        }

        /// <summary>
        /// Mapped button count after LoadHardwareMap; it sizes buttonStates and bounds FillData.
        /// </summary>
        public int buttonCount;
        /// <summary>
        /// The three hardware counts are fixed at construction and bound every raw index check.
        /// </summary>
        public readonly int hardwareAxisCount;
        public readonly int hardwareButtonCount;
        public readonly int hardwareHatCount;
        /// <summary>
        /// Raw positions per hardware axis, filled by ReadDriverValues for custom-driver devices;
        /// empty for Fallback devices, whose axes live in sticks.
        /// </summary>
        public readonly float[] axisPositions;
        /// <summary>
        /// Raw hat values per hardware hat, in hundredths of a degree or negative when centered;
        /// filled by ReadDriverValues.
        /// </summary>
        public readonly int[] hatValues;
        /// <summary>
        /// One state per hardware button, indexed by hardware button number.
        /// </summary>
        public readonly JoystickDevice.LoopButtonState[] buttons;
        /// <summary>
        /// One state per stick for Fallback devices; events from DispatchEvents write raw samples
        /// here.
        /// </summary>
        public readonly JoystickDevice.StickState[] sticks;
        /// <summary>
        /// One state per mapped button; UpdateButtonValues writes it and FillData reads it.
        /// </summary>
        public readonly JoystickDevice.PressureButtonState[] buttonStates;
        /// <summary>
        /// Mapped axis outputs in the range -1 to 1, written by UpdateAxisValues or SetAxisFromMap.
        /// </summary>
        public readonly float[] axisValues;
        // Keeps track of whether each axis has been moved at least once
        private readonly bool[] axisHasBeenPressed;

        /// <summary>
        /// Set by LoadHardwareMap; its map's platform decides which mapping path is used.
        /// </summary>
        private Rewired.HardwareJoystickMap_InputManager hardwareMap;

        private Func<BridgedControllerHWInfo, HardwareJoystickMap_InputManager> getHardwareJoystickMap;

        // called when input is detected so the system does not sleep
        private readonly Action wakeSystemDelegate;

        /// <summary>
        /// Fixed at construction from HardwareGuid; when false, CreateUnknownControllerHats returns
        /// null.
        /// </summary>
        private bool isUnknownController;

        /// <summary>
        /// Latched true on the first non-zero mapped axis or pressed mapped button, then passed to
        /// the updater in FillData.
        /// </summary>
        private bool hasReceivedInput;

        /// <summary>
        /// ReInput.absFrame at the last wake call; a wake is skipped while it still equals the
        /// current frame.
        /// </summary>
        private uint lastWakeFrame;

        /// <summary>
        /// Once set, IsActive returns false and most members do nothing.
        /// </summary>
        private bool disposed;


        /// <summary>
        /// The order matters: hardware counts are read from the device first, because
        /// LoadHardwareMap builds hardware info from them and then replaces axisCount and
        /// buttonCount with mapped counts that size the arrays below.
        /// </summary>
        public JoystickDevice(HidDevice joystick, int hardwareIndex, Func<BridgedControllerHWInfo, HardwareJoystickMap_InputManager> getHardwareJoystickMap_InputManager, Action wakeSystemDelegate) {
            this.joystick = joystick;
            getHardwareJoystickMap = getHardwareJoystickMap_InputManager;
            this.wakeSystemDelegate = wakeSystemDelegate;

            // Only Fallback devices are read as sticks; the device object is cast to
            // FallbackDriverFactory to get its stick count.
            stickCount = joystick.Kind == JoystickKind.Fallback ? ((FallbackDriverFactory)joystick).StickCount : 0;

            axisCount = joystick.AxisCount;
            buttonCount = joystick.ButtonCount;
            // Hardware counts are captured before LoadHardwareMap overwrites axisCount and
            // buttonCount.
            hardwareAxisCount = axisCount;
            hardwareButtonCount = buttonCount;
            hardwareHatCount = joystick.HatCount;

            // "null" Ids
            inputManagerIdValue = -1;
            rewiredIdValue = -1;

            // Stored for the systemId property.
            systemIdValue = joystick.SystemId;

            HardwareIndex = hardwareIndex;

            // BuildHardwareInfo checks IsActive, so an inactive device makes the map lookup
            // receive null.
            LoadHardwareMap();

            HardwareGuid = hardwareMap.hardwareMapIdentifier.guid;
            controllerName = hardwareMap.controllerName;
            // An empty map GUID marks the controller as unknown, which changes hat handling and
            // adds unknown-controller hats to the bridged info.
            isUnknownController = HardwareGuid == Guid.Empty; // unknown controller

            sticks = new StickState[stickCount];
            // Fallback devices get one StickState per stick and empty raw arrays; custom drivers
            // get raw arrays sized by hardware counts; any other kind throws
            // NotSupportedException, so no joystick is built.
            switch (joystick.Kind) {
                case JoystickKind.Fallback:
                    for(int i = 0; i < stickCount; i++) {
                        sticks[i] = new StickState(((FallbackDriverFactory)joystick).GetStick(i));
                    }
                    axisPositions = new float[0]; // prevent exceptions
                    hatValues = new int[0];
                    ArrayTools.Fill(axisPositions, -1.0f);
                    break;
                case JoystickKind.CustomDriver:
                    axisPositions = new float[hardwareAxisCount];
                    hatValues = new int[hardwareHatCount];
                    break;
                default:
                    throw new NotSupportedException();
            }

            // Raw buttons are sized by the hardware count and mapped states by the map count;
            // CreateButtonStates reads the map's button list for every mapped index.
            buttons = CreateButtons(hardwareButtonCount);
            buttonStates = CreateButtonStates(buttonCount);
            axisValues = new float[axisCount];
            axisHasBeenPressed = new bool[axisCount];
            // Runs last because it writes calibrated rest values into sticks, which must already
            // exist.
            InitializeAxisZeroPositions();
        }


        /**
        
        Gets whether this joystick is connected and valid. 

        */
        public bool IsActive {
            // False after disposal or when the device reports itself inactive; nearly every member
            // checks this first and quietly does nothing when it is false.
            get {
                if(disposed) return false;
                if(joystick == null) return false;
                return joystick.IsActive;
            }
        }

        /// <summary>
        /// Forwards to the device only when it is active and supports vibration; the device call
        /// takes the motor index first, the reverse of this method's parameter order.
        /// </summary>
        [CustomObfuscation(rename = false)]
        public void SetVibration(float amount, int motorIndex) {
            if(!IsActive) return;
            if(joystick == null) return;
            if(!joystick.SupportsVibration) return;

            joystick.SetVibration(motorIndex, amount, false);
        }

        [CustomObfuscation(rename = false)]
        public void StopVibration() {
            if(!IsActive) return;
            if(joystick == null) return;
            if(!joystick.SupportsVibration) return;

            joystick.StopVibration();
        }

        /**

        Checks to see if this joystick matches another joystick.

        */
        public int ScoreMatch(JoystickDevice other, bool strict) {
            // Returns 2 for an equal Rewired id or a device match, otherwise 0; an inactive
            // joystick always scores 0.
            if(!IsActive) return 0;

            // strict is passed through unchanged to the device comparison.
            if(other.rewiredIdValue == rewiredIdValue || other.joystick.Matches(joystick, strict)) {
                // matches; highest level
                return 2;
            }

            // doesn't match
            return 0;
        }

        /**
        
        Sets the input state of a joystick element. 

        */
        public void SetStickValue(StickComponent component, int stickIndex, int index, int value, double timestamp) {
            // Routes one raw element change to stick or button state; an inactive joystick ignores
            // it.
            if(!IsActive) return;

            // Buttons ignore stickIndex, so only non-button components are range-checked.
            if(component != StickComponent.Button && (stickIndex < 0 || stickIndex >= stickCount)) throw new ArgumentOutOfRangeException("stickIndex");

            // No stick is looked up for buttons.
            var stick = component == StickComponent.Button ? null : sticks[stickIndex];
            switch(component) {
                case StickComponent.XAxis:
                    // An X-axis value for a stick that has no X element throws instead of being
                    // stored.
                    if(!stick.hasXAxis) {
                        throw new Exception("Stick " + stickIndex + " has no X-Axis but a value was assigned to it!");
                    }
                    // Stores the raw integer value; NormalizeAxis scales it only when mapped
                    // values are computed.
                    stick.xAxis = new TimedAxisSample(value, timestamp);
                    return;

                case StickComponent.YAxis:
                    if(!stick.hasYAxis) {
                        throw new Exception("Stick " + stickIndex + " has no Y-Axis but a value was assigned to it!");
                    }
                    stick.yAxis = new TimedAxisSample(value, timestamp);
                    return;

                case StickComponent.ZAxis:
                    // The index selects an entry in otherAxes; SetOtherAxis throws when it is out
                    // of range.
                    stick.SetOtherAxis(index, value, timestamp);
                    return;

                case StickComponent.Hat:
                    // Stores the raw hat value; SetHat throws for an out-of-range index.
                    stick.SetHat(index, value, timestamp);
                    return;

                case StickComponent.Button:
                    // Buttons are per device, not per stick, so index is a hardware button number.
                    SetButtonValue(index, value, timestamp);
                    return;

                default:
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Throws for an index outside the hardware button range.
        /// </summary>
        void SetButtonValue(int hardwareButtonIndex, int value, double timestamp) {
            if(!IsActive) return;

            if(hardwareButtonIndex < 0 || hardwareButtonIndex >= hardwareButtonCount) throw new ArgumentOutOfRangeException("hardwareButtonIndex");

            // setForAllLoops is true, so every update loop sees this press with its event
            // timestamp.
            buttons[hardwareButtonIndex].SetValue(value, timestamp, true);
        }

        /**
        
        Copies the ids and input state of another joystick to this one. 

        */
        public void CopyStateFrom(JoystickDevice sourceJoystick) {
            // Copies ids and input state from a previous joystick for the same device; it does
            // nothing when this joystick is inactive or the source is null.
            if(!IsActive) return;
            if(sourceJoystick == null) return;

            inputManagerId = sourceJoystick.inputManagerId;
            rewiredId = sourceJoystick.rewiredId;

            // Each array is copied only up to the shorter length, so when layouts differ the extra
            // entries keep their own values.
            for(int i = 0, len = Rewired.Utils.MathTools.Min(buttons.Length, sourceJoystick.buttons.Length); i < len; i++) {
                buttons[i].CopyFrom(sourceJoystick.buttons[i]);
            }

            for(int i = 0, len = Rewired.Utils.MathTools.Min(sticks.Length, sourceJoystick.sticks.Length); i < len; i++) {
                sticks[i].CopyFrom(sourceJoystick.sticks[i]);
            }

            for(int i = 0, len = Rewired.Utils.MathTools.Min(buttonStates.Length, sourceJoystick.buttonStates.Length); i < len; i++) {
                buttonStates[i].CopyFrom(sourceJoystick.buttonStates[i]);
            }

            for(int i = 0, len = Rewired.Utils.MathTools.Min(axisValues.Length, sourceJoystick.axisValues.Length); i < len; i++) {
                axisValues[i] = sourceJoystick.axisValues[i];
            }

            for(int i = 0, len = Rewired.Utils.MathTools.Min(hatValues.Length, sourceJoystick.hatValues.Length); i < len; i++) {
                hatValues[i] = sourceJoystick.hatValues[i];
            }

            for(int i = 0, len = Rewired.Utils.MathTools.Min(axisPositions.Length, sourceJoystick.axisPositions.Length); i < len; i++) {
                axisPositions[i] = sourceJoystick.axisPositions[i];
            }

            for(int i = 0, len = Rewired.Utils.MathTools.Min(axisHasBeenPressed.Length, sourceJoystick.axisHasBeenPressed.Length); i < len; i++) {
                axisHasBeenPressed[i] = sourceJoystick.axisHasBeenPressed[i];
            }

            // The received-input latch carries over, so a reconnected device does not report
            // itself as fresh.
            hasReceivedInput = sourceJoystick.hasReceivedInput;
        }

        /**

        Sets the current update loop on all buttons. 

        */
        public void SetUpdateLoop(UpdateLoopType updateLoop) {
            // Passes the current loop to each hardware button's loop set; inactive joysticks skip
            // this.
            if(!IsActive) return;

            for(int i = 0; i < hardwareButtonCount; i++) {
                if(buttons[i] == null) continue;

                buttons[i].SetUpdateLoop(updateLoop);
            }
        }

        /**

        Reads new values from the device and updates the mapped axes and buttons. 

        */
        [CustomObfuscation(rename = false)]
        public void Update() {
            // Does nothing when inactive; otherwise updates the device, pulls raw driver values
            // for custom drivers, then recomputes mapped axes and buttons.
            if(!IsActive) return;

            joystick.Update();
            // Fallback devices get raw values through queued events instead, so only custom
            // drivers are read here.
            if(joystick.Kind == JoystickKind.CustomDriver) {
                ReadDriverValues();
            }

            // Mapped values come from raw state: stick samples, hardware buttons, or raw driver
            // arrays.
            UpdateAxisValues();
            UpdateButtonValues();
        }

        /**

        Finishes the device update and clears the wasTrueThisFrame flags on all buttons. 

        */
        public void ClearWasTrueThisFrame() {
            // Finishes the device's update and clears press flags only in each button's current
            // loop; ClearButtonPressFlags clears every loop.
            if(!IsActive) return;

            joystick.UpdateFinished();

            for(int i = 0; i < hardwareButtonCount; i++) {
                if(buttons[i] == null) continue;

                buttons[i].ClearWasTrueThisFrame();
            }
        }

        /// <summary>
        /// Clears the press flags in all update loops; unlike its siblings, it runs even when the
        /// joystick is inactive.
        /// </summary>
        public void ClearButtonPressFlags() {
            for(int i = 0; i < hardwareButtonCount; i++) {
                if(buttons[i] == null) continue;

                buttons[i].ClearAllWasTrueThisFrame();
            }
        }

        /**
        
        Updates controller data. 

        @param dataUpdater
        The ControllerDataUpdater instance to receive data.

        */
        [CustomObfuscation(rename = false)]
        public void FillData(ControllerDataUpdater dataUpdater) {
            // Copies mapped values into the updater; inactive joysticks leave it untouched.
            if(!IsActive) return;

            // Mapped counts must equal the updater's counts; a mismatch throws instead of writing
            // partially.
            if(axisCount != dataUpdater.axisCount || buttonCount != dataUpdater.buttonCount) {
                throw new Exception("This controller signature does not match the data object!");
            }

            for(int i = 0; i < axisCount; i++) {
                dataUpdater.axisValues[i] = axisValues[i];
                dataUpdater.axisHasBeenPressedOSXLinux[i] = axisHasBeenPressed[i];
            }

            for(int i = 0; i < buttonCount; i++) {
                // Pressure-sensitive buttons write their analog value; the others write a bool
                // that is true when the value is above 0.
                if(buttonStates[i].isPressureSensitive) {
                    dataUpdater.buttonPressureValues[i] = buttonStates[i].Value;
                } else {
                    dataUpdater.buttonValues[i] = buttonStates[i].Value > 0.0f;
                }
            }

            // Only ever raises the updater's flag, never clears it.
            if(hasReceivedInput && dataUpdater.hasReceivedInput == false) dataUpdater.hasReceivedInput = true;
        }


        /**
        
        Gets the joystick hardware info. 

        */
        public BridgedControllerHWInfo BuildHardwareInfo() {
            // Returns null when inactive, which LoadHardwareMap then passes to the map lookup.
            if(!IsActive) return null;

            var info = new BridgedControllerHWInfo();
            FillInfo(info);
            return info;
        }

        /**
        
        Gets the joystick data of the Joystick in this Input Manager.

        */
        [CustomObfuscation(rename = false)]
        public BridgedController ToBridgedController() {
            // Returns null when inactive; NotifyConnectionChanged passes the result on as it is.
            if(!IsActive) return null;

            var bridgedController = new BridgedController();
            FillInfo(bridgedController);
            return bridgedController;
        }

        /**

        Creates a ControllerDisconnectedEventArgs object from this controller. 

        */
        [CustomObfuscation(rename = false)]
        public ControllerDisconnectedEventArgs ToControllerDisconnectedEventArgs() {
            // Carries only the Rewired id and has no activity check, so it works for devices that
            // are already gone.
            return new ControllerDisconnectedEventArgs(rewiredIdValue);
        }



        /**
        
        Updates the mapped axis values from the hardware map. 

        */
        void UpdateAxisValues() {

            // Does nothing when the map defines no axes.
            if(axisCount <= 0) return;

            // The platform of the map selects the OSX-style path or the internal-driver path.
            InputPlatform platform = hardwareMap.map.platform;

            if(platform == osxPlatform) {
                // Map entries are read in order, and entry i writes mapped axis i.
                OsxMap.Axis[] axes = ((OsxMap)hardwareMap.map).Axes_orig;
                if(axes == null) return;

                for(int i = 0; i < axes.Length; i++) {
                    // A map with more axes than axisCount throws; one with fewer leaves the
                    // remaining axis values unchanged.
                    if(i >= axisCount) throw new Exception("Number of axes in hardware map does not match number of axes found in controller!");

                    float newVal = GetAxisValue(axes[i]);
                    // The wake delegate fires at most once per frame, and only for a change of at
                    // least AxisChangeThreshold.
                    if(lastWakeFrame != ReInput.absFrame && HasAxisChanged(axisValues[i], newVal)) {
                        if(wakeSystemDelegate != null) wakeSystemDelegate();
                        lastWakeFrame = ReInput.absFrame;
                    }

                    axisValues[i] = newVal;
                    // The per-axis latch and the device-wide latch are both set by the first
                    // non-zero value.
                    if(!axisHasBeenPressed[i] && newVal != 0.0f) {
                        axisHasBeenPressed[i] = true;
                    }
                    if(!hasReceivedInput && newVal != 0.0f) {
                        hasReceivedInput = true;
                    }
                }
            } else if(platform == internalDriverPlatform) {
                // The same steps as the OSX path, but values come from raw driver arrays through
                // GetInternalAxisValue.
                InternalDriverMap.Axis[] axes = ((InternalDriverMap)hardwareMap.map).Axes_orig;
                if(axes == null) return;

                for(int i = 0; i < axes.Length; i++) {
                    if(i >= axisCount) throw new Exception("Number of axes in hardware map does not match number of axes found in controller!");

                    float newVal = GetInternalAxisValue(axes[i]);
                    if(lastWakeFrame != ReInput.absFrame && HasAxisChanged(axisValues[i], newVal)) {
                        if(wakeSystemDelegate != null) wakeSystemDelegate();
                        lastWakeFrame = ReInput.absFrame;
                    }

                    axisValues[i] = newVal;
                    if(!axisHasBeenPressed[i] && newVal != 0.0f) {
                        axisHasBeenPressed[i] = true;
                    }
                    if(!hasReceivedInput && newVal != 0.0f) {
                        hasReceivedInput = true;
                    }
                }
            } else {
                // A map for any other platform throws.
                throw new ArgumentNullException();
            }
        }

        /**

        Updates the mapped button values from the hardware map. 

        */
        void UpdateButtonValues() {

            // Does nothing when the map defines no buttons.
            if(buttonCount <= 0) return;

            InputPlatform platform = hardwareMap.map.platform;

            if(platform == osxPlatform) {
                OsxMap.Button[] buttons_osx = ((OsxMap)hardwareMap.map).Buttons_orig;
                if(buttons_osx == null) return;

                for(int i = 0; i < buttons_osx.Length; i++) {
                    if(i >= buttonCount) throw new Exception("Number of buttons in hardware map does not match number of buttons found in controller!");

                    float newVal = GetButtonValue(buttons_osx[i]);
                    // Wakes only when the pressed state flips across 0, so pressure changes while
                    // a button stays held do not wake.
                    if(lastWakeFrame != ReInput.absFrame && (buttonStates[i].Value > 0.0f) != (newVal > 0.0f)) {
                        if(wakeSystemDelegate != null) wakeSystemDelegate();
                        lastWakeFrame = ReInput.absFrame;
                    }

                    // Stored as a float; FillData later decides whether it is sent as a pressure
                    // value or a bool.
                    buttonStates[i].Value = newVal;
                    if(!hasReceivedInput && buttonStates[i].Value > 0.0f) {
                        hasReceivedInput = true;
                    }
                }
            } else if(platform == internalDriverPlatform) {
                InternalDriverMap.Button[] buttons_internal = ((InternalDriverMap)hardwareMap.map).Buttons_orig;
                if(buttons_internal == null) return;

                for(int i = 0; i < buttons_internal.Length; i++) {
                    if(i >= buttonCount) throw new Exception("Number of buttons in hardware map does not match number of buttons found in controller!");

                    // Internal-driver buttons are boolean, stored as 0 or 1.
                    float newVal = GetInternalButtonValue(buttons_internal[i]) ? 1.0f : 0.0f;
                    if(lastWakeFrame != ReInput.absFrame && (buttonStates[i].Value > 0.0f) != (newVal > 0.0f)) {
                        if(wakeSystemDelegate != null) wakeSystemDelegate();
                        lastWakeFrame = ReInput.absFrame;
                    }

                    buttonStates[i].Value = newVal;
                    if(!hasReceivedInput && buttonStates[i].Value > 0.0f) {
                        hasReceivedInput = true;
                    }
                }
            } else {
                // A map for any other platform throws.
                throw new ArgumentNullException();
            }
        }

        /// <summary>
        /// Derives one mapped axis value from a stick axis, a hardware button, or a hat direction;
        /// null or unmatched mappings give 0.
        /// </summary>
        private float GetAxisValue(OsxMap.Axis a) {
            if(a == null) return 0.0f;

            if(a.sourceType == axisSource) {
                // A mapping that names no axis reads 0.
                if(a.sourceAxis == noOsxAxis) return 0.0f;
                var stick = GetStick(a.sourceStick);
                if(stick == null) return 0.0f;

                return GetStickAxisValue(stick, a.sourceAxis, a.sourceOtherAxis);
            }

            // A button used as an axis gives its value, negated for a negative pole. Example:
            // pressure 0.6 with Pole.Negative gives -0.6.
            if(a.sourceType == buttonSource) {
                int index = a.sourceButton;
                // Indices are capped at 128 as well as at the hardware count.
                if(index < 0 || index >= hardwareButtonCount || index >= 128) return 0.0f;

                float buttonValue = buttons[index].Value;
                // Near-zero values return exactly 0, so the sign flip below never runs on a
                // released button.
                if(MathTools.Approximately(buttonValue, 0.0f)) return 0.0f;
                if(a.buttonAxisContribution == Pole.Negative) buttonValue *= -1.0f;
                return buttonValue;
            }

            if(a.sourceType == hatSource) {
                var stick = GetStick(a.sourceStick);
                if(stick == null) return 0.0f;

                int hat = a.sourceHat;
                // Hat indices are capped at 4 as well as at the stick's hat count.
                if(hat < 0 || hat >= stick.hatCount || hat >= 4) return 0.0f;

                int directionIndex = stick.hats[hat].Value;
                // A negative value means centered, which reads 0.
                if(directionIndex < 0) return 0.0f;
                float value;
                if(a.sourceHatDirection == horizontalHatDirection) {

                    value = GetHatAxisValue(directionIndex, horizontalHatDirection);
                    // A Positive range drops negative values, any other non-Full range drops
                    // positive ones. Example: a hat at 27000 read horizontally gives -1, so a
                    // Positive range returns 0.
                    if(a.sourceHatRange == AxisRange.Positive) {
                        if(value < 0.0f) return 0.0f;
                    } else if(a.sourceHatRange != AxisRange.Full) {
                        if(value > 0.0f) return 0.0f;
                    }

                } else {
                    value = GetHatAxisValue(directionIndex, verticalHatDirection);
                    if(a.sourceHatRange == AxisRange.Positive) {
                        if(value < 0.0f) return 0.0f;
                    } else if(a.sourceHatRange != AxisRange.Full) {
                        if(value > 0.0f) return 0.0f;
                    }
                }

                // Inversion runs after range filtering, so an inverted Positive-range axis reads 0
                // or -1.
                if(a.invert) {
                    return -value;
                }

                return value;
            }

            return 0.0f;
        }

        /// <summary>
        /// Normalizes the chosen raw stick sample; any axis value other than X, Y or other returns
        /// 0.
        /// </summary>
        private float GetStickAxisValue(JoystickDevice.StickState stick, OSXAxis axis, int otherAxisIndex) {
            if(stick == null) return 0.0f;

            switch (axis) {
                case osxXAxis:
                    return NormalizeAxis(stick.xAxis.Value);

                case osxYAxis:
                    return NormalizeAxis(stick.yAxis.Value);

                case osxOtherAxis:
                    // Other-axis indices are capped at 14 as well as at the stick's count.
                    if(otherAxisIndex < 0 || otherAxisIndex >= stick.otherAxisCount || otherAxisIndex >= 14) return 0.0f;

                    return NormalizeAxis(stick.otherAxes[otherAxisIndex].Value);
            }

            return 0.0f;
        }

        /// <summary>
        /// Derives one mapped button value from a hardware button, from a stick axis past its dead
        /// zone, or from a hat direction.
        /// </summary>
        private float GetButtonValue(OsxMap.Button a) {
            if(a == null) return 0.0f;

            if(a.sourceType == buttonSource) {
                // The mapping reads 0 while any listed hardware button is pressed.
                if(a.ignoreIfButtonsActive) {
                    for(int i = 0; i < a.ignoreIfButtonsActiveButtons.Length; i++) {
                        if(buttons[a.ignoreIfButtonsActiveButtons[i]].IsPressed) return 0.0f;
                    }
                }
                // Returns 1 only when every required button is pressed; an empty required list
                // returns 0 because anyPressed stays false.
                if(a.requireMultipleButtons) {
                    bool anyPressed = false;
                    for(int i = 0; i < a.requiredButtons.Length; i++) {
                        if(!buttons[a.requiredButtons[i]].IsPressed) return 0.0f;
                        anyPressed = true;
                    }
                    if(anyPressed) return 1.0f;
                    return 0.0f;
                }

                int index = a.sourceButton;
                if(index < 0 || index >= hardwareButtonCount || index >= 128) return 0.0f;

                // Returns the hardware button's value, which is analog for pressure-sensitive
                // buttons and 0 or 1 otherwise.
                return buttons[index].Value;
            }

            if(a.sourceType == axisSource) {
                if(a.sourceAxis == noOsxAxis) return 0.0f;
                var stick = GetStick(a.sourceStick);
                if(stick == null) return 0.0f;

                float value = GetStickAxisValue(stick, a.sourceAxis, a.sourceOtherAxis);
                // Values at or inside the dead zone read 0, then only the configured pole counts.
                // Example: dead zone 0.2, value -0.5 and Pole.Negative give 1.
                if(MathTools.Abs(value) <= a.axisDeadZone) return 0.0f;
                if(a.sourceAxisPole == Pole.Positive) {
                    if(value < 0.0f) return 0.0f;
                } else {
                    if(value > 0.0f) return 0.0f;
                }
                return 1.0f;
            }

            if(a.sourceType == hatSource) {
                var stick = GetStick(a.sourceStick);
                if(stick == null) return 0.0f;

                int hat = a.sourceHat;
                if(hat < 0 || hat >= stick.hatCount || hat >= 4) return 0.0f;

                // Hat directions are steps of 4500 clockwise from up: Up 0, Right 2, Down 4, Left
                // 6.
                int directionIndex = stick.hats[hat].Value;
                HatDirection direction = a.sourceHatDirection;
                switch (direction) {
                    case HatDirection.Up: return GetHatButtonValue(directionIndex, 0, a.sourceHatType);
                    case HatDirection.UpRight: return GetHatButtonValue(directionIndex, 1, a.sourceHatType);
                    case HatDirection.Right: return GetHatButtonValue(directionIndex, 2, a.sourceHatType);
                    case HatDirection.DownRight: return GetHatButtonValue(directionIndex, 3, a.sourceHatType);
                    case HatDirection.Down: return GetHatButtonValue(directionIndex, 4, a.sourceHatType);
                    case HatDirection.DownLeft: return GetHatButtonValue(directionIndex, 5, a.sourceHatType);
                    case HatDirection.Left: return GetHatButtonValue(directionIndex, 6, a.sourceHatType);
                    case HatDirection.UpLeft: return GetHatButtonValue(directionIndex, 7, a.sourceHatType);
                }
            }

            return 0.0f;
        }

        /// <summary>
        /// Tests whether a raw hat value, in hundredths of a degree, counts as pressed for the
        /// direction at the given step.
        /// </summary>
        private float GetHatButtonValue(int hatValue, int step, HatType hatType) {
            if(hatValue < 0) return 0.0f;

            // Unknown controllers may need forced 4-way hat handling
            if(hardwareMap.isUnknownController) {
                // For unknown controllers, InputTools may change hatType or reject the step
                // outright, which returns 0.
                if(!InputTools.HandleForced4WayHatsOnUnknownControllers(step, ref hatType)) return 0.0f;
            }

            const int degreesPerStep = 4500; // 45 degree steps
            int expectedValue = degreesPerStep * step;

            // The exact hat type requires the value to equal the direction's angle.
            if(hatType == exactHatType && hatValue != expectedValue) return 0.0f;

            int wrapThreshold;
            int tolerance;
            if(hatType == exactHatType) {
                // The exact type uses a 4500 window; the other type uses 9000, so diagonal
                // positions also count for the neighbouring cardinal directions.
                wrapThreshold = 31500;
                tolerance = 4500;
            } else {
                wrapThreshold = 27000;
                tolerance = 9000;
            }

            // wrap-around near zero
            if(step == 0 && hatValue > wrapThreshold) {
                hatValue = hatValue - 36000;
            }

            // Both bounds are exclusive. Example: Right is 9000 with tolerance 9000, so 4500 and
            // 13500 pass, while 0 and 18000 do not.
            if(hatValue >= expectedValue + tolerance) return 0.0f;
            if(hatValue <= expectedValue - tolerance) return 0.0f;

            return 1.0f;
        }

        /// <summary>
        /// Turns a raw hat value into -1, 0 or 1 along one axis; negative (centered) values give 0.
        /// </summary>
        private float GetHatAxisValue(int hatValue, AxisDirection direction) {
            if(hatValue < 0) return 0.0f;

            if(direction == verticalHatDirection) {
                // POV hat values are 0 - 36000, with 0 being up
                if(hatValue <= 27000) {

                    // Vertical: below 9000 gives 1, above 27000 gives 1, strictly between 9000 and
                    // 27000 gives -1, and exactly 9000 or 27000 gives 0.
                    if(hatValue < 9000) {
                        return 1.0f;
                    }

                    if(hatValue < 27000 && hatValue > 9000) {

                        return -1.0f;
                    }

                    return 0.0f;
                }

                return 1.0f;

            } else {

                // Horizontal: strictly between 0 and 18000 gives 1, above 18000 gives -1, and 0 or
                // 18000 gives 0. Example: 4500 gives 1 both vertically and horizontally.
                if(hatValue > 0 && hatValue < 18000) {
                    return 1.0f;
                }

                if(hatValue > 18000) {
                    return -1.0f;
                }
            }

            return 0.0f;
        }

        /// <summary>
        /// Scales a raw value by 1/65536, keeps its sign and clamps to -1..1. Example: 32768 gives
        /// 0.5, and -98304 gives -1.5, clamped to -1.
        /// </summary>
        private float NormalizeAxis(int rawValue) {
            if(rawValue == 0) return 0.0f; // perf. opt. to save a call to Clamp below
            return MathTools.Clamp(((float)MathTools.Abs(rawValue) / 65536.0f) * MathTools.Sign(rawValue), -1.0f, 1.0f);
        }

        private StickState GetStick(int index) {
            // Stick indices are capped at 4 as well as at stickCount; out-of-range indices give
            // null.
            if(index < 0 || index >= stickCount || index >= 4) return null;
            return sticks[index];
        }

        /// <summary>
        /// Each hardware button asks the device whether it is pressure-sensitive.
        /// </summary>
        private LoopButtonState[] CreateButtons(int count) {
            LoopButtonState[] result = new LoopButtonState[count];
            for(int i = 0; i < count; i++) {
                result[i] = new LoopButtonState(joystick.IsButtonPressureSensitive(i));
            }
            return result;
        }

        /// <summary>
        /// Mapped buttons are pressure-sensitive only for OSX-style maps whose entry maps directly
        /// to one in-range hardware button that the device reports as pressure-sensitive.
        /// </summary>
        private PressureButtonState[] CreateButtonStates(int count) {
            PressureButtonState[] result = new PressureButtonState[count];

            OsxMap hardwareMap_osx = hardwareMap.map as OsxMap;
            // Any other map type leaves every mapped button non-pressure-sensitive.
            if(hardwareMap_osx == null) {
                for(int i = 0; i < count; i++) {
                    result[i] = new PressureButtonState(false);
                }
                return result;
            }

            bool isPressureSensitive;
            for(int i = 0; i < count; i++) {
                // Reads the map entry for each mapped index; count comes from the map's own button
                // count.
                OsxMap.Button button = hardwareMap_osx.Buttons_orig[i];
                // Multi-button, axis and hat sources never count as pressure-sensitive.
                if(button != null && button.sourceType == buttonSource && !button.requireMultipleButtons && button.sourceButton >= 0 && button.sourceButton < hardwareButtonCount) {
                    isPressureSensitive = joystick.IsButtonPressureSensitive(button.sourceButton);
                } else {
                    isPressureSensitive = false;
                }
                result[i] = new PressureButtonState(isPressureSensitive);
            }

            return result;
        }

        /**
        
        Sets the calibrated zero positions of the stick axes.

        */
        void InitializeAxisZeroPositions() {
            // Seeds stick samples with calibrated rest values, so normalized reads start at the
            // map's zero rather than at 0.
            if(axisCount <= 0) return;

            // Only OSX-style maps carry these settings.
            if(hardwareMap.map.platform != osxPlatform) return;

            OsxMap.Axis[] axes = ((OsxMap)hardwareMap.map).Axes_orig;
            if(axes == null) return;

            for(int i = 0; i < axes.Length; i++) {
                OsxMap.Axis axis = axes[i];

                // Only axis-source entries with calibrateAxis set are seeded.
                if(axis.sourceType != axisSource) continue;
                if(!axis.calibrateAxis) continue;

                var stick = GetStick(axis.sourceStick);
                if(stick == null) continue;

                float axisZero = axis.axisZero;
                // Converts the normalized zero back to raw scale. Example: 0.25 gives 16384, which
                // NormalizeAxis turns back into 0.25.
                int rawZeroPos = (int)(axisZero * 65536.0f);

                double timestamp = ReInput.realTime;

                switch (axis.sourceAxis) {
                    case osxXAxis:
                        stick.xAxis = new TimedAxisSample(rawZeroPos, timestamp);
                        break;
                    case osxYAxis:
                        stick.yAxis = new TimedAxisSample(rawZeroPos, timestamp);
                        break;

                    case osxOtherAxis:
                        // Out-of-range other-axis indices are skipped.
                        if(axis.sourceOtherAxis < 0) break;
                        if(axis.sourceOtherAxis >= stick.otherAxisCount) break;

                        stick.otherAxes[axis.sourceOtherAxis] = new TimedAxisSample(rawZeroPos, timestamp);

                        break;
                }
            }
        }

        /**
        
        Gets the hardware map for this device.

        */
        void LoadHardwareMap() {
            // Looks up the map from this device's hardware info.
            hardwareMap = getHardwareJoystickMap(BuildHardwareInfo());
            // When no map is found, the error is logged and the hardware counts stay in axisCount
            // and buttonCount.
            if(hardwareMap == null) {
                Logger.LogError("Default hardware map not found!");
                return;
            }

            // The mapped counts replace the hardware counts and size the mapped arrays built after
            // this call.
            axisCount = hardwareMap.axisCount;
            buttonCount = hardwareMap.buttonCount;
        }

        /**
        
        Fills info about the joystick. 

        */
        void FillInfo(BridgedControllerHWInfo a) {
            // Copies identity and hardware-count fields from the device into the info object.
            a.inputManagerSource = joystick.InputManagerSource;
            // Both source fields carry the device's input-manager source.
            a.inputSource = a.inputManagerSource;
            a.deviceType = joystickDeviceType;
            a.hardwareIdentifier = joystick.HardwareIdentifier;
            a.hardwareAxisCount = hardwareAxisCount;
            a.hardwareButtonCount = hardwareButtonCount;
            a.hardwareHatCount = hardwareHatCount;
            a.hw_productName = joystick.ProductName;
            a.hw_productId = joystick.ProductId;
            a.hw_manufacturer = joystick.Manufacturer;
            a.hw_serialNumber = joystick.SerialNumber;
            a.hw_vendorId = joystick.VendorId;
            // The device version is narrowed to int.
            a.hw_version = (int)joystick.Version;
            a.hw_supportsVibration = joystick.SupportsVibration;
            a.hw_localVibrationMotorCount = joystick != null ? joystick.VibrationMotorCount : 0;
        }

        /**
        
        Fills info about the joystick. 

        */
        void FillInfo(BridgedController a) {
            // Fills the shared hardware fields first, then adds controller-level data.
            FillInfo((BridgedControllerHWInfo)a);
            // The bridged controller keeps a reference back to this joystick.
            a.sourceJoystick = this;

            // Converts the loaded hardware map into the game-side controller map.
            a.gameHardwareMap = hardwareMap.ToGameHardwareControllerMap();
            a.instanceName = joystick.ProductName;
            a.productName = joystick.ProductName;
            a.isXInputDevice = false;

            a.axisCount = axisCount;
            a.buttonCount = buttonCount;

            a.isButtonPressureSensitive = new bool[buttonCount];
            // Pressure flags come from the mapped button states built in CreateButtonStates.
            for(int i = 0; i < buttonCount; i++) a.isButtonPressureSensitive[i] = buttonStates[i].isPressureSensitive;

            // Null unless the controller is unknown.
            a.unknownControllerHats = CreateUnknownControllerHats();
            a.controllerTypeGuid = HardwareGuid;
            // Null when the device is inactive.
            a.controllerExtension = extension;
        }

        /**
        
        Creates the hats of an unknown controller. 

        */
        UnknownControllerHat[] CreateUnknownControllerHats() {
            // Known controllers get no synthetic hats.
            if(!isUnknownController) return null; // not an unknown controller

            UnknownControllerHat[] hats = new UnknownControllerHat[16]; // max 16 hats
            for(int i = 0; i < 16; i++) {
                // Hat i gets 8 consecutive button indices starting at 128 + 8i. Example: hat 0
                // uses 128 to 135, and hat 15 uses 248 to 255.
                int buttonOffset = 128 + (i * 8);
                var indices = new[] { buttonOffset + 0, buttonOffset + 1, buttonOffset + 2, buttonOffset + 3, buttonOffset + 4, buttonOffset + 5, buttonOffset + 6, buttonOffset + 7 };
                var hatButtons = new UnknownControllerHat.HatButtons(indices);
                hats[i] = new UnknownControllerHat(hatButtons);
            }
            return hats;
        }

        /**
        
        Reads the raw axis, button and hat values from the driver. 

        */
        void ReadDriverValues() {
            // Raw values are read only when the device is a DriverBinding; otherwise the raw
            // arrays keep their values.
            DriverBinding osxDevice = joystick as DriverBinding;
            if(osxDevice == null) return;

            // load native data
            for(int i = 0; i < hardwareAxisCount; i++) {
                // Positions are stored as the driver returns them, without normalization.
                axisPositions[i] = osxDevice.GetAxis(i);
            }

            // convert buttons
            for(int i = 0; i < hardwareButtonCount; i++) {
                // Writes only the current loop, with a zero timestamp, unlike event-driven
                // buttons, which write every loop.
                buttons[i].SetValue(osxDevice.GetButton(i) ? 1 : 0, 0.0, false);
            }

            // convert hats
            for(int i = 0; i < hatValues.Length; i++) {
                // The loop is bounded by the array length, which for custom drivers equals the
                // hardware hat count.
                hatValues[i] = osxDevice.GetHat(i);
            }
        }


        /**
        
        Sets a single axis value from the hardware map. 

        */
        void SetAxisFromMap(InternalDriverMap.Axis a, int index) {
            // Computes one internal-driver axis at a given mapped index; an index at or past
            // axisCount throws.
            if(index >= axisCount) throw new Exception("Number of axes in hardware map does not match number of axes found in controller!");

            axisValues[index] = GetInternalAxisValue(a);
            if(!hasReceivedInput) {
                // The first non-zero value latches hasReceivedInput.
                if(axisValues[index] != 0.0f) hasReceivedInput = true;
            }
        }

        /// <summary>
        /// Computes one internal-driver button at a given mapped index; an index at or past
        /// buttonCount throws.
        /// </summary>
        void SetButtonFromMap(InternalDriverMap.Button a, int index) {
            if(index >= buttonCount) throw new Exception("Number of buttons in hardware map does not match number of buttons found in controller!");

            buttonStates[index].Value = GetInternalButtonValue(a) ? 1.0f : 0.0f;

            // Values here are only 0 or 1, so the >= 1 test matches the > 0 test used elsewhere.
            if(!hasReceivedInput && buttonStates[index].Value >= 1.0f) hasReceivedInput = true;
        }

        /**
        
        Gets the value of a mapped axis. 

        */
        private float GetInternalAxisValue(InternalDriverMap.Axis a) {
            // The same map entry is read through both the element view and the axis view.
            CustomMap.Element element = (CustomMap.Element)a;
            CustomMap.Axis customAxis = (CustomMap.Axis)a;

            if(element.sourceType == customAxisSource) {
                int index = element.sourceAxis;
                if(index < 0) return 0.0f;
                // Raw axis indices are capped at 56 as well as at the hardware count.
                if(index >= hardwareAxisCount || index >= 56) return 0.0f;

                // Returns the raw driver position as it is.
                return GetRawAxisPosition(index);
            } else if(element.sourceType == customButtonSource) {
                int index = element.sourceButton;
                // Raw button indices are capped at 256 as well as at the hardware count.
                if(index < 0 || index >= hardwareButtonCount || index >= 256) return 0.0f;
                bool isPressed = buttons[index].IsPressed;
                float value;
                // A pressed button gives 1 for a positive pole and -1 otherwise; a released button
                // gives 0.
                if(customAxis.buttonAxisContribution == Pole.Positive) value = 1.0f;
                else value = -1.0f;
                return !isPressed ? 0.0f : value;
            } else if(element.sourceType == customHatSource) {
                int index = a.sourceHat;
                // Hat indices are capped at 4 as well as at the hardware hat count.
                if(index < 0 || index >= hardwareHatCount || index >= 4) return 0.0f;
                int newVal = hatValues[index];
                if(newVal < 0) return 0.0f;

                float value;
                if(a.sourceHatDirection == horizontalHatDirection) {
                    value = GetHatAxisValue(newVal, horizontalHatDirection);
                    // The same range filtering and inversion as the OSX-style hat path in
                    // GetAxisValue.
                    if(a.sourceHatRange == AxisRange.Positive) {
                        if(value < 0.0f) return 0.0f;
                    } else if(a.sourceHatRange != AxisRange.Full) {
                        if(value > 0.0f) return 0.0f;
                    }
                } else {
                    value = GetHatAxisValue(newVal, verticalHatDirection);
                    if(a.sourceHatRange == AxisRange.Positive) {
                        if(value < 0.0f) return 0.0f;
                    } else if(a.sourceHatRange != AxisRange.Full) {
                        if(value > 0.0f) return 0.0f;
                    }
                }
                if(customAxis.invert) return -value;
                return value;
            }
            return 0.0f;
        }

        /**
        
        Gets the raw position of a hardware axis. 

        */
        private float GetRawAxisPosition(int index) {
            // Out-of-range indices read 0.
            if(index < 0) return 0.0f;
            if(index >= hardwareAxisCount) return 0.0f;
            return axisPositions[index];
        }

        /// <summary>
        /// Derives one boolean button from a raw button, a raw axis past its dead zone, or a hat
        /// direction.
        /// </summary>
        bool GetInternalButtonValue(InternalDriverMap.Button a) {
            CustomMap.Element element = (CustomMap.Element)a;

            if(element.sourceType == customButtonSource) {
                int index = element.sourceButton;
                if(index < 0 || index >= hardwareButtonCount || index >= 256) return false;
                return buttons[index].IsPressed;
            } else if(element.sourceType == customAxisSource) {
                int index = element.sourceAxis;
                if(index < 0 || index >= hardwareAxisCount || index >= 56) return false;
                float val = GetRawAxisPosition(index);
                // At or inside the dead zone reads false, then only the configured pole counts.
                // Example: dead zone 0.3, value 0.5 and Pole.Positive give true.
                if(MathTools.Abs(val) <= element.axisDeadZone) return false;
                if(((CustomMap.Button)a).sourceAxisPole == Pole.Positive) {
                    if(val < 0.0f) return false;
                } else {
                    if(val > 0.0f) return false;
                }
                return true;
            } else if(element.sourceType == customHatSource) {
                int index = a.sourceHat;
                if(index < 0 || index >= hardwareHatCount || index >= 4) return false;
                var direction = a.sourceHatDirection;
                switch (direction) {
                    // Uses the same 4500-per-step layout as GetButtonValue, but without the
                    // unknown-controller hat adjustment.
                    case HatDirection.Up: return IsHatDirectionPressed(hatValues[index], 0, a.sourceHatType);
                    case HatDirection.UpRight: return IsHatDirectionPressed(hatValues[index], 1, a.sourceHatType);
                    case HatDirection.Right: return IsHatDirectionPressed(hatValues[index], 2, a.sourceHatType);
                    case HatDirection.DownRight: return IsHatDirectionPressed(hatValues[index], 3, a.sourceHatType);
                    case HatDirection.Down: return IsHatDirectionPressed(hatValues[index], 4, a.sourceHatType);
                    case HatDirection.DownLeft: return IsHatDirectionPressed(hatValues[index], 5, a.sourceHatType);
                    case HatDirection.Left: return IsHatDirectionPressed(hatValues[index], 6, a.sourceHatType);
                    case HatDirection.UpLeft: return IsHatDirectionPressed(hatValues[index], 7, a.sourceHatType);
                }
            }

            return false;
        }

        /// <summary>
        /// Same window and wrap-around rules as GetHatButtonValue, returning a bool.
        /// </summary>
        private bool IsHatDirectionPressed(int hatValue, int step, HatType hatType) {
            if(hatValue < 0) return false;
            const int degreesPerStep = 4500;
            int expectedValue = degreesPerStep * step;
            if(hatType == exactHatType && hatValue != expectedValue) return false;

            int wrapThreshold;
            int tolerance;
            if(hatType == exactHatType) {
                wrapThreshold = 31500;
                tolerance = 4500;
            } else {
                wrapThreshold = 27000;
                tolerance = 9000;
            }

            // wrap-around near zero
            if(step == 0 && hatValue > wrapThreshold) {
                hatValue = hatValue - 36000;
            }

            if(hatValue >= expectedValue + tolerance) return false;
            if(hatValue <= expectedValue - tolerance) return false;

            return true;
        }

        /// <summary>
        /// Same mapping as GetHatAxisValue: vertical gives 1 below 9000 or above 27000 and -1
        /// strictly between them; horizontal gives 1 on (0, 18000) and -1 above 18000.
        /// </summary>
        private float GetHatDirectionAxisValue(int hatValue, AxisDirection direction) {
            if(hatValue >= 0) {
                if(direction == verticalHatDirection) {
                    // POV hat values are 0 - 36000, with 0 being up
                    if(hatValue <= 27000) {
                        if(hatValue < 9000) return 1.0f;
                        if(hatValue < 27000 && hatValue > 9000) return -1.0f;
                        return 0.0f;
                    }
                    return 1.0f;
                } else {
                    if(hatValue > 0 && hatValue < 18000) return 1.0f;
                    if(hatValue > 18000) return -1.0f;
                }
            }
            return 0.0f;
        }

        /// <summary>
        /// The finalizer passes false, so ReleaseResources can tell it apart from an explicit
        /// Dispose.
        /// </summary>
        ~JoystickDevice() { ReleaseResources(false); }
        /// <summary>
        /// Explicit disposal marks the joystick disposed and suppresses the finalizer.
        /// </summary>
        public void Dispose() {
            ReleaseResources(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only sets the disposed flag, which makes IsActive false from then on; repeat calls
        /// return early.
        /// </summary>
        protected virtual void ReleaseResources(bool disposing) {
            if(disposed) return;

            disposed = true;
        }

        /**

        Comparison used to sort joysticks by input manager id. 

        */
        public static int CompareByInputManagerId(JoystickDevice a, JoystickDevice b) {
            // An unassigned id of -1 sorts before every assigned id.
            if(a.inputManagerIdValue < b.inputManagerIdValue) return -1;
            if(a.inputManagerIdValue > b.inputManagerIdValue) return 1;
            return 0;
        }

        /**
        
        Comparison used to sort joysticks by hardware index. 

        */
        public static int CompareByHardwareIndex(JoystickDevice a, JoystickDevice b) {
            // Restores monitor order before ids are assigned.
            if(a.HardwareIndex < b.HardwareIndex) return -1;
            if(a.HardwareIndex > b.HardwareIndex) return 1;
            return 0;
        }

        /// <summary>
        /// Compares normalized values against AxisChangeThreshold.
        /// </summary>
        private static bool HasAxisChanged(float oldValue, float newValue) {
            return MathTools.Abs(newValue - oldValue) >= AxisChangeThreshold;
        }

        /**

        Input state of a joystick stick.

        */
        public class StickState {

            /// <summary>
            /// Readonly presence flags; SetStickValue uses them to reject X or Y values for a stick
            /// that lacks that axis.
            /// </summary>
            public readonly bool hasXAxis;
            public readonly bool hasYAxis;
            /// <summary>
            /// Bounds every index into otherAxes.
            /// </summary>
            public readonly int otherAxisCount;
            /// <summary>
            /// Bounds every index into hats.
            /// </summary>
            public readonly int hatCount;
            /// <summary>
            /// Raw axis samples; they are mutable fields because events and calibration replace
            /// them whole.
            /// </summary>
            public TimedAxisSample xAxis;
            public TimedAxisSample yAxis;
            public readonly TimedAxisSample[] otherAxes;
            public readonly TimedHatSample[] hats;


            /**
            
            Creates the stick state for the elements of a stick. 

            */
            public StickState(ElementCollection stick) {
                // Presence is decided by whether the element collection has an X or Y element.
                hasXAxis = stick.XAxisElement != null;
                hasYAxis = stick.YAxisElement != null;
                otherAxisCount = stick.OtherAxisCount;
                hatCount = stick.PovCount;

                // otherAxes stays null when the count is 0; SetOtherAxis then throws on its range
                // check before touching the array.
                if(otherAxisCount > 0) {
                    otherAxes = new TimedAxisSample[otherAxisCount];
                }

                if(hatCount > 0) {
                    hats = new TimedHatSample[hatCount];
                    for(int i = 0; i < hatCount; i++) {
                        // Hats start at -1, the centered value that every hat reader treats as no
                        // direction.
                        hats[i].Value = -1; // center
                    }

                }
            }

            /**

            Sets the input state of an additional axis. 

            */
            public void SetOtherAxis(int index, int value, double tstamp) {
                // An out-of-range index throws.
                if(index < 0 || index >= otherAxisCount) throw new System.ArgumentOutOfRangeException("index");
                otherAxes[index].Value = value;
                otherAxes[index].Timestamp = tstamp;
            }

            /**
            
            Sets the input state of a hat. 

            */
            public void SetHat(int index, int value, double tstamp) {
                // An out-of-range index throws.
                if(index < 0 || index >= hatCount) throw new System.ArgumentOutOfRangeException("index");
                hats[index].Value = value;
                hats[index].Timestamp = tstamp;
            }

            /**

            Fills this object's data with another of this type.

            */
            public void CopyFrom(StickState a) {
                // A null source is ignored; X and Y samples are copied whole, and arrays are
                // copied element-wise up to the shorter length.
                if(a == null) return;

                xAxis = a.xAxis;
                yAxis = a.yAxis;

                if(otherAxes != null && a.otherAxes != null) {
                    for(int i = 0, len = MathTools.Min(otherAxes.Length, a.otherAxes.Length); i < len; i++) {
                        otherAxes[i] = a.otherAxes[i];
                    }


                }

                if(hats != null && a.hats != null) {
                    for(int i = 0, len = MathTools.Min(hats.Length, a.hats.Length); i < len; i++) {
                        hats[i] = a.hats[i];
                    }


                }
            }
        }

        public class LoopButtonState {

            /**
            
            Is the analog value in range of [0,1] based on platform driver input? 

            */
            public readonly bool isPressureSensitive;

            /// <summary>
            /// The last raw value passed to SetValue.
            /// </summary>
            private int rawValue;
            public int RawValue {
                get { return rawValue; }
            }

            /// <summary>
            /// The current analog value, 0..1 for pressure-sensitive buttons and 0 or 1 otherwise.
            /// </summary>
            public float analogValue;
            /// <summary>
            /// Per-update-loop pressed state with one value slot; IsPressed and non-pressure Value
            /// read its current loop.
            /// </summary>
            private ButtonLoopSet buttonLoopSet;

            /**
            
            Gets the current value of the button. 

            */
            public float Value {
                // Pressure-sensitive buttons return the analog value shared by all loops; the
                // others return 1 or 0 from the current loop's effective state.
                get {
                    if(isPressureSensitive) {
                        return analogValue;
                    } else {
                        if(!buttonLoopSet.Current.effectiveValue[0]) return 0.0f;
                        return 1.0f;
                    }
                }
            }

            public bool IsPressed {
                get {
                    return buttonLoopSet.Current.effectiveValue[0];
                }
            }

            public LoopButtonState(bool isPressureSensitive) {
                this.isPressureSensitive = isPressureSensitive;
                // The loop set is built from the configured update loops, with a single value
                // slot.
                buttonLoopSet = new ButtonLoopSet(ReInput.configVars.updateLoop, 1);
            }

            /// <summary>
            /// Example: a pressure-sensitive raw value of 32768 gives 0.5 and counts as pressed;
            /// values of 0 or below give 0 and released.
            /// </summary>
            public void SetValue(int value, double timestamp, bool setForAllLoops) {

                this.rawValue = value;

                bool pressed;
                if(isPressureSensitive) {
                    if(value > 0) {
                        analogValue = MathTools.Clamp((float)value / 65536.0f, 0.0f, 1.0f);
                        pressed = true;
                    } else {
                        analogValue = 0f;
                        pressed = false;
                    }
                } else {
                    // For non-pressure buttons, any raw value above 0 counts as pressed.
                    pressed = value > 0;
                    analogValue = pressed ? 1.0f : 0.0f;
                }

                // Event-driven writes with a timestamp go to every loop; driver reads go only to
                // the current loop.
                if(setForAllLoops) {
                    buttonLoopSet.SetValue(0, pressed, timestamp);
                } else {
                    buttonLoopSet.Current.SetValue(0, pressed);
                }
            }

            public void CopyFrom(LoopButtonState a) {
                if(a == null) return;

                rawValue = a.rawValue;
                analogValue = a.analogValue;
                buttonLoopSet = a.buttonLoopSet;
            }

            /// <summary>
            /// Chooses which loop is current for later reads and current-only writes.
            /// </summary>
            public void SetUpdateLoop(UpdateLoopType updateLoop) {
                buttonLoopSet.SetUpdateLoop(updateLoop);
            }

            /// <summary>
            /// Clears flags only in the current loop.
            /// </summary>
            public void ClearWasTrueThisFrame() {
                buttonLoopSet.Current.ClearWasTrueThisFrame();
            }

            /// <summary>
            /// Clears flags in every loop.
            /// </summary>
            public void ClearAllWasTrueThisFrame() {
                for(int i = 0; i < buttonLoopSet.Count; i++) {
                    buttonLoopSet[i].ClearWasTrueThisFrame();
                }
            }
        }

        public class PressureButtonState {

            /**
            
            Is the analog value in range of [0,1] based on platform driver input? 
            
            */
            public readonly bool isPressureSensitive;

            /// <summary>
            /// The mapped value written by UpdateButtonValues and read by FillData.
            /// </summary>
            public float Value;

            public PressureButtonState(bool isPressureSensitive) {
                this.isPressureSensitive = isPressureSensitive;
            }

            /// <summary>
            /// Copies only the value; the pressure flag is readonly and comes from this joystick's
            /// own map.
            /// </summary>
            public void CopyFrom(PressureButtonState a) {
                if(a == null) return;

                Value = a.Value;
            }
        }

        /**
        
        Value and timestamp of an axis.
        
        */
        public struct TimedAxisSample {

            /// <summary>
            /// The raw, unnormalized axis value as delivered by the device.
            /// </summary>
            public int Value;
            public double Timestamp;

            public TimedAxisSample(int value, double timestamp) {
                Value = value;
                Timestamp = timestamp;
            }
        }

        /**
        
        Value and timestamp of a hat.
        
        */
        public struct TimedHatSample {

            /// <summary>
            /// The raw hat value in hundredths of a degree, or negative when centered.
            /// </summary>
            public int Value;
            public double Timestamp;

            public TimedHatSample(int value, double timestamp) {
                Value = value;
                Timestamp = timestamp;
            }
        }
    }

    /**

    Remembers joysticks that were connected so they keep their ids when reconnected. 

    */
    private class JoystickRecordStore {

        /// <summary>
        /// Kept in insertion order and never cleared; entries are removed only as duplicates of a
        /// Rewired id.
        /// </summary>
        public List<JoystickRecord> records;

        public JoystickRecordStore() {
            records = new List<JoystickRecord>();
        }

        /// <summary>
        /// Refreshes the first record with the same Rewired id, or appends a new one when none
        /// exists.
        /// </summary>
        public void Store(JoystickDevice sourceJoystick) {
            if(sourceJoystick == null) return;

            int count = records.Count;
            for(int i = 0; i < count; i++) {
                // idOnly is true, so only an equal Rewired id counts here, never structural
                // similarity.
                if(!records[i].Matches(sourceJoystick, MatchMode.Strict, true)) continue;

                records[i].rewiredId = sourceJoystick.rewiredId;
                records[i].inputManagerId = sourceJoystick.inputManagerId;
                records[i].stickCount = sourceJoystick.stickCount;
                records[i].hardwareAxisCount = sourceJoystick.hardwareAxisCount;
                records[i].hardwareButtonCount = sourceJoystick.hardwareButtonCount;
                records[i].hardwareHatCount = sourceJoystick.hardwareHatCount;
                records[i].productName = sourceJoystick.joystick.ProductName;
                records[i].manufacturer = sourceJoystick.joystick.Manufacturer;
                records[i].serialNumber = sourceJoystick.joystick.SerialNumber;
                records[i].vendorId = sourceJoystick.joystick.VendorId;
                records[i].productId = sourceJoystick.joystick.ProductId;
                records[i].version = sourceJoystick.joystick.Version;
                records[i].locationId = sourceJoystick.joystick.LocationId;
                // The device's logical index is stored as matchVersion, and Matches compares it
                // directly.
                records[i].matchVersion = sourceJoystick.joystick.LogicalDeviceIndex;
                // Removes every other record with this Rewired id, so at most one record per id
                // remains.
                RemoveDuplicates(sourceJoystick.rewiredId, i);
                return; // only need to process one
            }

            // record not found; add one
            AddRecord(sourceJoystick);
        }

        /// <summary>
        /// Appends a record built from the joystick and then removes older records with the same
        /// Rewired id.
        /// </summary>
        public void AddRecord(JoystickDevice joystick) {
            List<JoystickRecord> l = records;

            var element = new JoystickRecord();
            element.rewiredId = joystick.rewiredId;
            element.inputManagerId = joystick.inputManagerId;
            element.stickCount = joystick.stickCount;
            element.hardwareAxisCount = joystick.hardwareAxisCount;
            element.hardwareButtonCount = joystick.hardwareButtonCount;
            element.hardwareHatCount = joystick.hardwareHatCount;
            element.productName = joystick.joystick.ProductName;
            element.manufacturer = joystick.joystick.Manufacturer;
            element.serialNumber = joystick.joystick.SerialNumber;
            element.vendorId = joystick.joystick.VendorId;
            element.productId = joystick.joystick.ProductId;
            element.version = joystick.joystick.Version;
            element.locationId = joystick.joystick.LocationId;
            element.matchVersion = joystick.joystick.LogicalDeviceIndex;
            l.Add(element);
            // The new record is last, so its index is the one kept.
            RemoveDuplicates(joystick.rewiredId, records.Count - 1);
        }

        /**

        How closely a record must match a joystick. 

        */
        public enum MatchMode {
            Strict,
            Relaxed,
        }


        /// <summary>
        /// True when any record matches in the given mode, including on an equal Rewired id.
        /// </summary>
        public bool ContainsMatch(JoystickDevice joystick, MatchMode matchMode) {
            int count = records.Count;
            for(int i = 0; i < count; i++) {
                if(!records[i].Matches(joystick, matchMode, false)) continue;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the first matching record in insertion order; unlike FindUnassignedRecord, it
        /// does not skip ids already in use.
        /// </summary>
        public JoystickRecord FindMatch(JoystickDevice joystick, MatchMode matchMode) {
            int count = records.Count;
            for(int i = 0; i < count; i++) {
                if(!records[i].Matches(joystick, matchMode, false)) continue;
                return records[i];
            }

            return null;
        }

        /**
        
        Removes other records with the same Rewired id. 

        */
        void RemoveDuplicates(int rewiredId, int exclude) {
            int numRecords = records.Count;
            // Walks backwards, so a removal never shifts an index still to be visited or the
            // excluded one.
            for(int i = numRecords - 1; i >= 0; i--) {
                if(i == exclude) continue;
                if(records[i].rewiredId != rewiredId) continue;
                records.RemoveAt(i);
            }
        }

        public class JoystickRecord {

            public int rewiredId;
            public int inputManagerId;
            public int stickCount;
            public int hardwareAxisCount;
            public int hardwareButtonCount;
            public int hardwareHatCount;
            public string productName;
            public string manufacturer;
            public string serialNumber;
            public int vendorId;
            public int productId;
            public long version;
            public long locationId;
            public int matchVersion;

            /// <summary>
            /// An equal Rewired id always matches; otherwise, unless idOnly is set, the structure
            /// and the identity fields of the mode must all agree.
            /// </summary>
            public bool Matches(JoystickDevice a, MatchMode matchMode, bool idOnly) {
                if(a.rewiredId == rewiredId) return true; // exact match

                if(idOnly) return false;

                // must have same basic structure
                if(stickCount != a.stickCount) return false;
                if(hardwareButtonCount != a.hardwareButtonCount) return false;
                if(hardwareAxisCount != a.hardwareAxisCount) return false;
                if(hardwareHatCount != a.hardwareHatCount) return false;
                if(matchVersion != a.joystick.LogicalDeviceIndex) return false;

                // Strict also requires the serial number. Example: two units of the same model
                // with different serials match in Relaxed mode but not in Strict mode.
                if(matchMode == MatchMode.Strict) {
                    if(vendorId != a.joystick.VendorId) return false;
                    if(productId != a.joystick.ProductId) return false;
                    if(version != a.joystick.Version) return false;
                    if(serialNumber != a.joystick.SerialNumber) return false;
                    if(productName != a.joystick.ProductName) return false;
                    if(manufacturer != a.joystick.Manufacturer) return false;
                    return true;
                }

                if(matchMode == MatchMode.Relaxed) {
                    if(vendorId != a.joystick.VendorId) return false;
                    if(productId != a.joystick.ProductId) return false;
                    if(version != a.joystick.Version) return false;
                    if(productName != a.joystick.ProductName) return false;
                    if(manufacturer != a.joystick.Manufacturer) return false;
                    return true;
                }

                // Any other mode value throws.
                throw new NotSupportedException();
            }
        }
    }

    /**

    A pooled element change waiting to be passed to its joystick. 

    */
    private class PendingJoystickEvent {

        /// <summary>
        /// Pool capacity, equal to the event queue's initial capacity.
        /// </summary>
        private const int PoolSize = 24;

        /// <summary>
        /// The element that raised the change; DispatchEvents compares it by reference with each
        /// joystick's device.
        /// </summary>
        public JoystickElement Source;
        /// <summary>
        /// Integer component as sent by the monitor; see StickComponent.
        /// </summary>
        public int Component;
        public int StickIndex;
        public int Index;
        public int Value;
        public double Timestamp;

        private static ObjectPool<PendingJoystickEvent> pool;

        /// <summary>
        /// Private, so instances come only from the pool through Create.
        /// </summary>
        private PendingJoystickEvent() {
        }

        /// <summary>
        /// The static constructor builds the pool before the first Create or Recycle.
        /// </summary>
        static PendingJoystickEvent() {
            pool = new ObjectPool<PendingJoystickEvent>(PoolSize, CreateInstance, (Action<PendingJoystickEvent>)null);
        }

        /// <summary>
        /// Every field is overwritten, so a reused object carries nothing over from its previous
        /// event.
        /// </summary>
        public static PendingJoystickEvent Create(JoystickElement source, int component, int stickIndex, int index, int value, double timestamp) {
            PendingJoystickEvent item = pool.Get();
            item.Source = source;
            item.Component = component;
            item.StickIndex = stickIndex;
            item.Index = index;
            item.Value = value;
            item.Timestamp = timestamp;
            return item;
        }

        /// <summary>
        /// Null is ignored; a recycled object must not be read afterwards, because Create may hand
        /// it out again.
        /// </summary>
        public static void Recycle(PendingJoystickEvent item) {
            if(item == null) return;

            pool.Return(item);
        }

        /// <summary>
        /// Factory the pool uses to make new instances.
        /// </summary>
        private static PendingJoystickEvent CreateInstance() {
            return new PendingJoystickEvent();
        }
    }

    /// <summary>
    /// The numeric values match the integer components passed to OnElementValueChanged and cast in
    /// DispatchEvents.
    /// </summary>
    private enum StickComponent {
        XAxis = 0,
        YAxis = 1,
        /// <summary>
        /// Routes to the stick's other axes, selected by the event's index.
        /// </summary>
        ZAxis = 2,
        Hat = 3,
        /// <summary>
        /// Routes to the device's hardware buttons; stickIndex is ignored.
        /// </summary>
        Button = 4,
    }
}
