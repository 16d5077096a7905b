/*
 * Runs a command hidden through cmd.exe and lets the shell redirect stdout and stderr into two
 * temporary files. The constructor builds the command line and copies the current environment. run
 * then waits for exit and reads the files back into output and error through TemporaryFile. The
 * isRunning flag turns away a second run while one is under way.
 */
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;

namespace Dalvelix
{
	public class VsProcess
	{
		private Process m_process = null;
		private String m_outputFileName = null;
		private String m_errorFileName = null;

		private String m_output = null;
		private String m_error = null;
		
		private bool m_isRunning = false;

		public VsProcess(String command,
						 String args,
						 String workingDir,
						 bool merge)
		{
			m_outputFileName = Path.GetTempFileName();
			m_errorFileName = Path.GetTempFileName();

			// For command C:\t\x.exe and args -v this gives: /c ""C:\t\x.exe" -v " 1>out 2>err.
			// The outer quotes let cmd keep the quoted program path.
			String final_args = "/c \"\"" + command + "\" " + args + " \" 1>"+ m_outputFileName +" 2>" + m_errorFileName;
			
			if (merge)
				final_args += " 2>&1";
				
			m_process = new System.Diagnostics.Process();
			m_process.StartInfo.FileName = "cmd.exe";
			m_process.StartInfo.Arguments = final_args;
			m_process.StartInfo.WorkingDirectory = workingDir ;
			m_process.StartInfo.CreateNoWindow = true ;

			StringDictionary env = System.Diagnostics.Process.GetCurrentProcess().StartInfo.EnvironmentVariables;
			
			// we have to clear and add all existing env var for the Process
			m_process.StartInfo.EnvironmentVariables.Clear();
			
			// The copy is built from the current process's environment table, one key at a time.
			foreach (String key in env.Keys)
				m_process.StartInfo.EnvironmentVariables.Add(key, env[key]);
			
			m_process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden ;
			m_process.StartInfo.UseShellExecute = false ;
			m_process.StartInfo.RedirectStandardOutput = true ;
			m_process.StartInfo.RedirectStandardError = true ;
		}
		
		private System.Diagnostics.Process process
		{
			get
			{
				return m_process;
			}
		}

		public int run()
		{
			if (isRunning)
			{
				VsUIHelper.warning(m_process.StartInfo.FileName + " is already running");
				return -1;
			}

			// The flag is set only around Start and WaitForExit, and cleared even when Start
			// throws; the temporary files are then removed.
			isRunning = true;
			
			try
			{
				m_process.Start();
				m_process.WaitForExit();
			}
			catch (Exception)
			{
				File.Delete(m_outputFileName);
				File.Delete(m_errorFileName);
				throw;
			}
			finally
			{
				isRunning = false;
			}

			// The fields are reset before reading, so a failing read leaves them null instead of
			// holding the previous run's text.
			m_output = null;
			m_error = null;
			
			using(TemporaryFile tmpout = new TemporaryFile(m_outputFileName))
			{
				m_output = tmpout.read();
			}

			using (TemporaryFile tmperr = new TemporaryFile(m_errorFileName))
			{
				m_error = tmperr.read();
			}

			// Close releases the process handle; StartInfo stays, so run may be called again.
			int exitCode = m_process.ExitCode;
			m_process.Close();
			return exitCode;
		}
		
		public String output
		{
			get
			{
				return m_output;
			}
		}

		public String error
		{
			get
			{
				return m_error;
			}
		}

		public bool isRunning
		{
			get
			{
				return m_isRunning;
			}

			set
			{
				m_isRunning = value;
			}
		}

	}
}
