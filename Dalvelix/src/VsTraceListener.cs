using System;
using System.Diagnostics;

namespace Dalvelix
{

    /// <summary>
    /// Extension for the Tracer Utility that allows displaying debug information
    /// in the Outut Window of VS.
    /// </summary>
    public class VsTraceListener : TraceListener
    {
        /// <summary>
        /// The pane in the output window use to display trace information.
        /// </summary>
        private EnvDTE.OutputWindowPane m_logger	= null;

        /// <summary>
        /// Default Constructor
        /// </summary>
        /// <param name="logger">The pane in the output window use to display 
        /// trace information.</param>
        public VsTraceListener( EnvDTE.OutputWindowPane logger	 )
        {
            // The pane is stored as given; Write and WriteLine call it directly, so it must not be
            // null.
            m_logger = logger;
        }

        /// <summary>
        /// Writes a string.
        /// </summary>
        /// <param name="msg">The string to write.</param>
        public override void Write( string msg )
        {
            m_logger.OutputString( msg );
        }

        /// <summary>
        /// Writes a string and a newline.
        /// </summary>
        /// <param name="msg">the string to write.</param>
        public override void WriteLine( string msg )
        {
            // The newline is appended here because the pane's OutputString does not add one.
            m_logger.OutputString( msg + Environment.NewLine );
        }
    }
}
