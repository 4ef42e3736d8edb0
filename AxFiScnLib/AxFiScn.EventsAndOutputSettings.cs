/*
 * Lets .NET code subscribe to events on a control hosted through AxHost, and read or write a run
 * of settings on that control. Each event keeps its subscribers in one delegate field, and its add
 * and remove accessors update that field with a compare-and-swap retry loop, so threads that
 * subscribe at the same time never lose each other's changes. Each property first checks that ocx
 * is set and otherwise throws InvalidActiveXStateException, then forwards the get or set straight
 * to the control. Events can be subscribed at any time, but the properties work only while the
 * control exists.
 */
namespace AxFiScnLib
{
    using System;
    using System.Runtime.InteropServices;
    using System.ComponentModel;
    using System.Threading;
    using System.Windows.Forms;
    
    public partial class AxFiScn : AxHost
    {
        /// <summary>
        /// Every event below keeps the same add and remove pattern. If any of them changes to a
        /// plain field assignment, concurrent subscribers could overwrite each other's handlers.
        /// </summary>
        public event _DFiScnEvents_ScanToDibEventHandler ScanToDib
        {
            // Adding null changes nothing: Combine(previous, null) returns previous itself, the
            // exchange swaps the field for that same reference, and the loop ends after one pass.
            add
            {
                // previous is declared outside the loop body because the while test compares it
                // with the exchange's return value after each pass.
                _DFiScnEvents_ScanToDibEventHandler previous;
                // Seeding the first snapshot with a plain read is enough. A stale value only costs
                // one more pass, because the exchange checks it against the current field.
                _DFiScnEvents_ScanToDibEventHandler scanToDibEventSink = this.scanToDibHandler;
                // This loop is a lock-free add. Each pass snapshots the field, builds the combined
                // handler list and tries to publish it. If another thread subscribed or
                // unsubscribed in between, the exchange fails and the pass repeats with the newer
                // list. No handler is lost and no lock is taken.
                do
                {
                    // On a retry, previous is taken from the value CompareExchange just returned,
                    // so the next attempt builds on the list another thread published and needs no
                    // fresh read of the field.
                    previous = scanToDibEventSink;
                    // Delegate.Combine returns a new delegate rather than changing the one read,
                    // so the new list is built from the snapshot in previous. CompareExchange
                    // stores it only if the field still holds that same snapshot, and it always
                    // returns what the field held at the moment of the call.
                    scanToDibEventSink = Interlocked.CompareExchange<_DFiScnEvents_ScanToDibEventHandler>(ref this.scanToDibHandler, (_DFiScnEvents_ScanToDibEventHandler) Delegate.Combine(previous, value), previous);
                }
                while (!object.ReferenceEquals(scanToDibEventSink, previous));
            }
            // Removing a handler that was never added, or removing null, ends in one pass with the
            // field untouched, because Remove then hands back the same reference it was given.
            remove
            {
                _DFiScnEvents_ScanToDibEventHandler previous;
                // When the field is null, Remove(null, value) returns null, the exchange of null
                // for null succeeds, and unsubscribing from an event with no handlers does
                // nothing.
                _DFiScnEvents_ScanToDibEventHandler scanToDibEventSink = this.scanToDibHandler;
                // The remove loop follows the same retry rule as add. A failed exchange means the
                // list changed under us, so the removal is computed again from the fresh snapshot.
                do
                {
                    // The while test uses ReferenceEquals rather than ==, because delegate
                    // equality compares invocation lists. If another thread stored a different
                    // instance with an equal list, == would treat the failed exchange as success
                    // and this change would be lost.
                    previous = scanToDibEventSink;
                    // Delegate.Remove drops the last occurrence of value from the list. When value
                    // is not in the list, it returns the list unchanged. When value was the only
                    // handler, it returns null, so the field can become null and anyone raising
                    // the event must check for that.
                    scanToDibEventSink = Interlocked.CompareExchange<_DFiScnEvents_ScanToDibEventHandler>(ref this.scanToDibHandler, (_DFiScnEvents_ScanToDibEventHandler) Delegate.Remove(previous, value), previous);
                }
                while (!object.ReferenceEquals(scanToDibEventSink, previous));
            }
        }

        /// <summary>
        /// Subscribing the same handler twice puts it in the list twice, so it runs twice each time
        /// the event fires, and one unsubscribe removes only the last copy.
        /// </summary>
        public event _DFiScnEvents_ScanToRawEventHandler ScanToRaw
        {
            // Combine appends value after the existing handlers, so they run in the order they
            // were added; adding A and then B gives the list A, B.
            add
            {
                _DFiScnEvents_ScanToRawEventHandler previous;
                // The snapshot here and the exchange below must name the same field; pairing this
                // loop with another event's field would move handlers between events.
                _DFiScnEvents_ScanToRawEventHandler scanToRawEventSink = this.scanToRawHandler;
                // A do-while fits because at least one exchange is always needed to publish the
                // change, even when no other thread is involved.
                do
                {
                    previous = scanToRawEventSink;
                    // The cast back to the event's delegate type is needed because Combine returns
                    // Delegate. Both operands have that type here, so the cast never fails, and a
                    // null result casts to null.
                    scanToRawEventSink = Interlocked.CompareExchange<_DFiScnEvents_ScanToRawEventHandler>(ref this.scanToRawHandler, (_DFiScnEvents_ScanToRawEventHandler) Delegate.Combine(previous, value), previous);
                }
                while (!object.ReferenceEquals(scanToRawEventSink, previous));
            }
            // Remove takes the last occurrence, so with the list A, B, A, removing A leaves A, B
            // rather than B, A.
            remove
            {
                _DFiScnEvents_ScanToRawEventHandler previous;
                _DFiScnEvents_ScanToRawEventHandler scanToRawEventSink = this.scanToRawHandler;
                do
                {
                    previous = scanToRawEventSink;
                    // If value is itself multicast, Remove drops it only where its whole list
                    // appears as one contiguous run; removing (B, C) from A, B, C leaves A, but
                    // from A, C, B it changes nothing.
                    scanToRawEventSink = Interlocked.CompareExchange<_DFiScnEvents_ScanToRawEventHandler>(ref this.scanToRawHandler, (_DFiScnEvents_ScanToRawEventHandler) Delegate.Remove(previous, value), previous);
                }
                while (!object.ReferenceEquals(scanToRawEventSink, previous));
            }
        }

        /// <summary>
        /// This event uses the plain EventHandler type. Its subscribers get the standard sender and
        /// EventArgs signature rather than an arguments type of its own.
        /// </summary>
        public event EventHandler DetectJobSeparator
        {
            // Until the exchange succeeds, other threads reading the field still see the old list;
            // the new handler becomes visible to them only on the pass that wins.
            add
            {
                EventHandler previous;
                EventHandler detectJobSeparatorEventSink = this.detectJobSeparatorHandler;
                do
                {
                    previous = detectJobSeparatorEventSink;
                    detectJobSeparatorEventSink = Interlocked.CompareExchange<EventHandler>(ref this.detectJobSeparatorHandler, (EventHandler) Delegate.Combine(previous, value), previous);
                }
                while (!object.ReferenceEquals(detectJobSeparatorEventSink, previous));
            }
            // A remove that races an add of a different handler retries rather than overwriting,
            // so both changes survive. With A, B in the field, one thread removing A while another
            // adds C ends at B, C, whichever thread finishes first.
            remove
            {
                EventHandler previous;
                EventHandler detectJobSeparatorEventSink = this.detectJobSeparatorHandler;
                do
                {
                    previous = detectJobSeparatorEventSink;
                    // The type argument of CompareExchange must match the field's declared type
                    // exactly, because the ref parameter takes the field itself.
                    detectJobSeparatorEventSink = Interlocked.CompareExchange<EventHandler>(ref this.detectJobSeparatorHandler, (EventHandler) Delegate.Remove(previous, value), previous);
                }
                while (!object.ReferenceEquals(detectJobSeparatorEventSink, previous));
            }
        }

        /// <summary>
        /// Like DetectJobSeparator, this event takes the plain EventHandler type, so any method
        /// taking an object and an EventArgs can subscribe.
        /// </summary>
        public event EventHandler NegotiateCapabilities
        {
            add
            {
                EventHandler previous;
                // A delegate list never changes once built, so code holding an older list keeps
                // calling exactly the handlers it had while this loop publishes a new one.
                EventHandler negotiateCapabilitiesEventSink = this.negotiateCapabilitiesHandler;
                do
                {
                    previous = negotiateCapabilitiesEventSink;
                    // Combine with an empty field returns value itself, so the first subscriber's
                    // own delegate becomes the field; adding A to null stores A and builds no new
                    // list.
                    negotiateCapabilitiesEventSink = Interlocked.CompareExchange<EventHandler>(ref this.negotiateCapabilitiesHandler, (EventHandler) Delegate.Combine(previous, value), previous);
                }
                while (!object.ReferenceEquals(negotiateCapabilitiesEventSink, previous));
            }
            // Remove matches by equality, not identity, so unsubscribing with a new delegate made
            // from the same target and method still removes the one that was added.
            remove
            {
                EventHandler previous;
                EventHandler negotiateCapabilitiesEventSink = this.negotiateCapabilitiesHandler;
                do
                {
                    previous = negotiateCapabilitiesEventSink;
                    negotiateCapabilitiesEventSink = Interlocked.CompareExchange<EventHandler>(ref this.negotiateCapabilitiesHandler, (EventHandler) Delegate.Remove(previous, value), previous);
                }
                while (!object.ReferenceEquals(negotiateCapabilitiesEventSink, previous));
            }
        }

        /// <summary>
        /// These accessors only build and publish the list and never call the handlers, so a
        /// handler that throws is not caught anywhere in this code.
        /// </summary>
        public event _DFiScnEvents_ScanToFileEventHandler ScanToFile
        {
            add
            {
                _DFiScnEvents_ScanToFileEventHandler previous;
                // The loop repeats only when another thread changed the field between the read and
                // the exchange; on one thread it always finishes in a single pass.
                _DFiScnEvents_ScanToFileEventHandler scanToFileEventSink = this.scanToFileHandler;
                do
                {
                    previous = scanToFileEventSink;
                    // CompareExchange writes only when the field still holds previous by
                    // reference, so two threads adding at once can never both succeed against the
                    // same snapshot; one of them goes round again.
                    scanToFileEventSink = Interlocked.CompareExchange<_DFiScnEvents_ScanToFileEventHandler>(ref this.scanToFileHandler, (_DFiScnEvents_ScanToFileEventHandler) Delegate.Combine(previous, value), previous);
                }
                while (!object.ReferenceEquals(scanToFileEventSink, previous));
            }
            // Each remove takes out at most one occurrence, so a handler that was added twice has
            // to be removed twice before it stops running.
            remove
            {
                _DFiScnEvents_ScanToFileEventHandler previous;
                _DFiScnEvents_ScanToFileEventHandler scanToFileEventSink = this.scanToFileHandler;
                do
                {
                    previous = scanToFileEventSink;
                    scanToFileEventSink = Interlocked.CompareExchange<_DFiScnEvents_ScanToFileEventHandler>(ref this.scanToFileHandler, (_DFiScnEvents_ScanToFileEventHandler) Delegate.Remove(previous, value), previous);
                }
                while (!object.ReferenceEquals(scanToFileEventSink, previous));
            }
        }

        /// <summary>
        /// Subscribing from inside one of this event's own handlers does not change the list
        /// already being run, because the exchange publishes a new delegate instead of editing the
        /// current one.
        /// </summary>
        public event EventHandler BeforeScan
        {
            add
            {
                EventHandler previous;
                EventHandler beforeScanEventSink = this.beforeScanHandler;
                do
                {
                    previous = beforeScanEventSink;
                    // Combine copies the whole invocation list on each pass, so with n handlers an
                    // add builds a new list of n + 1; three handlers give a new list of four.
                    beforeScanEventSink = Interlocked.CompareExchange<EventHandler>(ref this.beforeScanHandler, (EventHandler) Delegate.Combine(previous, value), previous);
                }
                while (!object.ReferenceEquals(beforeScanEventSink, previous));
            }
            remove
            {
                EventHandler previous;
                EventHandler beforeScanEventSink = this.beforeScanHandler;
                do
                {
                    previous = beforeScanEventSink;
                    beforeScanEventSink = Interlocked.CompareExchange<EventHandler>(ref this.beforeScanHandler, (EventHandler) Delegate.Remove(previous, value), previous);
                }
                while (!object.ReferenceEquals(beforeScanEventSink, previous));
            }
        }

        /// <summary>
        /// DetectBarcode and DetectBarcodeDetail are separate events with separate fields, so
        /// subscribing to one never adds a handler to the other.
        /// </summary>
        public event _DFiScnEvents_DetectBarcodeEventHandler DetectBarcode
        {
            add
            {
                _DFiScnEvents_DetectBarcodeEventHandler previous;
                _DFiScnEvents_DetectBarcodeEventHandler detectBarcodeEventSink = this.detectBarcodeHandler;
                do
                {
                    previous = detectBarcodeEventSink;
                    detectBarcodeEventSink = Interlocked.CompareExchange<_DFiScnEvents_DetectBarcodeEventHandler>(ref this.detectBarcodeHandler, (_DFiScnEvents_DetectBarcodeEventHandler) Delegate.Combine(previous, value), previous);
                }
                while (!object.ReferenceEquals(detectBarcodeEventSink, previous));
            }
            remove
            {
                _DFiScnEvents_DetectBarcodeEventHandler previous;
                _DFiScnEvents_DetectBarcodeEventHandler detectBarcodeEventSink = this.detectBarcodeHandler;
                do
                {
                    previous = detectBarcodeEventSink;
                    detectBarcodeEventSink = Interlocked.CompareExchange<_DFiScnEvents_DetectBarcodeEventHandler>(ref this.detectBarcodeHandler, (_DFiScnEvents_DetectBarcodeEventHandler) Delegate.Remove(previous, value), previous);
                }
                while (!object.ReferenceEquals(detectBarcodeEventSink, previous));
            }
        }

        /// <summary>
        /// None of these accessors touches ocx, so a subscriber added before the control is created
        /// stays in the field.
        /// </summary>
        public event _DFiScnEvents_DetectPatchCodeEventHandler DetectPatchCode
        {
            add
            {
                _DFiScnEvents_DetectPatchCodeEventHandler previous;
                _DFiScnEvents_DetectPatchCodeEventHandler detectPatchCodeEventSink = this.detectPatchCodeHandler;
                do
                {
                    previous = detectPatchCodeEventSink;
                    detectPatchCodeEventSink = Interlocked.CompareExchange<_DFiScnEvents_DetectPatchCodeEventHandler>(ref this.detectPatchCodeHandler, (_DFiScnEvents_DetectPatchCodeEventHandler) Delegate.Combine(previous, value), previous);
                }
                while (!object.ReferenceEquals(detectPatchCodeEventSink, previous));
            }
            remove
            {
                _DFiScnEvents_DetectPatchCodeEventHandler previous;
                _DFiScnEvents_DetectPatchCodeEventHandler detectPatchCodeEventSink = this.detectPatchCodeHandler;
                do
                {
                    previous = detectPatchCodeEventSink;
                    detectPatchCodeEventSink = Interlocked.CompareExchange<_DFiScnEvents_DetectPatchCodeEventHandler>(ref this.detectPatchCodeHandler, (_DFiScnEvents_DetectPatchCodeEventHandler) Delegate.Remove(previous, value), previous);
                }
                while (!object.ReferenceEquals(detectPatchCodeEventSink, previous));
            }
        }

        /// <summary>
        /// This event's delegate type differs from DetectBarcode's, so a handler written for one
        /// cannot be passed to the other's accessor as is.
        /// </summary>
        public event _DFiScnEvents_DetectBarcodeDetailEventHandler DetectBarcodeDetail
        {
            add
            {
                _DFiScnEvents_DetectBarcodeDetailEventHandler previous;
                _DFiScnEvents_DetectBarcodeDetailEventHandler detectBarcodeDetailEventSink = this.detectBarcodeDetailHandler;
                do
                {
                    previous = detectBarcodeDetailEventSink;
                    detectBarcodeDetailEventSink = Interlocked.CompareExchange<_DFiScnEvents_DetectBarcodeDetailEventHandler>(ref this.detectBarcodeDetailHandler, (_DFiScnEvents_DetectBarcodeDetailEventHandler) Delegate.Combine(previous, value), previous);
                }
                while (!object.ReferenceEquals(detectBarcodeDetailEventSink, previous));
            }
            remove
            {
                _DFiScnEvents_DetectBarcodeDetailEventHandler previous;
                _DFiScnEvents_DetectBarcodeDetailEventHandler detectBarcodeDetailEventSink = this.detectBarcodeDetailHandler;
                do
                {
                    previous = detectBarcodeDetailEventSink;
                    detectBarcodeDetailEventSink = Interlocked.CompareExchange<_DFiScnEvents_DetectBarcodeDetailEventHandler>(ref this.detectBarcodeDetailHandler, (_DFiScnEvents_DetectBarcodeDetailEventHandler) Delegate.Remove(previous, value), previous);
                }
                while (!object.ReferenceEquals(detectBarcodeDetailEventSink, previous));
            }
        }

        /// <summary>
        /// Subscribe and unsubscribe can run on any thread; neither accessor checks InvokeRequired
        /// or moves work to the UI thread.
        /// </summary>
        public event _DFiScnEvents_PropertySettingMultiImageEventHandler PropertySettingMultiImage
        {
            add
            {
                _DFiScnEvents_PropertySettingMultiImageEventHandler previous;
                _DFiScnEvents_PropertySettingMultiImageEventHandler propertySettingMultiImageEventSink = this.propertySettingMultiImageHandler;
                do
                {
                    previous = propertySettingMultiImageEventSink;
                    propertySettingMultiImageEventSink = Interlocked.CompareExchange<_DFiScnEvents_PropertySettingMultiImageEventHandler>(ref this.propertySettingMultiImageHandler, (_DFiScnEvents_PropertySettingMultiImageEventHandler) Delegate.Combine(previous, value), previous);
                }
                while (!object.ReferenceEquals(propertySettingMultiImageEventSink, previous));
            }
            remove
            {
                _DFiScnEvents_PropertySettingMultiImageEventHandler previous;
                _DFiScnEvents_PropertySettingMultiImageEventHandler propertySettingMultiImageEventSink = this.propertySettingMultiImageHandler;
                do
                {
                    previous = propertySettingMultiImageEventSink;
                    propertySettingMultiImageEventSink = Interlocked.CompareExchange<_DFiScnEvents_PropertySettingMultiImageEventHandler>(ref this.propertySettingMultiImageHandler, (_DFiScnEvents_PropertySettingMultiImageEventHandler) Delegate.Remove(previous, value), previous);
                }
                while (!object.ReferenceEquals(propertySettingMultiImageEventSink, previous));
            }
        }

        /// <summary>
        /// NegotiateCapabilitiesMultiImage is distinct from NegotiateCapabilities, with its own
        /// delegate type and its own field.
        /// </summary>
        public event _DFiScnEvents_NegotiateCapabilitiesMultiImageEventHandler NegotiateCapabilitiesMultiImage
        {
            add
            {
                _DFiScnEvents_NegotiateCapabilitiesMultiImageEventHandler previous;
                _DFiScnEvents_NegotiateCapabilitiesMultiImageEventHandler negotiateCapabilitiesMultiImageEventSink = this.negotiateCapabilitiesMultiImageHandler;
                do
                {
                    previous = negotiateCapabilitiesMultiImageEventSink;
                    negotiateCapabilitiesMultiImageEventSink = Interlocked.CompareExchange<_DFiScnEvents_NegotiateCapabilitiesMultiImageEventHandler>(ref this.negotiateCapabilitiesMultiImageHandler, (_DFiScnEvents_NegotiateCapabilitiesMultiImageEventHandler) Delegate.Combine(previous, value), previous);
                }
                while (!object.ReferenceEquals(negotiateCapabilitiesMultiImageEventSink, previous));
            }
            remove
            {
                _DFiScnEvents_NegotiateCapabilitiesMultiImageEventHandler previous;
                _DFiScnEvents_NegotiateCapabilitiesMultiImageEventHandler negotiateCapabilitiesMultiImageEventSink = this.negotiateCapabilitiesMultiImageHandler;
                do
                {
                    previous = negotiateCapabilitiesMultiImageEventSink;
                    negotiateCapabilitiesMultiImageEventSink = Interlocked.CompareExchange<_DFiScnEvents_NegotiateCapabilitiesMultiImageEventHandler>(ref this.negotiateCapabilitiesMultiImageHandler, (_DFiScnEvents_NegotiateCapabilitiesMultiImageEventHandler) Delegate.Remove(previous, value), previous);
                }
                while (!object.ReferenceEquals(negotiateCapabilitiesMultiImageEventSink, previous));
            }
        }

        /// <summary>
        /// ScanToDib2 has a field of its own, so subscribing here leaves the ScanToDib and
        /// ScanToDibEx lists untouched.
        /// </summary>
        public event _DFiScnEvents_ScanToDib2EventHandler ScanToDib2
        {
            add
            {
                _DFiScnEvents_ScanToDib2EventHandler previous;
                _DFiScnEvents_ScanToDib2EventHandler scanToDib2EventSink = this.scanToDib2Handler;
                do
                {
                    previous = scanToDib2EventSink;
                    scanToDib2EventSink = Interlocked.CompareExchange<_DFiScnEvents_ScanToDib2EventHandler>(ref this.scanToDib2Handler, (_DFiScnEvents_ScanToDib2EventHandler) Delegate.Combine(previous, value), previous);
                }
                while (!object.ReferenceEquals(scanToDib2EventSink, previous));
            }
            remove
            {
                _DFiScnEvents_ScanToDib2EventHandler previous;
                _DFiScnEvents_ScanToDib2EventHandler scanToDib2EventSink = this.scanToDib2Handler;
                do
                {
                    previous = scanToDib2EventSink;
                    scanToDib2EventSink = Interlocked.CompareExchange<_DFiScnEvents_ScanToDib2EventHandler>(ref this.scanToDib2Handler, (_DFiScnEvents_ScanToDib2EventHandler) Delegate.Remove(previous, value), previous);
                }
                while (!object.ReferenceEquals(scanToDib2EventSink, previous));
            }
        }

        /// <summary>
        /// ScanToRaw2 likewise stands apart from ScanToRaw and ScanToRawEx: each event name maps to
        /// exactly one field and one list.
        /// </summary>
        public event _DFiScnEvents_ScanToRaw2EventHandler ScanToRaw2
        {
            add
            {
                _DFiScnEvents_ScanToRaw2EventHandler previous;
                _DFiScnEvents_ScanToRaw2EventHandler scanToRaw2EventSink = this.scanToRaw2Handler;
                do
                {
                    previous = scanToRaw2EventSink;
                    scanToRaw2EventSink = Interlocked.CompareExchange<_DFiScnEvents_ScanToRaw2EventHandler>(ref this.scanToRaw2Handler, (_DFiScnEvents_ScanToRaw2EventHandler) Delegate.Combine(previous, value), previous);
                }
                while (!object.ReferenceEquals(scanToRaw2EventSink, previous));
            }
            remove
            {
                _DFiScnEvents_ScanToRaw2EventHandler previous;
                _DFiScnEvents_ScanToRaw2EventHandler scanToRaw2EventSink = this.scanToRaw2Handler;
                do
                {
                    previous = scanToRaw2EventSink;
                    scanToRaw2EventSink = Interlocked.CompareExchange<_DFiScnEvents_ScanToRaw2EventHandler>(ref this.scanToRaw2Handler, (_DFiScnEvents_ScanToRaw2EventHandler) Delegate.Remove(previous, value), previous);
                }
                while (!object.ReferenceEquals(scanToRaw2EventSink, previous));
            }
        }

        /// <summary>
        /// Copying one of these blocks for a new event means changing the field name in four
        /// places: the snapshot and the exchange of both accessors.
        /// </summary>
        public event EventHandler PagePartition
        {
            add
            {
                EventHandler previous;
                EventHandler pagePartitionEventSink = this.pagePartitionHandler;
                do
                {
                    previous = pagePartitionEventSink;
                    pagePartitionEventSink = Interlocked.CompareExchange<EventHandler>(ref this.pagePartitionHandler, (EventHandler) Delegate.Combine(previous, value), previous);
                }
                while (!object.ReferenceEquals(pagePartitionEventSink, previous));
            }
            remove
            {
                EventHandler previous;
                EventHandler pagePartitionEventSink = this.pagePartitionHandler;
                do
                {
                    previous = pagePartitionEventSink;
                    pagePartitionEventSink = Interlocked.CompareExchange<EventHandler>(ref this.pagePartitionHandler, (EventHandler) Delegate.Remove(previous, value), previous);
                }
                while (!object.ReferenceEquals(pagePartitionEventSink, previous));
            }
        }

        /// <summary>
        /// No accessor here validates the subscriber; a handler whose target object has already
        /// been disposed is stored like any other.
        /// </summary>
        public event _DFiScnEvents_ScanToDibExEventHandler ScanToDibEx
        {
            add
            {
                _DFiScnEvents_ScanToDibExEventHandler previous;
                _DFiScnEvents_ScanToDibExEventHandler scanToDibExEventSink = this.scanToDibExHandler;
                do
                {
                    previous = scanToDibExEventSink;
                    scanToDibExEventSink = Interlocked.CompareExchange<_DFiScnEvents_ScanToDibExEventHandler>(ref this.scanToDibExHandler, (_DFiScnEvents_ScanToDibExEventHandler) Delegate.Combine(previous, value), previous);
                }
                while (!object.ReferenceEquals(scanToDibExEventSink, previous));
            }
            remove
            {
                _DFiScnEvents_ScanToDibExEventHandler previous;
                _DFiScnEvents_ScanToDibExEventHandler scanToDibExEventSink = this.scanToDibExHandler;
                do
                {
                    previous = scanToDibExEventSink;
                    scanToDibExEventSink = Interlocked.CompareExchange<_DFiScnEvents_ScanToDibExEventHandler>(ref this.scanToDibExHandler, (_DFiScnEvents_ScanToDibExEventHandler) Delegate.Remove(previous, value), previous);
                }
                while (!object.ReferenceEquals(scanToDibExEventSink, previous));
            }
        }

        /// <summary>
        /// ScanToRawEx is the last event; everything after it is a property that forwards to the
        /// control.
        /// </summary>
        public event _DFiScnEvents_ScanToRawExEventHandler ScanToRawEx
        {
            add
            {
                _DFiScnEvents_ScanToRawExEventHandler previous;
                _DFiScnEvents_ScanToRawExEventHandler scanToRawExEventSink = this.scanToRawExHandler;
                do
                {
                    previous = scanToRawExEventSink;
                    scanToRawExEventSink = Interlocked.CompareExchange<_DFiScnEvents_ScanToRawExEventHandler>(ref this.scanToRawExHandler, (_DFiScnEvents_ScanToRawExEventHandler) Delegate.Combine(previous, value), previous);
                }
                while (!object.ReferenceEquals(scanToRawExEventSink, previous));
            }
            remove
            {
                _DFiScnEvents_ScanToRawExEventHandler previous;
                _DFiScnEvents_ScanToRawExEventHandler scanToRawExEventSink = this.scanToRawExHandler;
                do
                {
                    previous = scanToRawExEventSink;
                    scanToRawExEventSink = Interlocked.CompareExchange<_DFiScnEvents_ScanToRawExEventHandler>(ref this.scanToRawExHandler, (_DFiScnEvents_ScanToRawExEventHandler) Delegate.Remove(previous, value), previous);
                }
                while (!object.ReferenceEquals(scanToRawExEventSink, previous));
            }
        }

        /// <summary>
        /// The DispId must match the dispatch id the control exposes for this property. Hidden
        /// keeps the designer from writing the value into form code, so the control never gets it
        /// while it is being created from a designer file.
        /// </summary>
        [DispId(235), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual int MRZType
        {
            get
            {
                // The ocx check runs on every access because the underlying control can be created
                // or torn down during the host's lifetime.
                if (this.ocx == null) {
                    // Reading this property before the ActiveX control has been created, or after
                    // it has been released, throws instead of returning a default value.
                    throw new AxHost.InvalidActiveXStateException(nameof(MRZType), AxHost.ActiveXInvokeKind.PropertyGet);
                }
                // Each read goes to the control, so two reads in a row can return different values
                // if the control changes the value itself.
                return this.ocx.MRZType;
            }
            set
            {
                // A value set while the control is absent is not kept for later; the exception is
                // the only result.
                if (this.ocx == null)
                {
                    // The setter uses PropertySet in the exception so the error names the kind of
                    // access that failed. The getter reports PropertyGet.
                    throw new AxHost.InvalidActiveXStateException(nameof(MRZType), AxHost.ActiveXInvokeKind.PropertySet);
                }
                // A value the control rejects fails inside the control call, after the null check
                // has passed.
                this.ocx.MRZType = value;
            }
        }

        /// <summary>
        /// The value is a short, so a caller holding an int needs a cast, and an unchecked cast
        /// wraps: (short)40000 arrives as -25536.
        /// </summary>
        [DispId(236), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual short MultiStreamFileNameMode
        {
            get
            {
                // nameof yields the property's own name at compile time, so renaming the property
                // keeps the exception text in step.
                if (this.ocx == null) {
                    throw new AxHost.InvalidActiveXStateException(nameof(MultiStreamFileNameMode), AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.MultiStreamFileNameMode;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException(nameof(MultiStreamFileNameMode), AxHost.ActiveXInvokeKind.PropertySet);
                }
                // The short goes to the control exactly as given; this setter checks no range
                // before the call.
                this.ocx.MultiStreamFileNameMode = value;
            }
        }

        [DispId(237), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual string FileName1
        {
            get
            {
                if (this.ocx == null) {
                    throw new AxHost.InvalidActiveXStateException(nameof(FileName1), AxHost.ActiveXInvokeKind.PropertyGet);
                }
                // A string goes to and from the control unchanged, with no trimming or null
                // substitution.
                return this.ocx.FileName1;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException(nameof(FileName1), AxHost.ActiveXInvokeKind.PropertySet);
                }
                // The setter does not check for null or an empty string here. What happens with
                // them is up to the control.
                this.ocx.FileName1 = value;
            }
        }

        /// <summary>
        /// FileName1 to FileName3 are separate properties with consecutive dispatch ids, 237 to
        /// 239. Each one must keep its own id.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DispId(238)]
        public virtual string FileName2
        {
            // Writing FileName2 reaches only that property on the control; this wrapper does not
            // change FileName1 or FileName3 alongside it.
            get
            {
                if (this.ocx == null) {
                    throw new AxHost.InvalidActiveXStateException(nameof(FileName2), AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.FileName2;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException(nameof(FileName2), AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.FileName2 = value;
            }
        }

        /// <summary>
        /// The order of attributes inside the brackets makes no difference; DispId and
        /// DesignerSerializationVisibility apply the same whichever comes first.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DispId(239)]
        public virtual string FileName3
        {
            get
            {
                if (this.ocx == null) {
                    throw new AxHost.InvalidActiveXStateException(nameof(FileName3), AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.FileName3;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException(nameof(FileName3), AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.FileName3 = value;
            }
        }

        /// <summary>
        /// Nothing here ties FileCounter1 to FileName1 by number; each property is read and written
        /// on its own.
        /// </summary>
        [DispId(240), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual int FileCounter1
        {
            get
            {
                if (this.ocx == null) {
                    throw new AxHost.InvalidActiveXStateException(nameof(FileCounter1), AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.FileCounter1;
            }
            // This setter applies no range, so zero and negative counts reach the control
            // unchanged.
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException(nameof(FileCounter1), AxHost.ActiveXInvokeKind.PropertySet);
                }
                // The counter is written as given. This wrapper never increments it.
                this.ocx.FileCounter1 = value;
            }
        }

        [DispId(241), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual int FileCounter2
        {
            get
            {
                if (this.ocx == null) {
                    throw new AxHost.InvalidActiveXStateException(nameof(FileCounter2), AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.FileCounter2;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException(nameof(FileCounter2), AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.FileCounter2 = value;
            }
        }

        /// <summary>
        /// The three FileCounter properties hold int values with dispatch ids 240 to 242, right
        /// after the FileName run.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DispId(242)]
        public virtual int FileCounter3
        {
            get
            {
                if (this.ocx == null) {
                    throw new AxHost.InvalidActiveXStateException(nameof(FileCounter3), AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.FileCounter3;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException(nameof(FileCounter3), AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.FileCounter3 = value;
            }
        }

        /// <summary>
        /// EndorserCountStepEx takes a short, so the largest step this wrapper can pass is 32767
        /// and the smallest is -32768.
        /// </summary>
        [DispId(243), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual short EndorserCountStepEx
        {
            get
            {
                if (this.ocx == null) {
                    throw new AxHost.InvalidActiveXStateException(nameof(EndorserCountStepEx), AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.EndorserCountStepEx;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException(nameof(EndorserCountStepEx), AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.EndorserCountStepEx = value;
            }
        }

        /// <summary>
        /// EndorserCountInterval and EndorserCountIntervalIndex are separate properties with ids
        /// 244 and 245; this wrapper never sets one when the other is written.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DispId(244)]
        public virtual short EndorserCountInterval
        {
            get
            {
                if (this.ocx == null) {
                    throw new AxHost.InvalidActiveXStateException(nameof(EndorserCountInterval), AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.EndorserCountInterval;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException(nameof(EndorserCountInterval), AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.EndorserCountInterval = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DispId(245)]
        public virtual short EndorserCountIntervalIndex
        {
            get
            {
                if (this.ocx == null) {
                    throw new AxHost.InvalidActiveXStateException(nameof(EndorserCountIntervalIndex), AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.EndorserCountIntervalIndex;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException(nameof(EndorserCountIntervalIndex), AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.EndorserCountIntervalIndex = value;
            }
        }

        /// <summary>
        /// Writing ManualFeedMode is a single forwarded call, and this code does not check whether
        /// a scan is running when it is changed.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DispId(246)]
        public virtual short ManualFeedMode
        {
            get
            {
                if (this.ocx == null) {
                    throw new AxHost.InvalidActiveXStateException(nameof(ManualFeedMode), AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.ManualFeedMode;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException(nameof(ManualFeedMode), AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.ManualFeedMode = value;
            }
        }

        /// <summary>
        /// The property is virtual, so a derived host may override it; an override that does not
        /// call the base accessor also skips the ocx check and its exception.
        /// </summary>
        [DispId(247), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual int FileCounterEx
        {
            get
            {
                if (this.ocx == null) {
                    throw new AxHost.InvalidActiveXStateException(nameof(FileCounterEx), AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.FileCounterEx;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException(nameof(FileCounterEx), AxHost.ActiveXInvokeKind.PropertySet);
                }
                // An int is sent as is. Overflow past int.MaxValue is not handled in this wrapper.
                this.ocx.FileCounterEx = value;
            }
        }

        /// <summary>
        /// FileCounterEx1 to FileCounterEx3 follow FileCounterEx with ids 248 to 250, and each is
        /// an int forwarded unchanged.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DispId(248)]
        public virtual int FileCounterEx1
        {
            get
            {
                if (this.ocx == null) {
                    throw new AxHost.InvalidActiveXStateException(nameof(FileCounterEx1), AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.FileCounterEx1;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException(nameof(FileCounterEx1), AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.FileCounterEx1 = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DispId(249)]
        public virtual int FileCounterEx2
        {
            get
            {
                if (this.ocx == null) {
                    throw new AxHost.InvalidActiveXStateException(nameof(FileCounterEx2), AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.FileCounterEx2;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException(nameof(FileCounterEx2), AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.FileCounterEx2 = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DispId(250)]
        public virtual int FileCounterEx3
        {
            get
            {
                if (this.ocx == null) {
                    throw new AxHost.InvalidActiveXStateException(nameof(FileCounterEx3), AxHost.ActiveXInvokeKind.PropertyGet);
                }
                // A caller that keeps larger counts in a long must narrow them to int first;
                // unchecked, 2147483648 arrives as -2147483648.
                return this.ocx.FileCounterEx3;
            }
            set
            {
                if (this.ocx == null)
                {
                    throw new AxHost.InvalidActiveXStateException(nameof(FileCounterEx3), AxHost.ActiveXInvokeKind.PropertySet);
                }
                // The setter returns only after the control call returns, so the control has
                // finished with the write before the caller continues.
                this.ocx.FileCounterEx3 = value;
            }
        }
    }
}
