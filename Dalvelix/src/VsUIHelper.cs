/*
 * Shows modal message boxes with fixed captions and icons for information, warnings, errors and
 * exceptions. It also fetches the Output window pane or the task list from a running DTE object.
 * For exceptions, the user message, exception message and stack trace go to Tracer and are then
 * shown together in one box.
 */
using System;
using System.Windows.Forms;

using EnvDTE;

namespace Dalvelix
{
    public class VsUIHelper
    {
        // captions
        protected static String INFO_CAPTION
        { 
            get
            {
                return "Information";
            }
        }

        protected static String WARNING_CAPTION
        {
            get
            {
                return "Warning";
            }
        }

        protected static String ERROR_CAPTION
        {
            get
            {
                return "Error";
            }
        }

        protected static String EXCEPTION_CAPTION
        {
            get
            {
                return "Unexpected exception";
            }
        }

        // MessageBox Functions
        public static void info(String infoMessage)
        {
            MessageBox.Show(infoMessage, INFO_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        public static void warning(String warningMessage)
        {
            MessageBox.Show(warningMessage, WARNING_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        public static void error(String errorMessage)
        {
            MessageBox.Show(errorMessage, ERROR_CAPTION, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        public static void exception(Exception ex, String userMessage)
        {
            // Tracer receives all three parts before the modal box opens and blocks until it is
            // dismissed.
            Tracer.error(userMessage);
            Tracer.error(ex.Message);
            Tracer.error(ex.StackTrace);

            MessageBox.Show(userMessage + "\n\nMessage:" + ex.Message + "\n\nStack:" + ex.StackTrace, EXCEPTION_CAPTION,
                                       MessageBoxButtons.OK, MessageBoxIcon.Error);

        }

        public static EnvDTE.OutputWindowPane windowPane(EnvDTE._DTE appObject,string paneName)
        {
            Window win = appObject.Windows.Item(EnvDTE.Constants.vsWindowKindOutput);
            OutputWindow ow = (OutputWindow)win.Object;

            OutputWindowPanes owp = ow.OutputWindowPanes;
            OutputWindowPane owpToShow = null;

            // The pane collection is 1-based, so the loop runs from Count down to 1. With three
            // panes it checks Item(3), Item(2) and Item(1), and returns the first pane whose name
            // is exactly equal, case included.
            for (int i = ow.OutputWindowPanes.Count ; i > 0; i-- )
            {
                owpToShow = owp.Item(i);
                if (owpToShow.Name.Equals( paneName ) )
                {
                    return owpToShow;
                }
            }

            // When no pane has the name, a new one is added, so each call returns a pane.
            return ow.OutputWindowPanes.Add( paneName );

        }

        public static EnvDTE.TaskList taskList(EnvDTE._DTE appObject)
        {
            Window win = appObject.Windows.Item(EnvDTE.Constants.vsWindowKindTaskList);
            // If the window's Object is not a TaskList, the cast throws InvalidCastException.
            return (TaskList)win.Object;
        }
    }
}
