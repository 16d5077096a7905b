using System;
using System.Runtime.InteropServices;

namespace AnyUnitCppCOMUI
{
    internal sealed partial class _ITestRunnerPaneEvents_EventProvider
    {
        /// <summary>
        /// Unadvises every sink helper still listed and releases the connection point. A failing
        /// Unadvise or release is dropped, as nothing is left to report it to.
        /// </summary>
        private void Cleanup()
        {
            System.Threading.Monitor.Enter(this);
            try
            {
                if (m_ConnectionPoint != null)
                {
                    foreach (_ITestRunnerPaneEvents_SinkHelper tmpSinkHelper in m_aEventSinkHelpers)
                        m_ConnectionPoint.Unadvise(tmpSinkHelper.m_dwCookie);
                    Marshal.ReleaseComObject(m_ConnectionPoint);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                m_ConnectionPoint = null;
                m_aEventSinkHelpers = null;
                System.Threading.Monitor.Exit(this);
            }
        }
    }
}
