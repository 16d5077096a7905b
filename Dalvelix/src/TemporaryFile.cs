/*
 * Wraps a file path, by default a new empty temporary file; each write opens, appends and closes
 * the file, read returns its whole text, and Dispose deletes it.
 */
using System;
using System.IO;

namespace Dalvelix
{

public class TemporaryFile : System.IDisposable {
	private string m_name;
	
	public TemporaryFile()
	{
		m_name = Path.GetTempFileName();
	}
	
	/// <summary>
	/// Dispose deletes this file too, even though the caller named it.
	/// </summary>
	public TemporaryFile(string name)
	{
		m_name = name;
	}
	
	public string name
	{
	get
		{
		return m_name;
		}
	}
	
	public void write(string str)
	{
		StreamWriter sw = new StreamWriter(m_name, true);
		sw.Write(str);
		sw.Close();
	}

	public void writeLine(string str)
	{
		StreamWriter sw = new StreamWriter(m_name, true);
		sw.WriteLine(str);
		sw.Close();
	}

	public string read()
	{
		StreamReader sr = new StreamReader(m_name);
		string str = sr.ReadToEnd();
		sr.Close();
		return str;
	}

	public void Dispose()
	{
		File.Delete(m_name);
	}

}

}
