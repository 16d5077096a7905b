/*
 * Connects .NET event handlers to a COM connection point, so that a COM source can call handlers
 * for the pane's events. Each add_ accessor wraps its handler in a new sink helper, advises that
 * helper on the connection point and appends it, with its cookie, to a list shared by all events.
 * The matching remove_ accessor finds the first helper holding an equal delegate, unadvises it by
 * cookie and drops it. When the last helper goes, the connection point is released and both fields
 * are reset to null. The connection point is looked up from the constructor's container on the
 * first add_ after construction or after such a reset. Every add_ and remove_ accessor locks on
 * the instance, so all of them are serialized on one monitor over one shared list.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;
namespace AnyUnitCppCOMUI
{
    internal sealed partial class _ITestRunnerPaneEvents_EventProvider : _ITestRunnerPaneEvents_Event, IDisposable
    {
        /// <summary>
        /// Container handed in by the constructor. Init reads it each time the connection point
        /// field has been reset to null, so the same container may be asked for a connection point
        /// more than once over the provider's life.
        /// </summary>
        private System.Runtime.InteropServices.UCOMIConnectionPointContainer m_ConnectionPointContainer;

        /// <summary>
        /// Holds one sink helper per successful add_ call, for every event kind, in the order they
        /// were added. It is null before the first add_ and again after the last helper is removed,
        /// and the remove_ accessors count a null list as zero items.
        /// </summary>
        private System.Collections.ArrayList m_aEventSinkHelpers;

        /// <summary>
        /// Connection point shared by the sink helpers of every event. Null serves as the
        /// not-connected flag: each add_ tests it to decide whether Init must run first, and
        /// remove_ sets it back to null after releasing it.
        /// </summary>
        private System.Runtime.InteropServices.UCOMIConnectionPoint m_ConnectionPoint;
        
        /// <summary>
        /// Looks up the connection point and starts a fresh, empty helper list. Every call site
        /// holds the instance lock and runs it only when m_ConnectionPoint is null, so it never
        /// replaces a live connection point or drops registered helpers.
        /// </summary>
        private void Init()
        {
            System.Runtime.InteropServices.UCOMIConnectionPoint tempCP;
            // Interface identifier handed to FindConnectionPoint. It selects which outgoing
            // interface of the container this provider attaches to, so changing it makes Init
            // request a different connection point from the same container.
            Guid tmpGuid = new Guid(0xf81bdf16, 0x5abf, 0x42ef, 0x9a, 0x14, 0x86, 0x9c, 0x30, 0xc4, 0x1e, 0x20);
            // If the constructor received null, this call throws NullReferenceException from
            // inside the first add_. If the lookup throws, neither field is assigned, so the next
            // add_ still sees a null connection point and calls Init again.
            this.m_ConnectionPointContainer.FindConnectionPoint(ref tmpGuid, out tempCP);
            this.m_ConnectionPoint = tempCP;
            // Created only after the connection point is stored, so a successful Init leaves both
            // fields non-null and the list empty.
            this.m_aEventSinkHelpers = new System.Collections.ArrayList();
        }

        /// <summary>
        /// Subscribes a handler by giving it its own sink helper and its own Advise cookie. Adding
        /// the same delegate twice creates two helpers and two subscriptions, and each one needs
        /// its own remove_OnShowContextTestDetails call.
        /// </summary>
        public void add_OnShowContextTestDetails(_ITestRunnerPaneEvents_OnShowContextTestDetailsEventHandler handler)
        {
            // Enter sits before the try, so the Exit in finally runs only once the lock is really
            // held. The lock object is the instance itself, and every add_ and remove_ accessor
            // takes the same one.
            System.Threading.Monitor.Enter(this);
            try	
            {
                // True on the very first subscription, and again after a remove_ has emptied the
                // list and reset this field.
                if (this.m_ConnectionPoint == null)
                    this.Init();
                // One new helper per handler. It is the object passed to Advise, and it stays
                // reachable through the list until a remove_ takes it out.
                _ITestRunnerPaneEvents_SinkHelper tmpSinkHelper = new _ITestRunnerPaneEvents_SinkHelper();
                int tmpCookie = 0;
                // Advise registers the helper with the connection point and returns the cookie
                // that later names this exact subscription to Unadvise. If Advise throws, the
                // helper never reaches the list and the finally still releases the lock.
                m_ConnectionPoint.Advise(tmpSinkHelper, out tmpCookie);
                // The cookie is kept on the helper because remove_ finds a helper by its delegate
                // and needs the cookie only after that match.
                tmpSinkHelper.m_dwCookie = tmpCookie;
                tmpSinkHelper.m_OnShowContextTestDetailsDelegate = handler;
                // Example: adding handler A and then handler B, for any two events, leaves the
                // list as [helperA, helperB] with a count of 2.
                m_aEventSinkHelpers.Add(tmpSinkHelper);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Unsubscribes the first helper, in list order, whose OnShowContextTestDetails delegate
        /// equals the given handler. Helpers added through other add_ accessors are passed over
        /// unless this same field is set on them.
        /// </summary>
        public void remove_OnShowContextTestDetails(_ITestRunnerPaneEvents_OnShowContextTestDetailsEventHandler handler)
        {
            // Takes the same instance lock as the add_ accessors, so the scan never runs while an
            // add_ appends to the list or while another remove_ resets it.
            System.Threading.Monitor.Enter(this);
            try
            {
                // If no helper matches, or no list is kept yet, the loop ends and nothing changes,
                // and the connection point stays open.
                int nEventSinkCount = m_aEventSinkHelpers == null ? 0 : m_aEventSinkHelpers.Count;
                // The bound is the count read before any removal. It stays correct only because
                // the loop breaks right after its single RemoveAt.
                for (int nEventSinkIndex = 0; nEventSinkIndex < nEventSinkCount; nEventSinkIndex++)
                {
                    // The cast holds because the add_ accessors are the only code shown that fills
                    // the list, and each of them adds a sink helper.
                    _ITestRunnerPaneEvents_SinkHelper tmpSinkHelper = (_ITestRunnerPaneEvents_SinkHelper)m_aEventSinkHelpers[nEventSinkIndex];
                    // Delegate equality compares target and method, so a newly built delegate for
                    // the same method on the same object matches the one added earlier. The null
                    // test skips helpers that have this field unset.
                    if (tmpSinkHelper.m_OnShowContextTestDetailsDelegate != null && 
                        tmpSinkHelper.m_OnShowContextTestDetailsDelegate.Equals(handler))
                    {
                        // The helper leaves the list before Unadvise runs. If Unadvise throws, the
                        // exception propagates with the list already shortened by one.
                        m_aEventSinkHelpers.RemoveAt(nEventSinkIndex);
                        // The stored cookie selects just this subscription. Other helpers advised
                        // on the same connection point go on receiving calls.
                        m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
                        // nEventSinkCount was read before RemoveAt, so 1 here means the list is
                        // now empty. Example: with [A, B], removing A sees 2 and keeps the
                        // connection, and removing B next sees 1 and releases it.
                        if (nEventSinkCount == 1)
                        {
						    // Decrements the runtime callable wrapper's reference count on the
						    // connection point once no helper is advised on it.
						    Marshal.ReleaseComObject(m_ConnectionPoint);
							// Resetting both fields puts the provider back in its constructed
							// state, so the next add_ runs Init and gets a new connection point
							// and an empty list.
							m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        // Only the first match is removed. Without the break, the loop would index
                        // the shortened list with a bound fixed before RemoveAt.
                        break;
                    }
                }
            }
			finally
            {
                // Runs even when Unadvise or ReleaseComObject throws, so later accessors are not
                // blocked on the instance lock.
                System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Same sequence as the other add_ accessors, but the handler goes into the helper's
        /// OnShowTestDetails field, which is the field remove_OnShowTestDetails compares.
        /// </summary>
        public void add_OnShowTestDetails(_ITestRunnerPaneEvents_OnShowTestDetailsEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try	
            {
                if (this.m_ConnectionPoint == null)
                    this.Init();
                _ITestRunnerPaneEvents_SinkHelper tmpSinkHelper = new _ITestRunnerPaneEvents_SinkHelper();
                int tmpCookie = 0;
                // Advise comes before the handler is stored and before the helper is listed. A
                // throwing Advise therefore leaves both the helper field and the list unchanged.
                m_ConnectionPoint.Advise(tmpSinkHelper, out tmpCookie);
                tmpSinkHelper.m_dwCookie = tmpCookie;
                tmpSinkHelper.m_OnShowTestDetailsDelegate = handler;
                m_aEventSinkHelpers.Add(tmpSinkHelper);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// A handler added twice is matched in insertion order: the first call ends the older
        /// subscription and a second call ends the newer one.
        /// </summary>
        public void remove_OnShowTestDetails(_ITestRunnerPaneEvents_OnShowTestDetailsEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                int nEventSinkCount = m_aEventSinkHelpers == null ? 0 : m_aEventSinkHelpers.Count;
                for (int nEventSinkIndex = 0; nEventSinkIndex < nEventSinkCount; nEventSinkIndex++)
                {
                    _ITestRunnerPaneEvents_SinkHelper tmpSinkHelper = (_ITestRunnerPaneEvents_SinkHelper)m_aEventSinkHelpers[nEventSinkIndex];
                    if (tmpSinkHelper.m_OnShowTestDetailsDelegate != null && 
                        tmpSinkHelper.m_OnShowTestDetailsDelegate.Equals(handler))
                    {
                        m_aEventSinkHelpers.RemoveAt(nEventSinkIndex);
                        // Ends only the subscription made by the matching add_OnShowTestDetails
                        // call, identified by the cookie that call stored.
                        m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
                        if (nEventSinkCount == 1)
                        {
						    Marshal.ReleaseComObject(m_ConnectionPoint);
							m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
            }
			finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Each event kind gets its own COM subscription even though all of them share one
        /// connection point. Example: three handlers across three events mean three Advise calls
        /// and three distinct cookies in the list.
        /// </summary>
        public void add_OnShowContextResult(_ITestRunnerPaneEvents_OnShowContextResultEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try	
            {
                // After Init succeeds, this test stays false until some remove_ empties the list,
                // so Init does not run again while a connection is held.
                if (this.m_ConnectionPoint == null)
                    this.Init();
                _ITestRunnerPaneEvents_SinkHelper tmpSinkHelper = new _ITestRunnerPaneEvents_SinkHelper();
                int tmpCookie = 0;
                m_ConnectionPoint.Advise(tmpSinkHelper, out tmpCookie);
                tmpSinkHelper.m_dwCookie = tmpCookie;
                tmpSinkHelper.m_OnShowContextResultDelegate = handler;
                m_aEventSinkHelpers.Add(tmpSinkHelper);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Whether the connection point is released depends on the shared list, not on this event.
        /// Removing the last OnShowContextResult handler keeps the connection while helpers for
        /// other events remain.
        /// </summary>
        public void remove_OnShowContextResult(_ITestRunnerPaneEvents_OnShowContextResultEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                int nEventSinkCount = m_aEventSinkHelpers == null ? 0 : m_aEventSinkHelpers.Count;
                for (int nEventSinkIndex = 0; nEventSinkIndex < nEventSinkCount; nEventSinkIndex++)
                {
                    _ITestRunnerPaneEvents_SinkHelper tmpSinkHelper = (_ITestRunnerPaneEvents_SinkHelper)m_aEventSinkHelpers[nEventSinkIndex];
                    if (tmpSinkHelper.m_OnShowContextResultDelegate != null && 
                        tmpSinkHelper.m_OnShowContextResultDelegate.Equals(handler))
                    {
                        m_aEventSinkHelpers.RemoveAt(nEventSinkIndex);
                        m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
                        // Example: one OnRun helper plus one OnShowContextResult helper give a
                        // count of 2 here, so removing the latter keeps the connection for the
                        // OnRun subscription.
                        if (nEventSinkCount == 1)
                        {
						    Marshal.ReleaseComObject(m_ConnectionPoint);
							m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
            }
			finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// A null handler is not rejected: it is advised like any other and stored as a null field.
        /// Because of the null test there, no remove_OnSelectionChanged call can match that helper.
        /// </summary>
        public void add_OnSelectionChanged(_ITestRunnerPaneEvents_OnSelectionChangedEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try	
            {
                if (this.m_ConnectionPoint == null)
                    this.Init();
                _ITestRunnerPaneEvents_SinkHelper tmpSinkHelper = new _ITestRunnerPaneEvents_SinkHelper();
                int tmpCookie = 0;
                m_ConnectionPoint.Advise(tmpSinkHelper, out tmpCookie);
                tmpSinkHelper.m_dwCookie = tmpCookie;
                tmpSinkHelper.m_OnSelectionChangedDelegate = handler;
                m_aEventSinkHelpers.Add(tmpSinkHelper);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Passing null never matches, because the null test on the helper field fails before
        /// Equals is reached.
        /// </summary>
        public void remove_OnSelectionChanged(_ITestRunnerPaneEvents_OnSelectionChangedEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                int nEventSinkCount = m_aEventSinkHelpers == null ? 0 : m_aEventSinkHelpers.Count;
                for (int nEventSinkIndex = 0; nEventSinkIndex < nEventSinkCount; nEventSinkIndex++)
                {
                    _ITestRunnerPaneEvents_SinkHelper tmpSinkHelper = (_ITestRunnerPaneEvents_SinkHelper)m_aEventSinkHelpers[nEventSinkIndex];
                    if (tmpSinkHelper.m_OnSelectionChangedDelegate != null && 
                        tmpSinkHelper.m_OnSelectionChangedDelegate.Equals(handler))
                    {
                        // Removing by index from an ArrayList shifts later helpers down by one.
                        // The immediate break keeps that shift from affecting the scan.
                        m_aEventSinkHelpers.RemoveAt(nEventSinkIndex);
                        m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
                        if (nEventSinkCount == 1)
                        {
						    Marshal.ReleaseComObject(m_ConnectionPoint);
							m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
            }
			finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// The instance lock is held across Init, Advise and the append. Two threads adding at once
        /// therefore cannot both see a null connection point and each run Init.
        /// </summary>
        public void add_OnShowTest(_ITestRunnerPaneEvents_OnShowTestEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try	
            {
                if (this.m_ConnectionPoint == null)
                    this.Init();
                _ITestRunnerPaneEvents_SinkHelper tmpSinkHelper = new _ITestRunnerPaneEvents_SinkHelper();
                int tmpCookie = 0;
                m_ConnectionPoint.Advise(tmpSinkHelper, out tmpCookie);
                tmpSinkHelper.m_dwCookie = tmpCookie;
                tmpSinkHelper.m_OnShowTestDelegate = handler;
                m_aEventSinkHelpers.Add(tmpSinkHelper);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// The scan covers the helpers of every event, since all of them share one list, so its
        /// length grows with all subscriptions and not only with OnShowTest ones.
        /// </summary>
        public void remove_OnShowTest(_ITestRunnerPaneEvents_OnShowTestEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                int nEventSinkCount = m_aEventSinkHelpers == null ? 0 : m_aEventSinkHelpers.Count;
                for (int nEventSinkIndex = 0; nEventSinkIndex < nEventSinkCount; nEventSinkIndex++)
                {
                    _ITestRunnerPaneEvents_SinkHelper tmpSinkHelper = (_ITestRunnerPaneEvents_SinkHelper)m_aEventSinkHelpers[nEventSinkIndex];
                    if (tmpSinkHelper.m_OnShowTestDelegate != null && 
                        tmpSinkHelper.m_OnShowTestDelegate.Equals(handler))
                    {
                        m_aEventSinkHelpers.RemoveAt(nEventSinkIndex);
                        m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
                        if (nEventSinkCount == 1)
                        {
						    // Runs only when the count read before removal was 1, whichever event
						    // that last helper belonged to.
						    Marshal.ReleaseComObject(m_ConnectionPoint);
							m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
            }
			finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Stores the handler in the helper's OnRunTest field, which is separate from the OnRun
        /// field used by add_OnRun, so the two events never match each other's handlers.
        /// </summary>
        public void add_OnRunTest(_ITestRunnerPaneEvents_OnRunTestEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try	
            {
                if (this.m_ConnectionPoint == null)
                    this.Init();
                _ITestRunnerPaneEvents_SinkHelper tmpSinkHelper = new _ITestRunnerPaneEvents_SinkHelper();
                // The 0 is overwritten by Advise through the out parameter. Only the returned
                // cookie is stored.
                int tmpCookie = 0;
                m_ConnectionPoint.Advise(tmpSinkHelper, out tmpCookie);
                tmpSinkHelper.m_dwCookie = tmpCookie;
                tmpSinkHelper.m_OnRunTestDelegate = handler;
                m_aEventSinkHelpers.Add(tmpSinkHelper);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Unlike the add_ accessors, this never calls Init. Calling it before any add_ therefore
        /// makes no COM call, even when the container is null.
        /// </summary>
        public void remove_OnRunTest(_ITestRunnerPaneEvents_OnRunTestEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                int nEventSinkCount = m_aEventSinkHelpers == null ? 0 : m_aEventSinkHelpers.Count;
                for (int nEventSinkIndex = 0; nEventSinkIndex < nEventSinkCount; nEventSinkIndex++)
                {
                    _ITestRunnerPaneEvents_SinkHelper tmpSinkHelper = (_ITestRunnerPaneEvents_SinkHelper)m_aEventSinkHelpers[nEventSinkIndex];
                    if (tmpSinkHelper.m_OnRunTestDelegate != null && 
                        tmpSinkHelper.m_OnRunTestDelegate.Equals(handler))
                    {
                        m_aEventSinkHelpers.RemoveAt(nEventSinkIndex);
                        m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
                        if (nEventSinkCount == 1)
                        {
						    Marshal.ReleaseComObject(m_ConnectionPoint);
							m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
            }
			finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Subscribes one OnTestMoved handler. Its cookie lives on its helper, so a later remove_
        /// needs only the delegate to find and end it.
        /// </summary>
        public void add_OnTestMoved(_ITestRunnerPaneEvents_OnTestMovedEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try	
            {
                if (this.m_ConnectionPoint == null)
                    this.Init();
                _ITestRunnerPaneEvents_SinkHelper tmpSinkHelper = new _ITestRunnerPaneEvents_SinkHelper();
                int tmpCookie = 0;
                m_ConnectionPoint.Advise(tmpSinkHelper, out tmpCookie);
                tmpSinkHelper.m_dwCookie = tmpCookie;
                tmpSinkHelper.m_OnTestMovedDelegate = handler;
                m_aEventSinkHelpers.Add(tmpSinkHelper);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Only the OnTestMoved field takes part in the comparison. A helper made by another add_
        /// accessor is skipped unless this field is also set on it.
        /// </summary>
        public void remove_OnTestMoved(_ITestRunnerPaneEvents_OnTestMovedEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                int nEventSinkCount = m_aEventSinkHelpers == null ? 0 : m_aEventSinkHelpers.Count;
                for (int nEventSinkIndex = 0; nEventSinkIndex < nEventSinkCount; nEventSinkIndex++)
                {
                    _ITestRunnerPaneEvents_SinkHelper tmpSinkHelper = (_ITestRunnerPaneEvents_SinkHelper)m_aEventSinkHelpers[nEventSinkIndex];
                    if (tmpSinkHelper.m_OnTestMovedDelegate != null && 
                        tmpSinkHelper.m_OnTestMovedDelegate.Equals(handler))
                    {
                        m_aEventSinkHelpers.RemoveAt(nEventSinkIndex);
                        m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
                        if (nEventSinkCount == 1)
                        {
						    Marshal.ReleaseComObject(m_ConnectionPoint);
							m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
            }
			finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Subscribes one OnTestStatusChanged handler. If Init throws on this first subscription,
        /// the exception leaves the accessor and nothing is advised or listed.
        /// </summary>
        public void add_OnTestStatusChanged(_ITestRunnerPaneEvents_OnTestStatusChangedEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try	
            {
                if (this.m_ConnectionPoint == null)
                    this.Init();
                _ITestRunnerPaneEvents_SinkHelper tmpSinkHelper = new _ITestRunnerPaneEvents_SinkHelper();
                int tmpCookie = 0;
                m_ConnectionPoint.Advise(tmpSinkHelper, out tmpCookie);
                tmpSinkHelper.m_dwCookie = tmpCookie;
                tmpSinkHelper.m_OnTestStatusChangedDelegate = handler;
                m_aEventSinkHelpers.Add(tmpSinkHelper);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Finds the OnTestStatusChanged subscription by delegate equality, unadvises it and, if it
        /// was the last helper of any kind, releases the shared connection point.
        /// </summary>
        public void remove_OnTestStatusChanged(_ITestRunnerPaneEvents_OnTestStatusChangedEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                int nEventSinkCount = m_aEventSinkHelpers == null ? 0 : m_aEventSinkHelpers.Count;
                for (int nEventSinkIndex = 0; nEventSinkIndex < nEventSinkCount; nEventSinkIndex++)
                {
                    _ITestRunnerPaneEvents_SinkHelper tmpSinkHelper = (_ITestRunnerPaneEvents_SinkHelper)m_aEventSinkHelpers[nEventSinkIndex];
                    if (tmpSinkHelper.m_OnTestStatusChangedDelegate != null && 
                        tmpSinkHelper.m_OnTestStatusChangedDelegate.Equals(handler))
                    {
                        m_aEventSinkHelpers.RemoveAt(nEventSinkIndex);
                        m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
                        if (nEventSinkCount == 1)
                        {
						    Marshal.ReleaseComObject(m_ConnectionPoint);
							m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
            }
			finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Subscribes one OnTestPositionChanged handler. The helper is appended at the end of the
        /// list, so removals of an equal delegate find older subscriptions first.
        /// </summary>
        public void add_OnTestPositionChanged(_ITestRunnerPaneEvents_OnTestPositionChangedEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try	
            {
                if (this.m_ConnectionPoint == null)
                    this.Init();
                _ITestRunnerPaneEvents_SinkHelper tmpSinkHelper = new _ITestRunnerPaneEvents_SinkHelper();
                int tmpCookie = 0;
                m_ConnectionPoint.Advise(tmpSinkHelper, out tmpCookie);
                tmpSinkHelper.m_dwCookie = tmpCookie;
                tmpSinkHelper.m_OnTestPositionChangedDelegate = handler;
                m_aEventSinkHelpers.Add(tmpSinkHelper);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// With two equal OnTestPositionChanged delegates in the list, one call removes only the
        /// earlier one. The later one stays advised until a second call.
        /// </summary>
        public void remove_OnTestPositionChanged(_ITestRunnerPaneEvents_OnTestPositionChangedEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                int nEventSinkCount = m_aEventSinkHelpers == null ? 0 : m_aEventSinkHelpers.Count;
                for (int nEventSinkIndex = 0; nEventSinkIndex < nEventSinkCount; nEventSinkIndex++)
                {
                    _ITestRunnerPaneEvents_SinkHelper tmpSinkHelper = (_ITestRunnerPaneEvents_SinkHelper)m_aEventSinkHelpers[nEventSinkIndex];
                    if (tmpSinkHelper.m_OnTestPositionChangedDelegate != null && 
                        tmpSinkHelper.m_OnTestPositionChangedDelegate.Equals(handler))
                    {
                        m_aEventSinkHelpers.RemoveAt(nEventSinkIndex);
                        m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
                        if (nEventSinkCount == 1)
                        {
						    Marshal.ReleaseComObject(m_ConnectionPoint);
							m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
            }
			finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Subscribes one OnRemoveTest handler. Any number of handlers may be added, and each costs
        /// one Advise and one list entry.
        /// </summary>
        public void add_OnRemoveTest(_ITestRunnerPaneEvents_OnRemoveTestEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try	
            {
                if (this.m_ConnectionPoint == null)
                    this.Init();
                _ITestRunnerPaneEvents_SinkHelper tmpSinkHelper = new _ITestRunnerPaneEvents_SinkHelper();
                int tmpCookie = 0;
                m_ConnectionPoint.Advise(tmpSinkHelper, out tmpCookie);
                tmpSinkHelper.m_dwCookie = tmpCookie;
                tmpSinkHelper.m_OnRemoveTestDelegate = handler;
                m_aEventSinkHelpers.Add(tmpSinkHelper);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// A handler that matches nothing leaves the list, its count and the connection point as
        /// they were.
        /// </summary>
        public void remove_OnRemoveTest(_ITestRunnerPaneEvents_OnRemoveTestEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                int nEventSinkCount = m_aEventSinkHelpers == null ? 0 : m_aEventSinkHelpers.Count;
                for (int nEventSinkIndex = 0; nEventSinkIndex < nEventSinkCount; nEventSinkIndex++)
                {
                    _ITestRunnerPaneEvents_SinkHelper tmpSinkHelper = (_ITestRunnerPaneEvents_SinkHelper)m_aEventSinkHelpers[nEventSinkIndex];
                    if (tmpSinkHelper.m_OnRemoveTestDelegate != null && 
                        tmpSinkHelper.m_OnRemoveTestDelegate.Equals(handler))
                    {
                        m_aEventSinkHelpers.RemoveAt(nEventSinkIndex);
                        m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
                        if (nEventSinkCount == 1)
                        {
						    Marshal.ReleaseComObject(m_ConnectionPoint);
							m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
            }
			finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Subscribes one OnRenameTest handler through the shared lazy-connect path at the top of
        /// the try block.
        /// </summary>
        public void add_OnRenameTest(_ITestRunnerPaneEvents_OnRenameTestEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try	
            {
                if (this.m_ConnectionPoint == null)
                    this.Init();
                _ITestRunnerPaneEvents_SinkHelper tmpSinkHelper = new _ITestRunnerPaneEvents_SinkHelper();
                int tmpCookie = 0;
                m_ConnectionPoint.Advise(tmpSinkHelper, out tmpCookie);
                tmpSinkHelper.m_dwCookie = tmpCookie;
                tmpSinkHelper.m_OnRenameTestDelegate = handler;
                m_aEventSinkHelpers.Add(tmpSinkHelper);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Example: with [OnRenameTest X], calling this with X reads a count of 1, removes X,
        /// unadvises it and releases the connection point, leaving both fields null.
        /// </summary>
        public void remove_OnRenameTest(_ITestRunnerPaneEvents_OnRenameTestEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                int nEventSinkCount = m_aEventSinkHelpers == null ? 0 : m_aEventSinkHelpers.Count;
                for (int nEventSinkIndex = 0; nEventSinkIndex < nEventSinkCount; nEventSinkIndex++)
                {
                    _ITestRunnerPaneEvents_SinkHelper tmpSinkHelper = (_ITestRunnerPaneEvents_SinkHelper)m_aEventSinkHelpers[nEventSinkIndex];
                    if (tmpSinkHelper.m_OnRenameTestDelegate != null && 
                        tmpSinkHelper.m_OnRenameTestDelegate.Equals(handler))
                    {
                        m_aEventSinkHelpers.RemoveAt(nEventSinkIndex);
                        m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
                        if (nEventSinkCount == 1)
                        {
						    Marshal.ReleaseComObject(m_ConnectionPoint);
							m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
            }
			finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Subscribes one OnAddTest handler. The lock keeps another thread's remove_ from nulling
        /// the list between Init and the final Add.
        /// </summary>
        public void add_OnAddTest(_ITestRunnerPaneEvents_OnAddTestEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try	
            {
                if (this.m_ConnectionPoint == null)
                    this.Init();
                _ITestRunnerPaneEvents_SinkHelper tmpSinkHelper = new _ITestRunnerPaneEvents_SinkHelper();
                int tmpCookie = 0;
                m_ConnectionPoint.Advise(tmpSinkHelper, out tmpCookie);
                tmpSinkHelper.m_dwCookie = tmpCookie;
                tmpSinkHelper.m_OnAddTestDelegate = handler;
                m_aEventSinkHelpers.Add(tmpSinkHelper);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// The index check and RemoveAt run under the lock, so no other accessor can shrink the
        /// list between reading an item and removing it.
        /// </summary>
        public void remove_OnAddTest(_ITestRunnerPaneEvents_OnAddTestEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                int nEventSinkCount = m_aEventSinkHelpers == null ? 0 : m_aEventSinkHelpers.Count;
                for (int nEventSinkIndex = 0; nEventSinkIndex < nEventSinkCount; nEventSinkIndex++)
                {
                    _ITestRunnerPaneEvents_SinkHelper tmpSinkHelper = (_ITestRunnerPaneEvents_SinkHelper)m_aEventSinkHelpers[nEventSinkIndex];
                    if (tmpSinkHelper.m_OnAddTestDelegate != null && 
                        tmpSinkHelper.m_OnAddTestDelegate.Equals(handler))
                    {
                        m_aEventSinkHelpers.RemoveAt(nEventSinkIndex);
                        m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
                        if (nEventSinkCount == 1)
                        {
						    Marshal.ReleaseComObject(m_ConnectionPoint);
							m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
            }
			finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Subscribes one OnRunTestSet handler. Its slot in the helper is distinct from the
        /// OnRunTest one, even though the names share a prefix.
        /// </summary>
        public void add_OnRunTestSet(_ITestRunnerPaneEvents_OnRunTestSetEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try	
            {
                if (this.m_ConnectionPoint == null)
                    this.Init();
                _ITestRunnerPaneEvents_SinkHelper tmpSinkHelper = new _ITestRunnerPaneEvents_SinkHelper();
                int tmpCookie = 0;
                m_ConnectionPoint.Advise(tmpSinkHelper, out tmpCookie);
                tmpSinkHelper.m_dwCookie = tmpCookie;
                tmpSinkHelper.m_OnRunTestSetDelegate = handler;
                m_aEventSinkHelpers.Add(tmpSinkHelper);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Ends one OnRunTestSet subscription. An OnRunTest handler that happens to be the same
        /// delegate is not matched, because only the OnRunTestSet field is compared.
        /// </summary>
        public void remove_OnRunTestSet(_ITestRunnerPaneEvents_OnRunTestSetEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                int nEventSinkCount = m_aEventSinkHelpers == null ? 0 : m_aEventSinkHelpers.Count;
                for (int nEventSinkIndex = 0; nEventSinkIndex < nEventSinkCount; nEventSinkIndex++)
                {
                    _ITestRunnerPaneEvents_SinkHelper tmpSinkHelper = (_ITestRunnerPaneEvents_SinkHelper)m_aEventSinkHelpers[nEventSinkIndex];
                    if (tmpSinkHelper.m_OnRunTestSetDelegate != null && 
                        tmpSinkHelper.m_OnRunTestSetDelegate.Equals(handler))
                    {
                        m_aEventSinkHelpers.RemoveAt(nEventSinkIndex);
                        m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
                        if (nEventSinkCount == 1)
                        {
						    Marshal.ReleaseComObject(m_ConnectionPoint);
							m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
            }
			finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Subscribes one OnTestSetStatusChanged handler with its own helper and cookie, appended
        /// after every helper already in the list.
        /// </summary>
        public void add_OnTestSetStatusChanged(_ITestRunnerPaneEvents_OnTestSetStatusChangedEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try	
            {
                if (this.m_ConnectionPoint == null)
                    this.Init();
                _ITestRunnerPaneEvents_SinkHelper tmpSinkHelper = new _ITestRunnerPaneEvents_SinkHelper();
                int tmpCookie = 0;
                m_ConnectionPoint.Advise(tmpSinkHelper, out tmpCookie);
                tmpSinkHelper.m_dwCookie = tmpCookie;
                tmpSinkHelper.m_OnTestSetStatusChangedDelegate = handler;
                m_aEventSinkHelpers.Add(tmpSinkHelper);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// The comparison reads only the OnTestSetStatusChanged field. The first equal delegate
        /// found in list order is the one unadvised.
        /// </summary>
        public void remove_OnTestSetStatusChanged(_ITestRunnerPaneEvents_OnTestSetStatusChangedEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                int nEventSinkCount = m_aEventSinkHelpers == null ? 0 : m_aEventSinkHelpers.Count;
                for (int nEventSinkIndex = 0; nEventSinkIndex < nEventSinkCount; nEventSinkIndex++)
                {
                    _ITestRunnerPaneEvents_SinkHelper tmpSinkHelper = (_ITestRunnerPaneEvents_SinkHelper)m_aEventSinkHelpers[nEventSinkIndex];
                    if (tmpSinkHelper.m_OnTestSetStatusChangedDelegate != null && 
                        tmpSinkHelper.m_OnTestSetStatusChangedDelegate.Equals(handler))
                    {
                        m_aEventSinkHelpers.RemoveAt(nEventSinkIndex);
                        m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
                        if (nEventSinkCount == 1)
                        {
						    Marshal.ReleaseComObject(m_ConnectionPoint);
							m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
            }
			finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Subscribes one OnTestSetPositionChanged handler. If the list had been emptied earlier,
        /// this call reconnects through Init before advising.
        /// </summary>
        public void add_OnTestSetPositionChanged(_ITestRunnerPaneEvents_OnTestSetPositionChangedEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try	
            {
                if (this.m_ConnectionPoint == null)
                    this.Init();
                _ITestRunnerPaneEvents_SinkHelper tmpSinkHelper = new _ITestRunnerPaneEvents_SinkHelper();
                int tmpCookie = 0;
                m_ConnectionPoint.Advise(tmpSinkHelper, out tmpCookie);
                tmpSinkHelper.m_dwCookie = tmpCookie;
                tmpSinkHelper.m_OnTestSetPositionChangedDelegate = handler;
                m_aEventSinkHelpers.Add(tmpSinkHelper);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Unadvises the first matching OnTestSetPositionChanged helper. Any later equal helpers
        /// stay subscribed until further calls.
        /// </summary>
        public void remove_OnTestSetPositionChanged(_ITestRunnerPaneEvents_OnTestSetPositionChangedEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                int nEventSinkCount = m_aEventSinkHelpers == null ? 0 : m_aEventSinkHelpers.Count;
                for (int nEventSinkIndex = 0; nEventSinkIndex < nEventSinkCount; nEventSinkIndex++)
                {
                    _ITestRunnerPaneEvents_SinkHelper tmpSinkHelper = (_ITestRunnerPaneEvents_SinkHelper)m_aEventSinkHelpers[nEventSinkIndex];
                    if (tmpSinkHelper.m_OnTestSetPositionChangedDelegate != null && 
                        tmpSinkHelper.m_OnTestSetPositionChangedDelegate.Equals(handler))
                    {
                        m_aEventSinkHelpers.RemoveAt(nEventSinkIndex);
                        m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
                        if (nEventSinkCount == 1)
                        {
						    Marshal.ReleaseComObject(m_ConnectionPoint);
							m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
            }
			finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Subscribes one OnRemoveTestSet handler. The helper's cookie is fixed at this point and
        /// is reused unchanged by the matching remove_.
        /// </summary>
        public void add_OnRemoveTestSet(_ITestRunnerPaneEvents_OnRemoveTestSetEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try	
            {
                if (this.m_ConnectionPoint == null)
                    this.Init();
                _ITestRunnerPaneEvents_SinkHelper tmpSinkHelper = new _ITestRunnerPaneEvents_SinkHelper();
                int tmpCookie = 0;
                m_ConnectionPoint.Advise(tmpSinkHelper, out tmpCookie);
                tmpSinkHelper.m_dwCookie = tmpCookie;
                tmpSinkHelper.m_OnRemoveTestSetDelegate = handler;
                m_aEventSinkHelpers.Add(tmpSinkHelper);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Only a match for this event triggers Unadvise. A call that finds nothing makes no COM
        /// call at all.
        /// </summary>
        public void remove_OnRemoveTestSet(_ITestRunnerPaneEvents_OnRemoveTestSetEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                int nEventSinkCount = m_aEventSinkHelpers == null ? 0 : m_aEventSinkHelpers.Count;
                for (int nEventSinkIndex = 0; nEventSinkIndex < nEventSinkCount; nEventSinkIndex++)
                {
                    _ITestRunnerPaneEvents_SinkHelper tmpSinkHelper = (_ITestRunnerPaneEvents_SinkHelper)m_aEventSinkHelpers[nEventSinkIndex];
                    if (tmpSinkHelper.m_OnRemoveTestSetDelegate != null && 
                        tmpSinkHelper.m_OnRemoveTestSetDelegate.Equals(handler))
                    {
                        m_aEventSinkHelpers.RemoveAt(nEventSinkIndex);
                        m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
                        if (nEventSinkCount == 1)
                        {
						    Marshal.ReleaseComObject(m_ConnectionPoint);
							m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
            }
			finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Subscribes one OnRenameTestSet handler under the instance lock, like every other add_
        /// accessor.
        /// </summary>
        public void add_OnRenameTestSet(_ITestRunnerPaneEvents_OnRenameTestSetEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try	
            {
                if (this.m_ConnectionPoint == null)
                    this.Init();
                _ITestRunnerPaneEvents_SinkHelper tmpSinkHelper = new _ITestRunnerPaneEvents_SinkHelper();
                int tmpCookie = 0;
                m_ConnectionPoint.Advise(tmpSinkHelper, out tmpCookie);
                tmpSinkHelper.m_dwCookie = tmpCookie;
                tmpSinkHelper.m_OnRenameTestSetDelegate = handler;
                m_aEventSinkHelpers.Add(tmpSinkHelper);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Removes at most one helper per call, so the list shrinks by either zero or one.
        /// </summary>
        public void remove_OnRenameTestSet(_ITestRunnerPaneEvents_OnRenameTestSetEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                int nEventSinkCount = m_aEventSinkHelpers == null ? 0 : m_aEventSinkHelpers.Count;
                for (int nEventSinkIndex = 0; nEventSinkIndex < nEventSinkCount; nEventSinkIndex++)
                {
                    _ITestRunnerPaneEvents_SinkHelper tmpSinkHelper = (_ITestRunnerPaneEvents_SinkHelper)m_aEventSinkHelpers[nEventSinkIndex];
                    if (tmpSinkHelper.m_OnRenameTestSetDelegate != null && 
                        tmpSinkHelper.m_OnRenameTestSetDelegate.Equals(handler))
                    {
                        m_aEventSinkHelpers.RemoveAt(nEventSinkIndex);
                        m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
                        if (nEventSinkCount == 1)
                        {
						    Marshal.ReleaseComObject(m_ConnectionPoint);
							m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
            }
			finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Subscribes one OnAddTestSet handler. Even a delegate already present gets a second
        /// helper and a second Advise.
        /// </summary>
        public void add_OnAddTestSet(_ITestRunnerPaneEvents_OnAddTestSetEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try	
            {
                if (this.m_ConnectionPoint == null)
                    this.Init();
                _ITestRunnerPaneEvents_SinkHelper tmpSinkHelper = new _ITestRunnerPaneEvents_SinkHelper();
                int tmpCookie = 0;
                m_ConnectionPoint.Advise(tmpSinkHelper, out tmpCookie);
                tmpSinkHelper.m_dwCookie = tmpCookie;
                tmpSinkHelper.m_OnAddTestSetDelegate = handler;
                m_aEventSinkHelpers.Add(tmpSinkHelper);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// The release branch here can end the connection for the whole provider, not only for
        /// OnAddTestSet, when this helper is the last in the list.
        /// </summary>
        public void remove_OnAddTestSet(_ITestRunnerPaneEvents_OnAddTestSetEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                int nEventSinkCount = m_aEventSinkHelpers == null ? 0 : m_aEventSinkHelpers.Count;
                for (int nEventSinkIndex = 0; nEventSinkIndex < nEventSinkCount; nEventSinkIndex++)
                {
                    _ITestRunnerPaneEvents_SinkHelper tmpSinkHelper = (_ITestRunnerPaneEvents_SinkHelper)m_aEventSinkHelpers[nEventSinkIndex];
                    if (tmpSinkHelper.m_OnAddTestSetDelegate != null && 
                        tmpSinkHelper.m_OnAddTestSetDelegate.Equals(handler))
                    {
                        m_aEventSinkHelpers.RemoveAt(nEventSinkIndex);
                        m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
                        if (nEventSinkCount == 1)
                        {
						    Marshal.ReleaseComObject(m_ConnectionPoint);
							m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
            }
			finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Subscribes one OnOptions handler and keeps its helper reachable through the list until
        /// it is removed.
        /// </summary>
        public void add_OnOptions(_ITestRunnerPaneEvents_OnOptionsEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try	
            {
                if (this.m_ConnectionPoint == null)
                    this.Init();
                _ITestRunnerPaneEvents_SinkHelper tmpSinkHelper = new _ITestRunnerPaneEvents_SinkHelper();
                int tmpCookie = 0;
                m_ConnectionPoint.Advise(tmpSinkHelper, out tmpCookie);
                tmpSinkHelper.m_dwCookie = tmpCookie;
                tmpSinkHelper.m_OnOptionsDelegate = handler;
                m_aEventSinkHelpers.Add(tmpSinkHelper);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Ends one OnOptions subscription found by delegate equality, then breaks so the stale
        /// loop bound is never used.
        /// </summary>
        public void remove_OnOptions(_ITestRunnerPaneEvents_OnOptionsEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                int nEventSinkCount = m_aEventSinkHelpers == null ? 0 : m_aEventSinkHelpers.Count;
                for (int nEventSinkIndex = 0; nEventSinkIndex < nEventSinkCount; nEventSinkIndex++)
                {
                    _ITestRunnerPaneEvents_SinkHelper tmpSinkHelper = (_ITestRunnerPaneEvents_SinkHelper)m_aEventSinkHelpers[nEventSinkIndex];
                    if (tmpSinkHelper.m_OnOptionsDelegate != null && 
                        tmpSinkHelper.m_OnOptionsDelegate.Equals(handler))
                    {
                        m_aEventSinkHelpers.RemoveAt(nEventSinkIndex);
                        m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
                        if (nEventSinkCount == 1)
                        {
						    Marshal.ReleaseComObject(m_ConnectionPoint);
							m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
            }
			finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Subscribes one OnStop handler. The cookie from Advise is written to the helper before
        /// the helper becomes visible in the list.
        /// </summary>
        public void add_OnStop(_ITestRunnerPaneEvents_OnStopEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try	
            {
                if (this.m_ConnectionPoint == null)
                    this.Init();
                _ITestRunnerPaneEvents_SinkHelper tmpSinkHelper = new _ITestRunnerPaneEvents_SinkHelper();
                int tmpCookie = 0;
                m_ConnectionPoint.Advise(tmpSinkHelper, out tmpCookie);
                tmpSinkHelper.m_dwCookie = tmpCookie;
                tmpSinkHelper.m_OnStopDelegate = handler;
                m_aEventSinkHelpers.Add(tmpSinkHelper);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Unadvises the first OnStop helper whose delegate equals the handler, using the cookie
        /// saved when it was added.
        /// </summary>
        public void remove_OnStop(_ITestRunnerPaneEvents_OnStopEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                int nEventSinkCount = m_aEventSinkHelpers == null ? 0 : m_aEventSinkHelpers.Count;
                for (int nEventSinkIndex = 0; nEventSinkIndex < nEventSinkCount; nEventSinkIndex++)
                {
                    _ITestRunnerPaneEvents_SinkHelper tmpSinkHelper = (_ITestRunnerPaneEvents_SinkHelper)m_aEventSinkHelpers[nEventSinkIndex];
                    if (tmpSinkHelper.m_OnStopDelegate != null && 
                        tmpSinkHelper.m_OnStopDelegate.Equals(handler))
                    {
                        m_aEventSinkHelpers.RemoveAt(nEventSinkIndex);
                        m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
                        if (nEventSinkCount == 1)
                        {
						    Marshal.ReleaseComObject(m_ConnectionPoint);
							m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
            }
			finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
        
        /// <summary>
        /// Subscribes one OnRun handler. This is a separate field and subscription from the one
        /// add_OnRunTest and add_OnRunTestSet use.
        /// </summary>
        public void add_OnRun(_ITestRunnerPaneEvents_OnRunEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try	
            {
                if (this.m_ConnectionPoint == null)
                    this.Init();
                _ITestRunnerPaneEvents_SinkHelper tmpSinkHelper = new _ITestRunnerPaneEvents_SinkHelper();
                int tmpCookie = 0;
                m_ConnectionPoint.Advise(tmpSinkHelper, out tmpCookie);
                tmpSinkHelper.m_dwCookie = tmpCookie;
                tmpSinkHelper.m_OnRunDelegate = handler;
                m_aEventSinkHelpers.Add(tmpSinkHelper);
            }
            finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Example: with [OnRun R, OnStop S], removing R reads a count of 2, unadvises R and keeps
        /// the connection for S.
        /// </summary>
        public void remove_OnRun(_ITestRunnerPaneEvents_OnRunEventHandler handler)
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                int nEventSinkCount = m_aEventSinkHelpers == null ? 0 : m_aEventSinkHelpers.Count;
                for (int nEventSinkIndex = 0; nEventSinkIndex < nEventSinkCount; nEventSinkIndex++)
                {
                    _ITestRunnerPaneEvents_SinkHelper tmpSinkHelper = (_ITestRunnerPaneEvents_SinkHelper)m_aEventSinkHelpers[nEventSinkIndex];
                    if (tmpSinkHelper.m_OnRunDelegate != null && 
                        tmpSinkHelper.m_OnRunDelegate.Equals(handler))
                    {
                        m_aEventSinkHelpers.RemoveAt(nEventSinkIndex);
                        m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
                        if (nEventSinkCount == 1)
                        {
						    Marshal.ReleaseComObject(m_ConnectionPoint);
							m_ConnectionPoint = null;
                            m_aEventSinkHelpers = null;
                        }
                        break;
                    }
                }
            }
			finally
            {
                System.Threading.Monitor.Exit(this);
            }
        }
                        
        /// <summary>
        /// Only stores the container, and no COM call happens until the first add_. The cast throws
        /// InvalidCastException if pContainer does not implement UCOMIConnectionPointContainer,
        /// while a null pContainer passes the cast and fails later inside Init.
        /// </summary>
        public _ITestRunnerPaneEvents_EventProvider(object pContainer)
        {
            this.m_ConnectionPointContainer = (UCOMIConnectionPointContainer) pContainer;
        }

        #region IDisposable Members

        /// <summary>
        /// Unadvises every sink helper and releases the connection point, then SuppressFinalize.
        /// </summary>
        public void Dispose()
        {
            // Dispose itself takes no lock before calling Cleanup.
            this.Cleanup();
            // Reached only if Cleanup returns normally. It tells the runtime not to run a
            // finalizer for this instance.
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
