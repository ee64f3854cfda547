using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Rewired;
using Rewired.Utils.Attributes;
using Rewired.Utils.Classes.Utility;

internal sealed class HidValueQueue : IDisposable {
    
    #region Private Members
    /// <summary>
    /// IOHIDQueueRef
    /// </summary>
    private IntPtr queueRef;
    /// <summary>
    /// CFRunLoopRef
    /// </summary>
    private IntPtr runLoopRef;
    /// <summary>
    /// Callback Scheduled
    /// </summary>
    private bool callbackScheduled;
    /// <summary>
    /// Callback
    /// </summary>
    private Action<HidValueQueue> callback;
    /// <summary>
    /// Object instance tracker ID
    /// </summary>
    private readonly uint _id;
    /// <summary>
    /// Queue Value Available Callback Delegate
    /// </summary>
    // Mono: This object is PInvoked and needs to be pinned. Store it here until the owner of this object is disposed.
    private ValueAvailableCallback __queueValueAvailableCallback;
    /// <summary>
    /// IsDisposed
    /// </summary>
    // https://msdn.microsoft.com/en-us/library/b1yfkh5e(v=vs.100).aspx
    // To detect redundant calls
    private bool _disposed;
    #endregion

    #region Constructors
    /// <summary>
    /// Private Constructor
    /// </summary>
    /// <param name="hidDeviceRef"></param>
    /// <param name="size"></param>
    private HidValueQueue(IntPtr hidDeviceRef, uint size) {
        // Add to instance tracker
        _id = ObjectInstanceTracker.Default.Register(this);
        try {
            if(hidDeviceRef == IntPtr.Zero) {
                throw new ArgumentNullException("hidDeviceRef");
            }
            queueRef = HidNativeApi.IOHIDQueueCreate(CoreFoundationNative.kCFAllocatorDefault, hidDeviceRef, (CFIndex)(int)size, 0);
            if(queueRef != IntPtr.Zero) {
                HidNativeApi.IOHIDDeviceRegisterRemovalCallback(hidDeviceRef, IntPtr.Zero, queueRef);
            }
        } catch { // catch any native errors
            Logger.LogWarning("Error creating HID queue!");
            Dispose();
            throw;
        }
    }
    #endregion

    #region Internal Methods

    /// <summary>
    /// Gets the callback scheduled state.
    /// </summary>
    public bool IsScheduled {
        get {
            return callbackScheduled;
        }
    }

    /// <summary>
    /// Adds an element to the queue.
    /// </summary>
    /// <param name="element">HidElement.</param>
    public void EnqueueElement(HidElement element) {
        if(element == null) return;
        if(element.ElementRef == IntPtr.Zero)
            return;
        try {
            HidNativeApi.IOHIDQueueAddElement(queueRef, element.ElementRef);
        }
        catch // catch any native errors
        {
        }
    }

    /// <summary>
    /// Adds elements to the queue.
    /// </summary>
    /// <param name="elements">Elements.</param>
    public void AddElements(List<HidElement> elements) {
        AddElements(elements, false);
    }

    /// <summary>
    /// Adds elements to the queue.
    /// </summary>
    /// <param name="elements">Elements.</param>
    /// <param name="addChildren">If <c>true</c>, adds children, as well.</param>
    public void AddElements(List<HidElement> elements, bool addChildren) {
        if(elements == null) return;
        for(int i = 0; i < elements.Count; ++i) {
            var element = elements[i];
            EnqueueElement(element);
            if(addChildren) AddElements(element.Children, true);
        }
    }
    
    /// <summary>
    /// Registers the callback.
    /// </summary>
    /// <param name="func">Func.</param>
    public void SetValueCallback(Action<HidValueQueue> func) {
        callback = func;
    }

    /// <summary>
    /// Schedules the queue with the run loop.
    /// </summary>
    public void ScheduleOnCurrentRunLoop() {
        try {
            ScheduleOnRunLoop(CoreFoundationNative.CFRunLoopGetCurrent());
        }
        catch { // catch any native errors
        }
    }

    /// <summary>
    /// Schedules the Queue to notify us when a value is available.
    /// </summary>
    /// <param name="runLoop">Run loop.</param>
    public void ScheduleOnRunLoop(IntPtr runLoop) {
        if(callbackScheduled) return;
        try {
            runLoopRef = CoreFoundationNative.CFRetain(runLoop);
        }
        catch { // catch any native errors
            return;
        }
        if(__queueValueAvailableCallback == null) __queueValueAvailableCallback = OnQueueValueAvailable;
        try {
            HidNativeApi.IOHIDQueueRegisterValueAvailableCallback(queueRef, Marshal.GetFunctionPointerForDelegate(__queueValueAvailableCallback), new IntPtr((int)_id));
            HidNativeApi.IOHIDQueueScheduleWithRunLoop(queueRef, runLoopRef, CoreFoundationNative.kCFRunLoopDefaultMode);
            HidNativeApi.IOHIDQueueStart(queueRef);
        }
        catch { // catch any native errors
            if(runLoopRef != IntPtr.Zero)
                CoreFoundationNative.CFRelease(runLoopRef);
            return;
        }
        callbackScheduled = true;
    }

    /// <summary>
    /// Unschedules this instance from receiving events.
    /// </summary>
    public void UnscheduleFromRunLoop() {
        if(!callbackScheduled) return;
        try {
            HidNativeApi.IOHIDQueueUnscheduleFromRunLoop(queueRef, runLoopRef, CoreFoundationNative.kCFRunLoopDefaultMode);
            HidNativeApi.IOHIDQueueStop(queueRef);
            CoreFoundationNative.CFRelease(runLoopRef);
        }
        catch { // catch any native errors
        }
        runLoopRef = IntPtr.Zero;
        callbackScheduled = false;
    }

    /// <summary>
    /// Gets the next value.
    /// </summary>
    /// <returns><c>true</c>, if there is a next value, <c>false</c> otherwise.</returns>
    public bool TryReadValue(ref NativeHidValue value) {
        IntPtr valueRef;
        try {
            valueRef = HidNativeApi.IOHIDQueueCopyNextValueWithTimeout(queueRef, 0.0d);
        }
        catch {
            return false;
        }
        if(valueRef == IntPtr.Zero) return false;
        value.Capture(valueRef);
        return true;
    }
    #endregion

    #region Static Methods

    [MonoPInvokeCallback(typeof(ValueAvailableCallback))]
    private static void OnQueueValueAvailable(IntPtr context, int result, IntPtr sender) {
        HidValueQueue queue;
        if(ObjectInstanceTracker.Default.TryGetInstance<HidValueQueue>((uint)context.ToInt32(), out queue)) {
            queue.callback(queue);
        }
    }
    #endregion

    #region Class Finalizer
    ~HidValueQueue() {
        Dispose(false);
    }
    #endregion

    #region IDisposable

    public void Dispose() {
        Dispose(true);
        GC.SuppressFinalize(this); // Dispose() was called, remove from finalization queue and Finalize() does not need to be called.
    }

    private void Dispose(bool disposing) {
        if(_disposed)
            return;
        if(disposing) {
            UnscheduleFromRunLoop();
            if(queueRef != IntPtr.Zero) {
                CoreFoundationNative.CFRelease(queueRef);
                queueRef = IntPtr.Zero;
            }
            // Free any other managed objects here.
            ObjectInstanceTracker.Default.Unregister(_id);
        }
        _disposed = true;
    }
    #endregion

    #region Static

    public static HidValueQueue Create(IntPtr hidDeviceRef, uint size) {
        if(hidDeviceRef == IntPtr.Zero) return null;
        try {
            return new HidValueQueue(hidDeviceRef, size);
        } catch {
            return null;
        }
    }
    #endregion

    // Mono: PInvoke callbacks must declare their own delegates
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    private delegate void ValueAvailableCallback(IntPtr context, int result, IntPtr sender);
}
